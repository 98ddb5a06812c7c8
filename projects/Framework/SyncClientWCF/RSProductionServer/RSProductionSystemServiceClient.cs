/*
 * Makes service operations under a time limit. Each SynchronousCall overload picks the operation
 * for its request type and hands it to Call. Call runs the operation on a pool thread, waits, and
 * packs the response, fault or timeout into a CallState. Call also counts every call in the client
 * statistics and logs timeouts through the sender. CallState.Result throws when Error or Cancelled
 * is set, so those should be checked before reading it.
 */
using System;
using System.ComponentModel;
using System.ServiceModel;
using System.Threading.Tasks;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using DataRepositoryShared.Syncronization;

namespace SyncClientWCF.RSProductionServer
{
    /// <summary>
    /// The proxy of the hub's service contract on a binding and address the caller chooses.
    /// </summary>
    public class RSProductionSystemServiceClient : ClientBase<IRSProductionSystemService>
    {
        /// <summary>
        /// The binding and address are passed straight to ClientBase, so the proxy needs no
        /// endpoint from the configuration file.
        /// </summary>
        public RSProductionSystemServiceClient(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
        }

        /// <summary>
        /// These two call the channel directly, with no time limit beyond the binding's own and no
        /// statistics.
        /// </summary>
        public AuthenticateUserResponse AuthenticateUser(AuthenticateUserRequest request) { return Channel.AuthenticateUser(request); }
        public ExecutePythonScriptResponse ExecutePythonScript(ExecutePythonScriptRequest request) { return Channel.ExecutePythonScript(request); }

        /// <summary>
        /// Makes one call on the channel and waits at most timeout milliseconds for it. The state
        /// holds the response, or the fault in Error, or Cancelled when no answer came in time;
        /// reading Result of a failed or cancelled call throws. The call counts in the statistics
        /// (calls, waiting time, failures) and a timeout is logged with the call's name and id.
        /// </summary>
        public CallState<TResponse> Call<TResponse>(RSClient sender, IClientStatisticService statistics, string name, int timeout, Guid guid, Func<IRSProductionSystemService, TResponse> operation)
        {
            // The elapsed time measured from here covers starting the task as well as the wait.
            var start = DateTime.Now;
            // Counted before the call runs, so calls that time out or fault are included in the
            // total.
            statistics.WebserviceTotalCalls();
            // Task.Run lets Wait give up after the timeout. If it does, the operation keeps
            // running in the background, and its late result or fault is never read.
            var call = Task.Run(() => operation(Channel));
            CallState<TResponse> state;
            try
            {
                // Wait returns false when the timeout passes first. A timeout of -1 waits without
                // limit, and 0 returns at once unless the task has already finished.
                state = call.Wait(timeout) ? new CallState<TResponse>(call.Result, null, false) : new CallState<TResponse>(default(TResponse), null, true);
            }
            catch (AggregateException ex)
            {
                // Wait wraps a channel fault in an AggregateException, and its InnerException is
                // the fault the caller sees in Error.
                state = new CallState<TResponse>(default(TResponse), ex.InnerException, false);
            }
            // Recorded in milliseconds. For example, a call that times out at 5000 adds about
            // 5000.
            statistics.WebserviceTotalWaitingTime((DateTime.Now - start).TotalMilliseconds);
            // Only timeouts are logged here. Faults are simply handed back in Error.
            if (state.Cancelled)
                sender.LogMessage(LogItemType.Warning, name + " (" + guid + ") got no answer within " + timeout + " ms", "SynchronousCall");
            // A call is counted as failed once, whether it timed out or faulted.
            if (state.Cancelled || state.Error != null)
                statistics.WebserviceCallFailed();
            return state;
        }
    }

    /// <summary>The outcome of one call made by SynchronousCall.</summary>
    public class CallState<TResponse> : AsyncCompletedEventArgs
    {
        private readonly TResponse _result;

        /// <summary>
        /// The userState passed to the base is null, since nothing here reads it.
        /// </summary>
        public CallState(TResponse result, Exception error, bool cancelled) : base(error, cancelled, null)
        {
            _result = result;
        }

        public TResponse Result
        {
            get
            {
                // Throws InvalidOperationException when Cancelled is set, and a
                // TargetInvocationException wrapping Error when a fault was stored.
                RaiseExceptionIfNecessary();
                return _result;
            }
        }
    }

    /// <summary>
    /// SynchronousCall(sender, statistics, name, timeout, request, guid): the operation that takes
    /// the request, made and waited for by RSProductionSystemServiceClient.Call.
    /// </summary>
    public static class RSProductionSystemServiceClientExtension
    {
        /// <summary>
        /// Overload resolution uses the request's static type to pick the operation. A new request
        /// type needs its own overload here, written on the same one-line pattern.
        /// </summary>
        public static CallState<GetCurrentSettingsResponse> SynchronousCall(this RSProductionSystemServiceClient client, RSClient sender, IClientStatisticService statistics, string name, int timeout, GetCurrentSettingsRequest request, Guid guid) { return client.Call(sender, statistics, name, timeout, guid, c => c.GetCurrentSettings(request)); }
        public static CallState<GetInstallationNumberResponse> SynchronousCall(this RSProductionSystemServiceClient client, RSClient sender, IClientStatisticService statistics, string name, int timeout, GetInstallationNumberRequest request, Guid guid) { return client.Call(sender, statistics, name, timeout, guid, c => c.GetInstallationNumber(request)); }
        public static CallState<GetDefinitionsResponse> SynchronousCall(this RSProductionSystemServiceClient client, RSClient sender, IClientStatisticService statistics, string name, int timeout, GetDefinitionsRequest request, Guid guid) { return client.Call(sender, statistics, name, timeout, guid, c => c.GetDefinitions(request)); }
        /// <summary>
        /// The model can be fetched whole through GetModelPackage or sized first through
        /// GetModelSize, each under the caller's own timeout.
        /// </summary>
        public static CallState<GetModelPackageResponse> SynchronousCall(this RSProductionSystemServiceClient client, RSClient sender, IClientStatisticService statistics, string name, int timeout, GetModelPackageRequest request, Guid guid) { return client.Call(sender, statistics, name, timeout, guid, c => c.GetModelPackage(request)); }
        public static CallState<GetModelSizeResponse> SynchronousCall(this RSProductionSystemServiceClient client, RSClient sender, IClientStatisticService statistics, string name, int timeout, GetModelSizeRequest request, Guid guid) { return client.Call(sender, statistics, name, timeout, guid, c => c.GetModelSize(request)); }
        public static CallState<AuthenticateUserResponse> SynchronousCall(this RSProductionSystemServiceClient client, RSClient sender, IClientStatisticService statistics, string name, int timeout, AuthenticateUserRequest request, Guid guid) { return client.Call(sender, statistics, name, timeout, guid, c => c.AuthenticateUser(request)); }
        public static CallState<GetVersionResponse> SynchronousCall(this RSProductionSystemServiceClient client, RSClient sender, IClientStatisticService statistics, string name, int timeout, GetVersionRequest request, Guid guid) { return client.Call(sender, statistics, name, timeout, guid, c => c.GetVersion(request)); }
        public static CallState<AddNewChangeRecievedResponse> SynchronousCall(this RSProductionSystemServiceClient client, RSClient sender, IClientStatisticService statistics, string name, int timeout, AddNewChangeRecievedRequest request, Guid guid) { return client.Call(sender, statistics, name, timeout, guid, c => c.AddNewChangeRecieved(request)); }
        /// <summary>
        /// Two check-in forms exist. ClientCheckInProto answers with a CheckInMessageProto, read
        /// through the contracts in ProtoTypes.cs.
        /// </summary>
        public static CallState<ClientCheckInResponse> SynchronousCall(this RSProductionSystemServiceClient client, RSClient sender, IClientStatisticService statistics, string name, int timeout, ClientCheckInRequest request, Guid guid) { return client.Call(sender, statistics, name, timeout, guid, c => c.ClientCheckIn(request)); }
        public static CallState<ClientCheckInProtoResponse> SynchronousCall(this RSProductionSystemServiceClient client, RSClient sender, IClientStatisticService statistics, string name, int timeout, ClientCheckInProtoRequest request, Guid guid) { return client.Call(sender, statistics, name, timeout, guid, c => c.ClientCheckInProto(request)); }
        /// <summary>
        /// Each zipped packet is a separate call with its own timeout and statistics, so a packet
        /// that times out comes back Cancelled on its own.
        /// </summary>
        public static CallState<GetZippedModelPackageResponse> SynchronousCall(this RSProductionSystemServiceClient client, RSClient sender, IClientStatisticService statistics, string name, int timeout, GetZippedModelPackageRequest request, Guid guid) { return client.Call(sender, statistics, name, timeout, guid, c => c.GetZippedModelPackage(request)); }
        public static CallState<GetWebInterfaceVersionResponse> SynchronousCall(this RSProductionSystemServiceClient client, RSClient sender, IClientStatisticService statistics, string name, int timeout, GetWebInterfaceVersionRequest request, Guid guid) { return client.Call(sender, statistics, name, timeout, guid, c => c.GetWebInterfaceVersion(request)); }
        public static CallState<GetZippedDefinitionsResponse> SynchronousCall(this RSProductionSystemServiceClient client, RSClient sender, IClientStatisticService statistics, string name, int timeout, GetZippedDefinitionsRequest request, Guid guid) { return client.Call(sender, statistics, name, timeout, guid, c => c.GetZippedDefinitions(request)); }
        public static CallState<GetServerTimeResponse> SynchronousCall(this RSProductionSystemServiceClient client, RSClient sender, IClientStatisticService statistics, string name, int timeout, GetServerTimeRequest request, Guid guid) { return client.Call(sender, statistics, name, timeout, guid, c => c.GetServerTime(request)); }
        public static CallState<DisconnectClientResponse> SynchronousCall(this RSProductionSystemServiceClient client, RSClient sender, IClientStatisticService statistics, string name, int timeout, DisconnectClientRequest request, Guid guid) { return client.Call(sender, statistics, name, timeout, guid, c => c.DisconnectClient(request)); }
        /// <summary>
        /// The two batch overloads send a list of ChangeBase or of ChangeBaseProto. Each answers
        /// with a single bool.
        /// </summary>
        public static CallState<AddNewChangeItemsResponse> SynchronousCall(this RSProductionSystemServiceClient client, RSClient sender, IClientStatisticService statistics, string name, int timeout, AddNewChangeItemsRequest request, Guid guid) { return client.Call(sender, statistics, name, timeout, guid, c => c.AddNewChangeItems(request)); }
        public static CallState<AddNewChangeItemsProtoResponse> SynchronousCall(this RSProductionSystemServiceClient client, RSClient sender, IClientStatisticService statistics, string name, int timeout, AddNewChangeItemsProtoRequest request, Guid guid) { return client.Call(sender, statistics, name, timeout, guid, c => c.AddNewChangeItemsProto(request)); }
    }
}
