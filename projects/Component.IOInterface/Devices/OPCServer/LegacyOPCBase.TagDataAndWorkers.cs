/*
 * Builds the OPC server's tag folder list, stores it as JSON and saves it; it also defines two
 * nested helpers. One is a background worker that runs queued actions one at a time. The other is
 * a per-input reader holding read timing and error state. When tag discovery throws, a placeholder
 * folder is saved instead, so the stored tag data is replaced either way.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Library.DataRepositoryShared.Syncronization;
using Module.IOInterface.Code;
using ALNEVIO.RSProduction.Utils.JSON;
using ALNEVIO.RSProduction.Framework.UI.Model;

namespace Component.IOInterface.Devices.OPCServer
{
    public abstract partial class LegacyOPCBase : IIOUnit
    {

        public void GenerateOPCTagData( )
        {
           // Runs when no tags are stored yet or when tagsGenerated is already set; the flag is
           // set before discovery, so every later call regenerates and saves again.
           if (CurrentOPCServer.OPCTags == "" || tagsGenerated)
            {
                tagsGenerated = true;
                try
                {
                    List<OPCTagFolder> folders = this.GetOPCTagFolders();

                    CurrentOPCServer.OPCTags = JsonService.SerializeToJSON(folders);
                    _environment.Model.Save(CurrentOPCServer);
                }
                catch (System.Exception e)
                {
                    // The exception is logged, then a single folder whose name reports the failure
                    // is saved in place of the tags.
                    _environment.Log.UnhandledException(e,"OPCServer Tag generation");
                    var folders = new List<OPCTagFolder>();
                    folders.Add(new OPCTagFolder() { Name = "Could not get OPCTags" });
                    CurrentOPCServer.OPCTags = JsonService.SerializeToJSON(folders);
                    _environment.Model.Save(CurrentOPCServer);
              
                }
            }
        }
        public bool IsDisposable
        {
            get { return false; }
        }

        private class ActionListWorker
        {
            Task _workerTask;
            ThreadsafeGenericList<Action> _actionList;

            public bool CancelExecution;

            public ActionListWorker(ThreadsafeGenericList<Action> ActionList)
            {
                this._actionList = ActionList;
                // The worker starts polling as soon as it is constructed; there is no separate
                // start call.
                _workerTask = Task.Factory.StartNew(DoWorkOnList);
            }

            private void DoWorkOnList()
            {
                // CancelExecution is checked once per pass, and an empty list yields null, so the
                // loop only waits.
                while (!CancelExecution)
                {
                    Action action = this._actionList.GetAndRemoveFirstItem();
                    if (action != null)
                        action();
                    // Sleeps 100 ms after every pass, so at most about ten queued actions run per
                    // second.
                    Thread.Sleep(100);
                }
            }
        }

        partial class InputReader
        {
            public dynamic OPCInput { get; set; }
            public bool CancelExecution;
            public double LastReadTime;
            public int NumberOfReads;
            public bool LateRead;
            public int RefreshTime;
            public double MeanReadTime;
            public bool PendingRead =false;
            public bool LastReadError = false;
            private LegacyOPCBase _instance;

            public DateTime LastEventDate;
            /// <summary>
            /// Set when the reader is created, while the other timing fields start at their
            /// defaults.
            /// </summary>
            public DateTime LastRealReadDate = ALNEVIO.RSProduction.Data.Client.Model.RSDateTime.Now;

            public InputReader(LegacyOPCBase serverInstance, object input, ThreadsafeGenericList<Action> ActionList)
            {
                _instance = serverInstance;
                OPCInput = input;

            }


        }

    }
}
