/*
 * Declares the application-wide environment. It holds the current user, terminal, installation,
 * license and feature handlers, and the security service. It also carries the data model,
 * dependency container, scripting host and time-series service. Localization lookups,
 * configuration values, web-proxy settings, shutdown flags and the message inbox are reached
 * through it. Initialize and FrameworkInitialized mark setup, and several members are dynamic, so
 * their shape is known only at runtime.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using Common.Interfaces.Messages;
using Library.DataProxy.Helpers;
using DataRepositoryShared.Syncronization;
using System;
using System.Collections.Generic;
using System.Net;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.License;
using DataRepositoryShared;
using DataRepositoryShared.Data;
using Library.DataProxy.Model;
using ALNEVIO.RSProduction.Framework.Scripting;
using ALNEVIO.RSProduction.Framework.UI.Data;
using ALNEVIO.RSProduction.Framework.Collections;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.Services;
using Library.Data;
using Library.Utils;
using Library.Utils.UI;

namespace ALNEVIO.RSProduction.Framework.UI.Model
{
    public interface IEnvironment
    {
        /// <summary>
        /// Requests a garbage collection that also compacts the large object heap, which the
        /// runtime leaves uncompacted by default.
        /// </summary>
        void GCCollectWithLargeObjectHeapDefragmentation();

        /// <summary>
        /// The installation's configured mode and the mode currently in effect are separate values.
        /// </summary>
        UIExperienceMode UIExperienceModeInstallation { get; }
        UIExperienceMode CurrentUIExperienceMode { get; }

        bool CurrentUserIsSuperUser { get; }
        IEncryptedKeyVault KeyVault { get; }

        ILicenseHandler LicenseHandler { get; }
        IProductFeatureHandler ProductFeatureHandler { get; }
        ISecurityService SecurityService { get; }
        /// <summary>
        /// This is a long, matching the installation number that license-key generation takes.
        /// </summary>
        long InstallationID { get; }
        dynamic Installation { get; }
        bool TranslationMode { get; set; }

        Guid CurrentUserID { get; set; }

        bool CurrentUserHasAdminRights { get;  }

        bool ReportDebugging { get; set; }

        bool IsServer { get; set; }

        Guid ClientID { get; }

        bool DiagnosticMode { get; set; }

        bool DisableSave { get; set; }

        dynamic CurrentUser { get; set; }

        void AddToHistory(object item);
        ILog Log { get; }
        string LanguageCode { get; }
        List<IRSProxyItem> MessageInbox { get; }
        Guid TerminalID { get; set; }

        dynamic Terminal { get; }

        IDataModel Model { get; }

        IApplicationState ApplicationState { get; }

        ITimeSeriesService TimeSeriesService { get;}

        ILocalDataStore LocalSettings { get; } 

        void UpdateMessageInbox();

        void Initialize();

        bool SynchronizationEnabled { get; set; }

        bool LocalStorageEnabled { get; set; }

        bool FrameworkInitialized { get; set; }

        bool ConnectionToServerIsActive { get; }

        Guid StartupModuleID { get; set; }

        IUnityContainer Container { get; }

        IPythonHost PythonHost { get; }

        ILaptime Laptime { get; }

        Common.Interfaces.Messages.IInformationMessage FrameworkInitializedMessage { get; set; }

        /// <summary>
        /// Only the key is required. With addIfNew left true, a missing key may be added, while
        /// GetLocalPrefixStringAutoUpperCaseDontAddMissing declares by name that it does not.
        /// </summary>
        string GetLocalString(string key, string value = null, string desc = null, string code = null, bool addIfNew = true);
        string GetLocalPrefixStringAutoUpperCaseDontAddMissing(string prefix, string text);
        string GetLanguageString(string parameter, bool addIfNew = true);

        string GetKeylessLanguageString(string parameter);
        bool TranslationExists(string key);

        void SetLanguage(string code);

        void SetLanguage(IRSProxyItem language);


        string GetConfigValue(IRSProxyItem page, string key, IRSProxyItem producingUnit = null);

        void AddLocalString(string key, string code, string value, string description);

        ALNEVIO.RSProduction.Framework.Infrastructure.IClientStatisticService Statistics { get; }

        bool ShuttingDown { get; set; }
        bool AutomaticShutdownEnabled { get; set; }
        bool RebootMachineWhenShuttingDown { get; set; }

        DateTime ApplicationStarted { get; }
        

        dynamic Settings { get; }


        /// <summary>
        /// The three overloads drop the address, then the port, down to a plain on/off. GetWebProxy
        /// returns a System.Net.WebProxy for use in requests.
        /// </summary>
        void SetWebProxy(bool enabled, string address, int port);
        void SetWebProxy(bool enabled, int port);
        void SetWebProxy(bool enabled);

        Dictionary<string, object> PersistenceVariables { get; }

        void SetConfigValue(string key, string value);

        object GetLanguageStringInstance(string key);

        ExecutionResults ExecutionResults { get; }

        WebProxy GetWebProxy();

        /// <summary>
        /// This uses the same dictionary type as IRSProxyItem.MetaEntities, keyed by Guid.
        /// </summary>
        Dictionary<Guid, RSMetaEntity> MetaEntities { get; set; }
    }
}
