/*
 * Sets up the repository that ties a data store, data managers, plugin managers and a user manager
 * to the system manager's container and log. Setting DataStore subscribes the repository to the
 * store's change and reset events and, where the store has a matching property, hands the store a
 * reference back to this repository. InitializeDataRepository must run first: it prepares
 * performance counters, sorts the components by interface, builds the definition model and waits
 * for the store's post-init load event. Only that event starts the save, prepare-save and update
 * threads, so no background work runs before the store has loaded. The class also holds Python
 * script text for mapping lookups and public statistics fields.
 */
using DataRepositoryShared.Syncronization;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Utils;
using ALNEVIO.RSProduction.Framework.Data;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using Library.DataProxy;

namespace Library.Data
{
    public partial class Datarepository : IDataRepository
    {
        private IUserManager _userManager;
        private ISystemManager _systemManager;
        private long _installationID;
        private Thread _updateThread;
        private Thread _saveThread;
        private Thread _prepareSaveThread;
        private PerformanceCounter _processRAM;
        private PerformanceCounter _cpuCounter;
        private PerformanceCounter _ramCounter;

        private SerializeHelper _serializer;
        private DateTime _saveThreadLastRun;
        private DateTime _lastServerinstanceUpdate;
        private ILog _log;
        private long _changeCounter;

        private IDataStore _dataStore;
        public ILog Log { get { return _log; } }
        /// <summary>
        /// Every set adds the four handlers to the new store, and a null value throws at the first
        /// subscription, so a store must be assigned before anything else uses this property.
        /// </summary>
        public IDataStore DataStore
        {
            get
            {
                return _dataStore;
            }
            set
            {
                _dataStore = value;
                _dataStore.ChangeRecievedEvent += _DataStore_ChangeRecievedEvent;
                _dataStore.ChangeMergedInModelEvent += _DataStore_ChangeMergedInModelEvent;
                _dataStore.DataModelResetEvent += _DataStore_DataModelResetEvent;
                _dataStore.DefinitionModelResetEvent += _DataStore_DefinitionModelResetEvent;

                // Found by reflection, so a store can call back into this repository without its
                // interface declaring such a property; stores without the property are left as
                // they are.
                if (TypeHelper.PropertyExist(_dataStore, "DataRepository"))
                    TypeHelper.SetProperty(_dataStore, "DataRepository", this);
            }
        }

        public IDataModel DataModel
        {
            // Resolved from the container on each read, not cached. It returns null before
            // InitializeDataRepository has set the system manager, and also when resolving fails,
            // after logging the error.
            get
            {
                if (_systemManager != null)
                {
                    try
                    {
                        return _systemManager.Container.Resolve<IDataModel>();
                    }
                    catch (Exception ex)
                    { _log.Error("Error resolving IDataModel", ex, "DataModel"); }
                }
                return null;
            }
        }

        public Library.DataRepositoryShared.Syncronization.ThreadsafeChangeBaseList NewRecievedChanges
        {
            get
            {
                return _newRecievedChanges;
            }

            set
            {
                _newRecievedChanges = value;
            }
        }

        #region Initialize
        /// <summary>
        /// Order matters: DataStore must be set before BuildDefinitionModel and before subscribing
        /// to PostInitLoadCompleteEvent, and the system manager must be non-null because its Log is
        /// read right away.
        /// </summary>
        public void InitializeDataRepository(ISystemManager systemManager, List<IComponent> components, long installationID)
        {
            _serializer = new SerializeHelper();

            //Warmup perfomance counters. Don't think theesse will harm much if used on a phone
            _cpuCounter = new PerformanceCounter();
            _cpuCounter.CategoryName = "Processor";
            _cpuCounter.CounterName = "% Processor Time";
            // "_Total" reads processor time summed over all processors rather than one core.
            _cpuCounter.InstanceName = "_Total";

            _processRAM = new PerformanceCounter();
            _processRAM.CategoryName = "Process";
            _processRAM.CounterName = "Working Set";
            // The counter is bound to the instance whose name equals this process's name.
            _processRAM.InstanceName = Process.GetCurrentProcess().ProcessName;

            // The Memory category has a single instance, so no instance name is given.
            _ramCounter = new PerformanceCounter("Memory", "Available MBytes");

            // A component that implements several of these interfaces ends up in each list that
            // matches.
            _dataManagers = components.Where(x => x is IDataManager).Cast<IDataManager>().ToList();
            _pluginManagers = components.Where(x => x is IPluginManager).Cast<IPluginManager>().ToList();

            // Only the first data store is used; if there is none, FirstOrDefault yields null and
            // the setter throws.
            DataStore = components.Where(x => x is IDataStore).Cast<IDataStore>().FirstOrDefault();
            // May remain null when no component implements IUserManager.
            _userManager = components.Where(x => x is IUserManager).Cast<IUserManager>().FirstOrDefault();

            _systemManager = systemManager;
            _installationID = installationID;
            _log = _systemManager.Log;



            BuildDefinitionModel(DataStore);

            DataStore.PostInitLoadCompleteEvent += DataStore_PostInitLoadCompleteEvent;
            PopulateLogBlacklist();


        }

        /// <summary>
        /// The threads are foreground threads by default, so the process stays alive while any of
        /// them runs. The save and prepare-save threads start before the update thread.
        /// </summary>
        private void DataStore_PostInitLoadCompleteEvent(object sender, PostInitLoadCompleteEventArgs e)
        {
            _saveThread = new Thread(SaveThreadFunction);
            _saveThread.Start();
            _prepareSaveThread = new Thread(PrepareSaveThreadFunction);
            _prepareSaveThread.Start();

            _updateThread = new Thread(UpdateThreadFunction);
            _updateThread.Start();
        }

        /// <summary>
        /// The name must match exactly, e.g. "C:\" on Windows; "C:" matches nothing. The result is
        /// -1 when no ready drive matches, so callers can tell that from a real free-space value.
        /// </summary>
        private long GetTotalFreeSpace(string driveName)
        {
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (drive.IsReady && drive.Name == driveName)
                {
                    return drive.TotalFreeSpace;
                }
            }
            return -1;
        }
        
        #endregion


        #region convert mapping field

        /// <summary>
        /// Keeps entries of `object` whose EntityType ID equals the ConvertToType's ID or that of
        /// its base type up to three levels up. `item` and `object` are supplied by whatever runs
        /// the script, and `or` stops at the first level that matches.
        /// </summary>
        const string _convertToMappingFieldScript = @"import System
import clr
clr.ImportExtensions(System.Linq)
from System.Linq import Enumerable
from System import Func
from System import Int64
from System import String
import DataRepositoryShared
import System.Collections.Generic

object.Where(lambda x:x.EntityType != None and item.IntegrationEntityMapping.ConvertToType != None and (x.EntityType.ID == item.IntegrationEntityMapping.ConvertToType.ID or x.EntityType.ID == item.IntegrationEntityMapping.ConvertToType.BaseType.ID or x.EntityType.ID == item.IntegrationEntityMapping.ConvertToType.BaseType.BaseType.ID or x.EntityType.ID == item.IntegrationEntityMapping.ConvertToType.BaseType.BaseType.BaseType.ID)).ToList()";

        /// <summary>
        /// Same filter, but it matches IntegrationEntity IDs against the definition's ID or its
        /// BaseTypeID, which goes one level up.
        /// </summary>
        const string _convertToDefinitionFieldScript = @"import System
import clr
clr.ImportExtensions(System.Linq)
from System.Linq import Enumerable
from System import Func
from System import Int64
from System import String
import DataRepositoryShared
import System.Collections.Generic

object.Where(lambda x:x.IntegrationEntity != None and item.IntegrationEntityMapping.IntegrationEntityDefinition != None and (x.IntegrationEntity.ID == item.IntegrationEntityMapping.IntegrationEntityDefinition.ID or x.IntegrationEntity.ID == item.IntegrationEntityMapping.IntegrationEntityDefinition.BaseTypeID)).ToList()";

        /// <summary>
        /// Builds the caption as definition caption plus "_" plus convert-to caption: "Order" and
        /// "Invoice" give "Order_Invoice", and only a convert-to type "Invoice" gives "_Invoice".
        /// </summary>
        const string _mappingCaptionScript = @"returnString = """"
if item.IntegrationEntityDefinition != None:
    returnString = item.IntegrationEntityDefinition.Caption

if item.ConvertToType != None:
    returnString += ""_"" + item.ConvertToType.Caption
returnString";




        #endregion

        #region Stats
        //stats 
        public long PendingNewEntitiesCount = 0;
        public long PendingFieldChangesCount = 0;
        public long NumberOfSaveThreadRuns = 0;
        public long NumberOfPrepareSaveThreadRuns = 0;
        public double LastSaveThreadRunTime = 0;
        public double LastPrepareSaveThreadRunTime = 0;
        public double MeanSaveThreadRunTime = 0;
        public double PrepareSaveTime = 0;
        public double DoSaveTime = 0;
        public double ReportSaveTime = 0;
        //end stats
        #endregion

        #region Diagnostics
        //diagnostics
        Int32 LoginCount = 0;
        /// <summary>
        /// Holds DateTime.MinValue until a value is assigned.
        /// </summary>
        DateTime lastDiagnosticRun;
        #endregion
        
        #region extra fieldhandling
        private List<BaseData> _firstLoadData;
        private List<Guid> overwrittenExtraFieldDefinitionCache;
        private int counter = 0;
        #endregion
    }
}
