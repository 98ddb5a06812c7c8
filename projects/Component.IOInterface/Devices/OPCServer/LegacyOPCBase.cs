/*
 * Base for legacy OPC client units, whose polling loop schedules input reads by queuing reader
 * actions onto a shared action list. AddInputActions runs until CancelExecution is set. Each pass
 * marks every idle InputReader whose read interval has elapsed as pending and hands it to
 * ActionList, so that reader is skipped until the flag is cleared. Derived classes supply
 * connection status, value reading and writing, cloning and tag folders.
 */
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Library.DataRepositoryShared.Syncronization;
using Module.IOInterface.Code;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace Component.IOInterface.Devices.OPCServer
{
    public abstract partial class LegacyOPCBase : IIOUnit
    {
        public IEnvironment _environment = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current;
        /// <summary>
        /// Keyed by Guid; AddInputActions only uses the Values.
        /// </summary>
        private Dictionary<Guid, InputReader> InputThreadList = new Dictionary<Guid, InputReader>();
        public abstract bool DataInterfaceStatus();
        public abstract Guid DataInterfaceTypeGuid { get; }
        public virtual bool DisableInputStatusRead => false;
        public abstract string WriteValue(object newState, IRSProxyItem output);
        public abstract IIOUnit clone();
        public abstract string UnitModel { get; set; }
        [HandleProcessCorruptedStateExceptions]
        public abstract string ReadValue(object DataInterfaceValue);
        public bool DefinedInputtypes => false;
        public Guid[] InputTypes => new Guid[0];
        public abstract List<OPCTagFolder> GetOPCTagFolders();
        private DateTime lastTagUpdate;
        private DateTime lastInputUpdate = DateTime.MinValue;
        private DateTime lastInputRead = DateTime.MinValue;

        /// <summary>
        /// Checked at the top of each pass of AddInputActions, so setting it ends the loop after
        /// the current pass.
        /// </summary>
        internal bool CancelExecution;
        private Task AddInputActionsTask;
        private List<ActionListWorker> ActionListWorkers = new List<ActionListWorker>();
        /// <summary>
        /// Shared queue that AddInputActions fills through each reader's AddNewAction.
        /// </summary>
        public ThreadsafeGenericList<Action> ActionList = new ThreadsafeGenericList<Action>();
        private bool licenseInstalled = false;
        private Task GetOPCTags;
        private string[] _inputNames = new string[] { };
        private int _numberOfInputs;
        public dynamic CurrentOPCServer;
        private dynamic _iointerfaceInstance;
        private bool _hasEventCounterFilter = false;
        private bool _hasEventCounterFilterIsSet = false;
        private bool tagsGenerated;

        public void AddInputActions()
        {
            _environment.Log.Information("Starting new AddInputActions thread", LogSection);
            while (!this.CancelExecution)
            {
                DateTime now = RSDateTime.Now;
                try
                {
                    // ToList fixes the set of idle readers at the start of the pass.
                    var idleReaders = InputThreadList.Values.Where(x => !x.PendingRead).ToList();

                    if (DataInterfaceStatus())
                    {
                        foreach (var threadreader in idleReaders)
                        {
                            // Interval is 10000 ms after a read error, otherwise the refresh rate
                            // with a 100 ms floor: 40 gives 100 ms, 500 gives 500 ms.
                            if (!threadreader.PendingRead &&
                                threadreader.LastRealReadDate.AddMilliseconds(threadreader.LastReadError ? 10000 : (threadreader.OPCInput.Refreshrate > 100 ? threadreader.OPCInput.Refreshrate : 100)) < now)
                            {
                                // Set before queuing so later passes skip this reader while its
                                // read is outstanding.
                                threadreader.PendingRead = true;
                                threadreader.AddNewAction(ActionList);
                            }
                        }
                    }
                    else
                    {
                        // While the interface reports down, no reads are scheduled and status is
                        // rechecked every two seconds or so.
                        Thread.Sleep(2000);
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and the loop goes on after a pause instead of ending.
                    _environment.Log.UnhandledException("Error during AddInputActions", ex, LogSection);
                    Thread.Sleep(2000);
                }

                // Each pass sleeps at least 50 ms, capping polling at about 20 passes per second.
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Falls back to a fixed label when no server is set.
        /// </summary>
        public string LogSection => CurrentOPCServer != null ? "OPC-Client " + CurrentOPCServer.Caption : "OPC-Client unknown";
    }
}
