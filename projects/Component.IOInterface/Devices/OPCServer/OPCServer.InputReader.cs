using System;
using Library.DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Data.Client.Model;

namespace Component.IOInterface.Devices.OPCServer
{
    public abstract partial class OPCServer
    {
        private partial class InputReader
        {
            /// <summary>
            /// One queued read of this input: the value the server returns becomes the input's
            /// CurrentValue, the read times are kept and the reader is free for the next queueing.
            /// </summary>
            private void WorkerThread(ThreadsafeGenericList<Action> ActionList)
            {
                DateTime started = RSDateTime.Now;
                try
                {
                    OPCInput.CurrentValue = _instance.ReadValue(OPCInput);
                    LastReadError = false;
                }
                catch (Exception ex)
                {
                    LastReadError = true;
                    _instance._environment.Log.UnhandledException("Error reading input", ex, _instance.LogSection);
                }
                finally
                {
                    LastRealReadDate = RSDateTime.Now;
                    LastReadTime = (LastRealReadDate - started).TotalMilliseconds;
                    MeanReadTime = (MeanReadTime * NumberOfReads + LastReadTime) / (NumberOfReads + 1);
                    NumberOfReads++;
                    PendingRead = false;
                }
            }
        }
    }
}
