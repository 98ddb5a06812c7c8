using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Library.DataRepositoryShared;
using Library.DataRepositoryShared.Syncronization;
using Module.IOInterface.Code;


namespace Component.IOInterface.Devices.OPCServer
{
    public abstract partial class OPCServer : IIOUnit
    {

        public IEnvironment _environment;
        private DateTime lastTagUpdate = new DateTime();
        private DateTime lastInputUpdate = new DateTime();
        // holding the latest read of that tag - so we can use the same read for multiple inputs
        private DateTime lastInputRead = new DateTime();
        private Dictionary<Guid, InputReader> InputThreadList = new Dictionary<Guid, InputReader>();
        private List<ActionListWorker> ActionListWorkers = new List<ActionListWorker>();
        internal bool CancelExecution = false;
        private bool licenseInstalled = false;
        public ThreadsafeGenericList<Action> ActionList = new ThreadsafeGenericList<Action>();
        private int _numberOfInputs = 0;
        private string[] _inputNames = new string[] { };
        private Task AddInputActionsTask;
        private Task GetOPCTags;
        private dynamic _iointerfaceInstance;
        private bool _hasEventCounterFilter;
        private bool _hasEventCounterFilterIsSet;

        // This object will be anything from a MatrikonOPC Server to a UA Client
        public dynamic CurrentOPCServer = null;

        public OPCServer()
        {
            _environment = global::ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current;


        }

        #region IShopfloorDevice implementation

        /// <summary>
        /// If set to true no read input tasks will be used. 
        /// This must be set to true when using UnifiedAutomations OPCServer.
        /// </summary>
        public virtual bool DisableInputStatusRead
        {
            // Concrete clients override this to return true when input read tasks must not be
            // used.
            get { return false; }
        }

        /// <summary>
        /// Input types will be defined by the generic OPC - unit
        /// </summary>
        public bool DefinedInputtypes
        {
            get { return false; }
        }

        /// <summary>
        /// Dummy - not defined input types
        /// </summary>
        public Guid[] InputTypes => new Guid[] { };

        public void AddInputActions()
        {
            _environment.Log.Information("Starting new AddInputActions thread", LogSection);
            // Runs until CancelExecution is set; the flag is only checked once per pass, so
            // stopping can take up to one pass plus its sleeps.
            while (!CancelExecution)
            {
                var now = RSDateTime.Now;

                try
                {

                    // we only want to read inputs where we aren't already
                    // waiting for the result
                    var unreadInputs = InputThreadList.Values.Where(x => !x.PendingRead).ToList();
                    if (OPCServerStatus())
                    {
                        foreach (var input in unreadInputs)
                        {
                            // don't queue any more reads if one was completed less than the refresh rate time
                            if (!input.PendingRead
                                && input.LastRealReadDate.AddMilliseconds((input.LastReadError ? 10000 : (input.OPCInput.Refreshrate > 100 ? input.OPCInput.Refreshrate : 100))) < now)
                            {
                                // Set before queuing so the next pass excludes this input until
                                // its read completes and clears the flag; without it the same
                                // input would be queued every 50 ms.
                                input.PendingRead = true;
                                input.AddNewAction(ActionList);
                            }
                        }
                    }
                    else
                    {
                        // When the server reports down, nothing is queued and the loop waits 2
                        // seconds before checking again, on top of the 50 ms pause below.
                        Thread.Sleep(2000);
                    }

                }
                catch (Exception ex)
                {
                    _environment.Log.UnhandledException("Error during AddInputActions", ex, LogSection);
                    // Backs off after an error so a repeating failure does not log every 50 ms.
                    Thread.Sleep(2000);
                }
                // Pause between passes; this bounds how often inputs are checked, so refresh rates
                // below 50 ms are not met.
                Thread.Sleep(50);

            }
        }
        #endregion
        #region IIOUnit Implementation
        public string LogSection
        {
            get
            {
                // Used as the log section, so messages logged before a server object is assigned
                // fall under "unknown".
                return CurrentOPCServer != null ? "OPC-Client " + CurrentOPCServer.Caption : "OPC-Client unknown";
            }
        }
        public abstract bool OPCServerStatus();
        public abstract Guid OPCServerTypeGuid { get; }
        public abstract string WriteValue(object newState, IRSProxyItem output);
        public abstract IIOUnit clone();
        public abstract string UnitModel { get; set; }
        [HandleProcessCorruptedStateExceptions]
        public abstract string ReadValue(object OPCValue);
        public abstract List<OPCTagFolder> GetOPCTagFolders();
        private bool tagsGenerated = false;
        #endregion
    }
}
