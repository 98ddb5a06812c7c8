/*
 * Contract for per-machine client settings: data and application directories, stored credentials
 * and installation, terminal identity, startup switches, rendering and proxy options, and login
 * options. Besides its typed properties it offers a string indexer and a Variables key-value store
 * for free-form entries. StartedInManualMode and StartedWithNewClientID are read-only, and
 * ClearStorage wipes the stored state.
 */
using Library.DataRepositoryShared;

namespace ALNEVIO.RSProduction.Framework.UI.Data {
	public interface ILocalDataStore {		
		string GetCurrentDataDirectory();
		string GetApplicationDirectory();
		/// <summary>
		/// The installation id is passed here as a string, while StoredInstallationID is a long.
		/// </summary>
		string GetDataDirectory(string installationID);
		string GetLocalDataDirectory();		
		bool RebootMachineWhenShuttingDown { get; set; }
		bool AutomaticShutdownEnabled { get; set; }
		string MetaServerAddress { get; set; }
		string StoredPassword { get; set; }
		string StoredUserName { get; set; }
		bool IsConfigured { get; set; }
		System.Guid TerminalID { get; set; }
		string StartupModule { get; set; }
		string MACAddress { get; set; }
		bool StartInFullScreen { get; set; }
		bool StartIOModule { get; set; }
		long StoredInstallationID { get; set; }
		string StoredInstallation { get; set; }
		System.Guid StoredUserID { get; set; }
		bool StartInDiagnosticMode { get; set; }

		void ClearStorage();
		bool UseTCP { get; set; }
		bool RememberMe { get; set; }
		bool StartedInManualMode { get; }
		bool StartedWithNewClientID { get; }
		bool DisableConfirmExit { get; set; }
		string SelectedLocalDbPath { get; set; }
		bool BrowserGPUEnabled { get; set; }
		bool ApplicationGPUEnabled { get; set; }
		bool StylusSupport { get; set; }
		bool WebProxyEnabled { get; set; }
		string WebProxyAddress { get; set; }
		int WebProxyPort { get; set; }
		bool BannerDisabled { get; set; }
		bool DisableVersionCheck { get; set; }
		IKeyValueStore Variables { get; }
		string LastMainWindowSavedState { get; set; }
		string this[string key] { get; set; }	

		bool UseDefaultWebProxyCredentials {get; set;}

		bool AutomaticLogin { get; set; }
		bool EnableSSOLogin { get; set; }
	}
}
