/*
 * Starts sync clients with no hub to reach and checks how they report the failed connection, keep
 * local changes and local-only mode. xUnit makes a new instance for each test, so each test gets
 * its own storage folder. Start records every client it makes in _clients so that Dispose can
 * disconnect them and then delete the folder. Two Start calls in one test share that folder, so a
 * second client reads what the first one stored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using DataRepositoryShared.Syncronization;
using Library.Data.Storage.Local;
using Library.Syncronization.WCF;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The sync engine through the WCF client the server components start, with no hub to reach
    /// (a closed port on this machine) and the JSON local storage.
    /// </summary>
    public class SyncClientTests : IDisposable
    {
        /// <summary>
        /// The "host:port" address form the client is given.
        /// </summary>
        const string NoHub = "127.0.0.1:1";
        readonly string _dir = Path.Combine(Path.GetTempPath(), "SyncClientTests-" + Guid.NewGuid());
        readonly List<WCFClient> _clients = new List<WCFClient>();

        public void Dispose()
        {
            _clients.ForEach(x => x.Disconnect());
            if (Directory.Exists(_dir))
                Directory.Delete(_dir, true);
        }

        WCFClient Start(Log log, Guid clientID)
        {
            var client = new WCFClient(null, log, false);
            _clients.Add(client);
            // The JSON storage sits in this test's own folder, which a later Start in the same
            // test reopens.
            client.StartConnection(clientID, 1, NoHub, new JSONLocalStorage(log, _dir, false), 60000);
            return client;
        }

        static ChangeBase FieldChange(string value)
        {
            // Id and SourceClientID are left empty; AddNewChangeDataItem fills them in, as the
            // next test checks.
            return new ChangeBase() { EntityInstanceID = Guid.NewGuid(), FieldID = Guid.NewGuid(), Value = value };
        }

        [Fact]
        public void Sync_client_WCF_counts_the_failed_calls_when_no_hub_answers()
        {
            var log = new Log();
            var statistics = new Moq.Mock<IClientStatisticService>();
            var container = new Unity.UnityContainer();
            container.RegisterInstance(statistics.Object);
            // This client takes its statistics service from the container; a Moq mock records each
            // call.
            var client = new SyncClientWCF.WCFClient(container, null, log);

            // Starts with no local storage.
            client.StartConnection(Guid.NewGuid(), 1, NoHub, null, 60000);
            client.Disconnect();

            Assert.False(client.ConnectionActive);
            // HTTPS, then HTTP: each GetInstallationNumber call fails and is counted as such.
            statistics.Verify(x => x.WebserviceTotalCalls(), Moq.Times.Exactly(2));
            // Each call that was counted also failed.
            statistics.Verify(x => x.WebserviceCallFailed(), Moq.Times.Exactly(2));
            Assert.Contains(log.Items, x => x.Type == LogItemType.Error && x.Section == "Connection");
        }

        [Fact]
        public void StartConnection_without_a_hub_reports_no_connection()
        {
            var log = new Log();
            var client = Start(log, Guid.NewGuid());

            Assert.False(client.ConnectionActive);
            Assert.Contains(log.Items, x => x.Type == LogItemType.ConnectionMessage && x.Message.Contains(NoHub));
        }

        [Fact]
        public void Local_changes_wait_in_the_storage_until_the_server_answers()
        {
            var clientID = Guid.NewGuid();
            var client = Start(new Log(), clientID);
            var failing = FieldChange("a");
            var saved = FieldChange("b");
            client.AddNewChangeDataItem(failing);
            client.AddNewChangeDataItem(saved);

            Assert.Equal(clientID, failing.SourceClientID);
            Assert.NotEqual(Guid.Empty, failing.Id);
            // Both changes are pending until the server answers for them.
            Assert.Equal(2, client.NumberOfPendingChanges);

            client.ReportSaveChangesFailed(new List<Guid>() { failing.Id }, "rejected");
            client.ReportSavedChanges(new List<Guid>() { saved.Id });
            // The saved change leaves the store; the rejected one is no longer pending but is
            // counted as an error.
            Assert.Equal(0, client.NumberOfPendingChanges);
            Assert.Equal(1, client.NumberOfErrorChanges);
            client.Disconnect();

            // A restart on the same storage takes up the change the server has not saved.
            var restarted = Start(new Log(), clientID);
            // Only the rejected change is left in storage, still marked with its save error and
            // message.
            var left = Assert.Single(restarted.GetCurrentChanges());
            Assert.Equal(failing.Id, left.Id);
            Assert.True(left.SaveError);
            Assert.Equal("rejected", left.ErrorMessage);
        }

        [Fact]
        public void A_local_only_store_queues_no_changes()
        {
            var client = new WCFClient(null, new Log(), false);
            // localOnly is set by name, so the earlier optional argument keeps its given false.
            client.StartConnection(Guid.NewGuid(), 1, NoHub, null, 60000, false, localOnly: true);
            client.AddNewChangeDataItem(FieldChange("a"));

            Assert.False(client.ConnectionActive);
            // A local-only client keeps no changes at all after AddNewChangeDataItem.
            Assert.Empty(client.GetCurrentChanges());
        }
    }
}
