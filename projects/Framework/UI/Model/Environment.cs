/*
 * Acts as the application-wide environment object: it holds the Unity container and exposes,
 * through one object, the logger, data model, localization, configuration, license, security and
 * local-settings services resolved from it. The constructor resolves the core services, builds the
 * key vault and publishes the instance through the static Current property. Initialize must run
 * afterwards, once CurrentUserID is set, to load the user, settings and localization. Most other
 * properties resolve from the container on each read, and the ones that check registration first
 * fall back to false, empty or null values. Only PersistenceVariables is static, so it is shared
 * by every instance.
 */
using Library.DataProxy.Helpers;
using Library.DataProxy.Model;
using Library.Utils;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace ALNEVIO.RSProduction.Framework.UI.Model
{
    public class Environment : IEnvironment
    {
        /// <summary>
        /// Limit on timestamped page-history items before GetPageHistoryItem starts overwriting the
        /// oldest item instead of creating a new one.
        /// </summary>
        const int MAX_GLOBAL_PAGEHISTORY = 500;

        ALNEVIO.RSProduction.Framework.Services.ILocalizationService _localization;

        /// <summary>
        /// Assigned as the last step of the constructor, so it points at the most recently
        /// constructed instance and only once all its core services resolved.
        /// </summary>
        public static IEnvironment Current { get; private set; }

        //Settings
        public dynamic Settings { get;private set; }

        public ExecutionResults ExecutionResults { get; }

        public IEncryptedKeyVault KeyVault { get; private set; }

        /// <summary>
        /// Each service property below resolves from the container on every read, so the instance
        /// returned depends on how the container registered the type.
        /// </summary>
        public ALNEVIO.RSProduction.Framework.Infrastructure.License.ILicenseHandler LicenseHandler
        {
            get
            {                
                return Container.Resolve<ALNEVIO.RSProduction.Framework.Infrastructure.License.ILicenseHandler>();                
            }
        }
        public ALNEVIO.RSProduction.Framework.Infrastructure.License.IProductFeatureHandler ProductFeatureHandler
        {
            get
            {                
                return Container.Resolve<ALNEVIO.RSProduction.Framework.Infrastructure.License.IProductFeatureHandler>();
            }
        }
        public ALNEVIO.RSProduction.Framework.Services.ISecurityService SecurityService
        {
            get
            {                
                return Container.Resolve<ALNEVIO.RSProduction.Framework.Services.ISecurityService>();                
            }
        }

        public Library.Utils.UI.UIExperienceMode UIExperienceModeInstallation
        {
            get
            {
                // Reading Installation can itself throw a wrapped exception from the model or data
                // store; the catch turns any such failure into classic mode.
                try
                {
                    if (this.Installation != null)
                    {
                        // The installation item is dynamic, so its stored mode value is cast
                        // directly to the enum.
                        return (Library.Utils.UI.UIExperienceMode)this.Installation.UIExperienceMode;
                    }
                    else
                    {
                        Log.Information("Failed to load UI experience mode from null installation, fallback to classic mode.", "UIExperienceModeInstallation");
                    }
                }
                catch
                {
                    Log.Information("Failed to load UI experience mode from installation, fallback to classic mode.", "UIExperienceModeInstallation");
                }
                return Library.Utils.UI.UIExperienceMode.ClassicMode;
            }
        }

        /// <summary>
        /// Each comparison below reads UIExperienceModeInstallation again, which queries the model
        /// for the installation every time. Example: with NonPrivateInstallationAdvancedAdmin, a
        /// user in the developer group gets advanced mode and any other user gets classic mode.
        /// </summary>
        public Library.Utils.UI.UIExperienceMode CurrentUIExperienceMode
        {
            get
            {
                if (UIExperienceModeInstallation == Library.Utils.UI.UIExperienceMode.AdvancedMode)
                {
                    return Library.Utils.UI.UIExperienceMode.AdvancedMode;
                }
                // Users with admin rights are allowed to use advanced mode in non-private installations.
                if (UIExperienceModeInstallation == Library.Utils.UI.UIExperienceMode.NonPrivateInstallationAdvancedAdmin && CurrentUserHasAdminRights)
                {
                    return Library.Utils.UI.UIExperienceMode.AdvancedMode;
                }
                if (UIExperienceModeInstallation == Library.Utils.UI.UIExperienceMode.AllSuperAdminAdvanced && CurrentUserIsSuperUser)
                {
                    return Library.Utils.UI.UIExperienceMode.AdvancedMode;
                }
                return Library.Utils.UI.UIExperienceMode.ClassicMode;
            }
        }

        public ALNEVIO.RSProduction.Framework.Infrastructure.IRSTelerikLocalizationManager BuiltinLocalizationManager
        {
            get
            {
                // Unlike the plain resolving properties, this checks registration first and throws
                // its own exception when nothing is registered.
                if (Container.IsRegistered<ALNEVIO.RSProduction.Framework.Infrastructure.IRSTelerikLocalizationManager>())
                {
                    return Container.Resolve<ALNEVIO.RSProduction.Framework.Infrastructure.IRSTelerikLocalizationManager>();
                }
                else
                {
                    throw new Exception("RS-Telerik GUI Localization is not loaded");
                }
            }
        }

        public Guid ClientID
        {
            get
            {
                // Returns Guid.Empty when no data store is registered, so callers must treat the
                // empty guid as no client.
                if (Container.IsRegistered<DataRepositoryShared.Syncronization.IDataStore>())
                {
                    return Container.Resolve<DataRepositoryShared.Syncronization.IDataStore>().ID;
                }
                else
                {
                    return Guid.Empty;
                }
            }
        }

        public bool ConnectionToServerIsActive
        {
            get
            {                
                // The short-circuit keeps Resolve from running when no data store is registered,
                // so the result is false rather than a resolve failure.
                return Container.IsRegistered<DataRepositoryShared.Syncronization.IDataStore>() &&
                    Container.Resolve<DataRepositoryShared.Syncronization.IDataStore>().ConnectionActive;
            }
        }

        public bool CurrentUserHasAdminRights
        {
            get
            {
                // Admin rights mean being the super admin user itself or being in the developer
                // group, not the administrator group checked by CurrentUserIsSuperUser.
                return CurrentUser != null &&
                    (
                        CurrentUser.ID == DataRepositoryShared.RSInstances.RSSuperAdmin
                        ||
                        (CurrentUser.Groups as IEnumerable<ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem>).FirstOrDefault(x => x.ID == DataRepositoryShared.RSInstances.RSDeveloperGroup) != null
                    );
            }
        }

        public bool CurrentUserIsSuperUser
        {
            get
            {
                // Membership is decided by the Groups collection's Contains against the item the
                // model returns for the administrator group ID, so it depends on how those items
                // compare.
                ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem superadminrole = this.Model.GetItem(DataRepositoryShared.RSInstances.RSAdministratorGroup);
                //Only admin is considered superuser
                return ((CurrentUser as dynamic).Groups.Contains(superadminrole));
            }
        }

        public ALNEVIO.RSProduction.Framework.Infrastructure.ILog Log { get; private set; }

        public ALNEVIO.RSProduction.Framework.Data.Model.IDataModel Model { get; private set; }

        public bool ReportDebugging { get; set; }
        public bool TranslationMode { get; set; }

        public bool DisableSave { get; set; }
        public string LanguageCode
        {
            get
            {
                // Yields an empty string both before a localization service exists and while no
                // current language is set.
                return (_localization != null && _localization.CurrentLanguage != null) ? _localization.CurrentLanguage.Code : "";
            }
        }

        public bool ShuttingDown { get; set; }

        public bool AutomaticShutdownEnabled 
        { 
            get
            {
                // Reads false when no local data store is registered, and the setter then ignores
                // the value.
                return Container.IsRegistered<ALNEVIO.RSProduction.Framework.UI.Data.ILocalDataStore>() && Container.Resolve<ALNEVIO.RSProduction.Framework.UI.Data.ILocalDataStore>().AutomaticShutdownEnabled;
            }
            set
            {
                if(Container.IsRegistered<ALNEVIO.RSProduction.Framework.UI.Data.ILocalDataStore>())
                {
                    Container.Resolve<ALNEVIO.RSProduction.Framework.UI.Data.ILocalDataStore>().AutomaticShutdownEnabled = value;
                }
            }
        }
        bool _diagnosticMode;
        public bool DiagnosticMode 
        {
            get
            {
                return _diagnosticMode;
            }
            set
            {
                // The value is copied into the logger as well, so the logger's diagnostic flag
                // follows this property on each set.
                _diagnosticMode = value;
                Log.DiagnosticMode = _diagnosticMode;
            }
        }

        public bool RebootMachineWhenShuttingDown
        {
            get
            {
                // Same pattern as AutomaticShutdownEnabled: false when unregistered, and writes
                // are dropped.
                return Container.IsRegistered<ALNEVIO.RSProduction.Framework.UI.Data.ILocalDataStore>() && Container.Resolve<ALNEVIO.RSProduction.Framework.UI.Data.ILocalDataStore>().RebootMachineWhenShuttingDown;
            }
            set
            {
                if (Container.IsRegistered<ALNEVIO.RSProduction.Framework.UI.Data.ILocalDataStore>())
                {
                    Container.Resolve<ALNEVIO.RSProduction.Framework.UI.Data.ILocalDataStore>().RebootMachineWhenShuttingDown = value;
                }
            }
        }

        public bool SynchronizationEnabled { get; set; } = true;

        public DateTime ApplicationStarted { get; private set; }

        public ALNEVIO.RSProduction.Framework.Infrastructure.IClientStatisticService Statistics { get; set; }

        public Environment(IUnityContainer container)
        {
            // Order matters: Log must exist before anything that logs, and Model must be resolved
            // before the key vault is built from it.
            Container = container;
            // Local time at construction, not at Initialize.
            ApplicationStarted = DateTime.Now;

            //Dependant services
            Log = Container.Resolve<ALNEVIO.RSProduction.Framework.Infrastructure.ILog>();

            // Created empty here so UpdateMessageInbox can join and remove against it without a
            // null check.
            MessageInbox = new System.Collections.Generic.List<ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem>();

            this.Model = Container.Resolve<ALNEVIO.RSProduction.Framework.Data.Model.IDataModel>();
            _localization = Container.Resolve<ALNEVIO.RSProduction.Framework.Services.ILocalizationService>();
            ExecutionResults = new ExecutionResults();

            KeyVault = new EncryptedKeyVault(Model, container.Resolve<ALNEVIO.RSProduction.Framework.Infrastructure.IMessenger>());

            // Published only after every resolve above succeeded; if one throws, Current keeps its
            // previous value.
            Current = this;
        }

        dynamic _laptime;
        public ILaptime Laptime
        {
            get
            {
                // Resolves lazily and caches in _laptime; while it is unregistered or resolving
                // fails, the field stays null, so the next read tries again.
                if (_laptime == null && Container.IsRegistered<ILaptime>())
                {
                    try
                    {
                        _laptime = Container.Resolve<ILaptime>();
                    }
                    catch (Exception e)
                    {
                        string meep = e.Message;
                    }
                }
                return (ILaptime)_laptime;
            }
        }

        public Guid StartupModuleID { get; set; }

        public void Initialize()
        {
            // CurrentUserID must be set before this call. The CurrentUser setter also selects the
            // localization language, so _localization.Initialize runs after the language is
            // chosen. A null lookup result leaves any previous user in place.
            CurrentUser = this.Model.GetItem(DataRepositoryShared.RSEntityTypes.RSUser, CurrentUserID, false);
            Settings = this.Model.GetItem(DataRepositoryShared.RSInstances.RSSystemSettingsInstanceID);


            _localization.Initialize();
        }

        public bool TranslationExists(string key)
        {            
            return _localization.TranslationExists(key);
        }

        public string GetLocalString(string key, string value = null, string desc = null, string code = null, bool addIfNew = true)
        {            
            return _localization.GetLocalString(key, value, desc, code, addIfNew);
        }

        public string GetLocalPrefixStringAutoUpperCaseDontAddMissing(string prefix, string text)
        {
            return _localization.GetLocalPrefixStringAutoUpperCaseDontAddMissing(prefix, text);
        }

        public string GetLanguageString(string parameter, bool AddIfNew = true)
        {            
            return _localization.GetLanguageString(parameter, AddIfNew);
        }

        public object GetLanguageStringInstance(string key)
        {            
            return _localization.GetLanguageStringInstance(key);
        }

        public string GetKeylessLanguageString(string parameter)
        {
            return _localization.GetKeylessLanguageString(parameter);
        }

        ALNEVIO.RSProduction.Framework.Services.IConfigService _config;
        public string GetConfigValue(ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem page, string key, ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem producingUnit)
        {
            // Lazily resolved once and shared with SetConfigValue, so whichever method runs first
            // creates the cached service.
            if (_config == null)
            {
                _config = Container.Resolve<ALNEVIO.RSProduction.Framework.Services.IConfigService>();
            }
            return _config.GetConfigValue(page, key, producingUnit);
        }

        public void SetConfigValue(string key, string value)
        {
            if (_config == null)
            {
                _config = Container.Resolve<ALNEVIO.RSProduction.Framework.Services.IConfigService>();
            }
            _config.SetConfigValue(key, value);
        }

        public void AddLocalString(string key, string code, string value, string description)
        {
            _localization.AddLocalString(key, code, value, description);
        }

        public Guid CurrentUserID { get; set; }

        dynamic _currentUser;
        public dynamic CurrentUser
        {
            get
            {
                return _currentUser;
            }
            set
            {
                // Null is ignored, so once set the current user can be replaced but not cleared.
                if (value != null)
                {
                    _currentUser = value;
                    // The user's own language wins; otherwise the first language the model marks
                    // IsDefault is used. If neither exists, the localization keeps whatever
                    // language it already had.
                    if (_currentUser.Language != null)
                    {
                        dynamic localStep = _currentUser;                        
                        _localization.CurrentLanguage = localStep.Language;
                    }
                    else
                    {
                        dynamic language = this.Model.GetItems(DataRepositoryShared.RSEntityTypes.RSLanguage, true).Cast<dynamic>().FirstOrDefault<dynamic>(l => l.IsDefault);
                        if (language != null)
                        {

                            _localization.CurrentLanguage = language;
                        }
                    }
                }
            }
        }

        public void AddToHistory(dynamic type)
        {

            // History is written only for a current user and a saved menu item with a non-empty
            // ID, and only when the model returns something for the page-history entity type ID.
            if (CurrentUser != null && type != null && type is ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem && 
                (type as ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem).EntityTypeID.Equals(DataRepositoryShared.RSEntityTypes.RSMenuItem) && 
                (type as ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem).ID.Equals(System.Guid.Empty) == false && 
                (type as ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem).IsNew == false && 
                this.Model.GetItem(DataRepositoryShared.RSEntityTypes.RSPageHistory) != null)
            {
                // May be a reused old entry, so every field is overwritten before saving.
                dynamic h = GetPageHistoryItem();
                h.TimeStamp = ALNEVIO.RSProduction.Data.Client.Model.RSDateTime.Now;
                h.User = CurrentUser;
                h.Menu = type;
                h.Name = type.Caption;
                this.Model.Save(h);
            }
        }

        private dynamic GetPageHistoryItem()
        {
            // Only stamped items count. Example: with 500 stamped items a new one is created
            // (501); with 501 the oldest is reused, so through this method the stamped count stops
            // growing at 501.
            IEnumerable<ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem> oldItems = this.Model.GetItems(DataRepositoryShared.RSEntityTypes.RSPageHistory).Where(x => ((dynamic)x).TimeStamp != null);
            if (oldItems.Count() > MAX_GLOBAL_PAGEHISTORY)
            {
                // Count and OrderBy each enumerate the filtered query, so the model is queried
                // twice when the limit is exceeded.
                return oldItems.OrderBy(x => ((dynamic)x).TimeStamp).FirstOrDefault();
            }
            return this.Model.CreateNew(DataRepositoryShared.RSEntityTypes.RSPageHistory);
        }

        public List<ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem> MessageInbox { get; private set; }

        public void UpdateMessageInbox()
        {
            try
            {
                // Messages addressed to the current user, matched on CurrentUserID rather than on
                // the CurrentUser object.
                List<ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem> x = this.Model.GetItems(DataRepositoryShared.RSEntityTypes.RSMessage).Cast<dynamic>().Where<dynamic>(msg => msg.To != null && msg.To.ID.Equals(CurrentUserID)).Cast<ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem>().ToList<ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem>();
                // Inbox entries with the same ID and entity type as a fetched message are removed
                // so the fresh instances replace them. ToList materialises the join first, because
                // removing from MessageInbox while enumerating a query over it would throw.
                // Entries whose message is no longer fetched stay in the list.
                foreach (ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem item in (from s in MessageInbox join i in x on new { s.ID, s.EntityTypeID } equals new { i.ID, i.EntityTypeID } select s).ToList())
                {
                    MessageInbox.Remove(item);
                }

                foreach (var newitem in x.ToList())
                {
                    MessageInbox.Add(newitem);
                }
            }
            catch(System.Exception e)
            {
                // Failures are logged and not rethrown, so callers see no exception and the inbox
                // keeps whatever state it reached.
                Log.UnhandledException(e, "UpdateMessageInbox");
            }
        }

        Guid _terminalID;
        public Guid TerminalID
        {
            get
            {
                return _terminalID;
            }
            set
            {
                _terminalID = value;
            }
        }

        public dynamic Terminal
        {
            get
            {
                // Returns null while there is no model or no terminal ID has been assigned;
                // otherwise it looks the terminal up by ID on every read.
                if (Model == null || TerminalID == Guid.Empty)
                {
                    return default(object);
                }
                return this.Model.GetItem(TerminalID);
            }
        }

        public bool LocalStorageEnabled { get; set; }

        public bool FrameworkInitialized { get; set; }

        public Common.Interfaces.Messages.IInformationMessage FrameworkInitializedMessage { get; set; }

        public IApplicationState ApplicationState
        {
            get
            {
                return Container.Resolve<IApplicationState>();
            }
        }

        public IUnityContainer Container { get; }

        public ALNEVIO.RSProduction.Framework.Scripting.IPythonHost PythonHost
        {
            get
            {
                return Container.Resolve<ALNEVIO.RSProduction.Framework.Scripting.IPythonHost>();
            }
        }

        public IRSLogService LogService
        {
            get
            {
                return Container.Resolve<IRSLogService>();
            }
        }

        /// <summary>
        /// Static, so every Environment instance and every caller in the process shares this one
        /// dictionary.
        /// </summary>
        static Dictionary<string, object> _persistenceVariables = new Dictionary<string, object>();
        public Dictionary<string, object> PersistenceVariables
        {
            get
            {
                return _persistenceVariables;
            }
        }

        public ITimeSeriesService TimeSeriesService
        {
            get
            {
                return Container.Resolve<ITimeSeriesService>();
            }
        }

        public Dictionary<Guid, DataRepositoryShared.Syncronization.RSMetaEntity> MetaEntities { get; set; }

        public long InstallationID
        {
            get
            {
                try
                {
                    // No registration check: a missing data store surfaces as the wrapped
                    // exception below, with the original as inner exception.
                    return Container.Resolve<DataRepositoryShared.Syncronization.IDataStore>().InstallationID;
                }
                catch (Exception e)
                {
                    throw new Exception("Could not get Installation from IDataStore", e);
                }
            }
        }

        public dynamic Installation
        {
            get
            {
                try
                {
                    // InstallationID is read once for each candidate, and its own exception gets
                    // wrapped again by the catch below.
                    dynamic i = ((IEnumerable<object>)this.Model.GetItems(DataRepositoryShared.RSEntityTypes.RSInstallation)).Cast<dynamic>().FirstOrDefault<dynamic>(x => x.InstallationID == InstallationID);
                    if (i == null)
                    {
                        //Hack for known bug where default installation is not returned from model if no installation in IDataStore
                        i = ((IEnumerable<object>)this.Model.GetItems(DataRepositoryShared.RSEntityTypes.RSInstallation)).Cast<object>().FirstOrDefault();
                    }
                    return i;
                }
                catch (Exception e)
                {
                    throw new Exception("Could not get Installation from model", e);
                }
            }
        }

        public ALNEVIO.RSProduction.Framework.UI.Data.ILocalDataStore LocalSettings
        {
            get
            {
                return Container.Resolve<ALNEVIO.RSProduction.Framework.UI.Data.ILocalDataStore>();
            }
        }

        public bool IsServer { get; set; }

        public void SetLanguage(string code)
        {
            if (Model == null)
            {
                return;
            }
            // Case-insensitive substring match on the language code, first in model order wins.
            // Example: "en" matches a code "EN-US", but also any other code containing "EN".
            ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem language = Model.GetItems(DataRepositoryShared.RSEntityTypes.RSLanguage).FirstOrDefault(x => ((dynamic)x).Code.ToUpper().Contains(code.ToUpper()));
                        
            if(language != null)
            {
                SetLanguage(language);
            }
        }

        public void SetLanguage(ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem language)
        {
            // Does nothing when there is no localization service or no language.
            if (_localization != null && language != null)
            {                
                _localization.SetLanguage(language);
            }
        }

        /// <summary>
        /// Writes the three local-store values only if at least one differs, so unchanged calls
        /// cause no store writes.
        /// </summary>
        public void SetWebProxy(bool enabled, string address, int port)
        {
            ALNEVIO.RSProduction.Framework.UI.Data.ILocalDataStore ls = Container.Resolve<ALNEVIO.RSProduction.Framework.UI.Data.ILocalDataStore>();
            if(ls != null)
            {
                //Only change settings if there was a change
                if( ls.WebProxyEnabled != enabled || ls.WebProxyAddress != address || ls.WebProxyPort != port)
                {
                    ls.WebProxyEnabled = enabled;
                    ls.WebProxyAddress = address;
                    ls.WebProxyPort = port;
                }
            }
            
        }

        /// <summary>
        /// Keeps the stored address. Example: stored enabled=false, port 8080; calling
        /// SetWebProxy(true) passes port 8080 here, enabled differs, and the full overload writes
        /// enabled=true with the stored address and 8080.
        /// </summary>
        public void SetWebProxy(bool enabled, int port)
        {
            ALNEVIO.RSProduction.Framework.UI.Data.ILocalDataStore ls = Container.Resolve<ALNEVIO.RSProduction.Framework.UI.Data.ILocalDataStore>();
            if (ls != null)
            {
                if (ls.WebProxyEnabled != enabled || ls.WebProxyPort != port)
                {
                    SetWebProxy(enabled, ls.WebProxyAddress, port);
                }
            }
        }
        /// <summary>
        /// Keeps both the stored address and port and only changes the enabled flag through the
        /// overload chain.
        /// </summary>
        public void SetWebProxy(bool enabled)
        {
            ALNEVIO.RSProduction.Framework.UI.Data.ILocalDataStore ls = Container.Resolve<ALNEVIO.RSProduction.Framework.UI.Data.ILocalDataStore>();
            if (ls != null)
            {                
                SetWebProxy(enabled, ls.WebProxyPort);                
            }
        }

        public System.Net.WebProxy GetWebProxy()
        {
            ALNEVIO.RSProduction.Framework.UI.Data.ILocalDataStore ls = Container.Resolve<ALNEVIO.RSProduction.Framework.UI.Data.ILocalDataStore>();
            // Returns null when proxying is off, so callers must handle a missing proxy. With
            // UseDefaultCredentials false, no default user credentials are sent to the proxy.
            if (ls != null && ls.WebProxyEnabled)
            {
                return new System.Net.WebProxy(ls.WebProxyAddress, ls.WebProxyPort) { UseDefaultCredentials = false };
            }
            return null;
        }

        public void GCCollectWithLargeObjectHeapDefragmentation()
        {
            // CompactOnce makes the next blocking full collection also compact the large object
            // heap. The mode is then set back to Default, so the second collection runs without
            // large object heap compaction.
            System.Runtime.GCSettings.LargeObjectHeapCompactionMode = System.Runtime.GCLargeObjectHeapCompactionMode.CompactOnce;
            GC.Collect();
            System.Runtime.GCSettings.LargeObjectHeapCompactionMode = System.Runtime.GCLargeObjectHeapCompactionMode.Default;
            GC.Collect();
        }
    }
}
