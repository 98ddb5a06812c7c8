/*
 * A read-only component that loads entity definitions and data from a master source and exposes
 * them as BaseDefinition and BaseData lists. InitializeComponent reads the settings. When
 * InstallationID is nonzero and local data is not requested, it opens a WCF client whose package
 * events append to _masterData. The post-init event, or a fallback to MasterData.xml when the
 * connection fails, then runs GetDataFromRSEntity. That method resolves the installation, may
 * replace _entityData with a downloaded or bundled master version, selects the entities relevant
 * to this installation, and converts them into Definitions and Data. The public getters poll once
 * a second until _loadCompleted or _pluginManagerError is set. Nested helpers build WCF bindings
 * and discover service endpoints.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Xml;
using System.Xml.Schema;
using System.Net;
using System.IO.Compression;
using System.Threading;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using Library.Data;
using Library.Data.Definition;
using Library.SLLocalStorage;
using Library.Syncronization.WCF;
using Library.DataRepositoryShared.Xml;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework;
using JaldaViaMetaServer = SyncClientWCF.RSProductionServer;
using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;
using DataRepositoryShared;

namespace Component.RSPluginManager
{
	/// <summary>
	/// Implements both the component contract (identity, settings, initialization, cloning) and the
	/// data manager contract. The data manager side persists nothing: the save methods only echo
	/// change ids or return an empty list.
	/// </summary>
	public class PluginManager : IDataManager, IComponent
	{
		#region IComponent Members

		public Guid ComponentId
		{
			// Each call builds the same Guid. GetDefaultComponentSettings stamps it as ComponentID
			// on every default setting, and GenerateData stamps it as Source on every generated
			// item.
			get { return (new Guid("feb2d9c6-df75-4cf6-a52a-d5794689119f")); }
		}

		public string ComponentCaption
		{
			get { return "PluginManager"; }
		}

		public string ComponentDescription
		{
			get { return "Returns installed plugindefinitions"; }
		}

		/// <summary>
		/// These setting ids appear both in GetDefaultComponentSettings and in the lookups in
		/// InitializeComponent, so the two places must stay in step.
		/// </summary>
		private readonly Guid MASTERSERVERURI_GUID = new Guid("df112001-cfef-4bab-84e6-9072b1320294");
		private readonly Guid MASTERSERVERINSTALLATIONID_GUID = new Guid("8e9ecf88-5fec-4b5a-bc2e-053ffa7c22dc");
		private readonly Guid USEBUNDLEDMASTER_GUID = new Guid("c2fdd3fe-77d7-11e9-9df5-00e04c6817c3");

		private ILog _log;
		private const string MASTERSERVERURI_DEFAULTVALUE = "definition.masterserver.example";
		/// <summary>
		/// Used when the MasterServerInstallationID setting is missing; it goes through long.Parse,
		/// so it must stay numeric.
		/// </summary>
		private const string MASTERSERVERINSTALLATIONID_DEFAULTVALUE = "18000";
		private Guid _serverGuid;
		private long _changeDataNumber = 0;
		private Guid _installationGuid;
		/// <summary>
		/// Created only when InstallationID is nonzero. It stays null otherwise, and
		/// GetChangedDataItems sets it back to null.
		/// </summary>
		private WCFClient _client;

		/// <summary>
		/// The model requested from the master when the connection is active and the master file is
		/// not disabled.
		/// </summary>
		public static Guid SystemModule_SystemStart = new Guid("11357c20-a468-48a2-b857-1222c0d70f7b");

		/// <summary>
		/// Needs InitializeComponent to have run first, because _log is assigned there. Every entry
		/// is tagged with ComponentCaption.
		/// </summary>
		protected void Log(string message, LogItemType logLevel = LogItemType.Info)
		{
			_log.Write(logLevel, message, ComponentCaption);
		}

		public long MasterServerInstallationID { get; set; }
		public string MasterServerUri { get; set; }

		/// <summary>
		/// Returns six settings whose values are strings. InitializeComponent parses them with
		/// bool.Parse or long.Parse, so they must stay "True"/"False" or numeric.
		/// </summary>
		public List<ComponentSetting> GetDefaultComponentSettings()
		{
			return new List<ComponentSetting>
			{
				new ComponentSetting
				{
					ComponentID = ComponentId,
					Id = USEBUNDLEDMASTER_GUID,
					SettingName = "UseBundledMasterFile",
					Value = "True"
				},
				new ComponentSetting
				{
					ComponentID = ComponentId,
					Id = new Guid("54349775-1a6d-4196-89b8-5392ff041618"),
					SettingName = "UseLocalData",
					Value = "False"
				},
				new ComponentSetting
				{
					ComponentID = ComponentId,
					Id = new Guid("2ce69869-4b08-46e8-b284-56a411d2ed38"),
					SettingName = "DisableMasterFile",
					Value = "False"
				},
				new ComponentSetting
				{
					ComponentID = ComponentId,
					Id = new Guid("d20c4f3f-aed9-478c-80d9-8d2068d56666"),
					SettingName = "CreateFileOnStartup",
					Value = "False"
				},
				new ComponentSetting
				{
					ComponentID = ComponentId,
					Id = MASTERSERVERURI_GUID,
					SettingName = "MasterServerUri",
					Value = MASTERSERVERURI_DEFAULTVALUE
				},
				new ComponentSetting
				{
					ComponentID = ComponentId,
					Id = MASTERSERVERINSTALLATIONID_GUID,
					SettingName = "MasterServerInstallationID",
					Value = MASTERSERVERINSTALLATIONID_DEFAULTVALUE
				}
			};
		}

		/// <summary>
		/// Assigned in InitializeComponent. GetInstallationGuid and ExtractPlugins look for an
		/// entity whose installation field parses to this number.
		/// </summary>
		public long InstallationID;
		private ISystemManager _system;
		private bool _createFileOnStartup;

		/// <summary>
		/// Copies the settings into fields. A missing flag falls back to False
		/// (UseBundledMasterFile falls back to True), a missing installation id falls back to
		/// 18000, and a missing MasterServerUri stays null; malformed values make bool.Parse or
		/// long.Parse throw. Only for a nonzero InstallationID is the client created, with its
		/// events subscribed before StartConnection and GetCurrentModel. With UseLocalData nothing
		/// loads here, and GetDefinitions reads PluginData.xml later. If the connection is
		/// inactive, MasterData.xml is processed synchronously; otherwise the load finishes in
		/// Client_PostInitLoadCompleteEvent.
		/// </summary>
		public void InitializeComponent(ISystemManager system, List<ComponentSetting> settings, long InstallationID)
		{
			this.InstallationID = InstallationID;
			_system = system;
			_log = system.Log;

			_useLocalData =
				bool.Parse(
					(from x in settings where x.Id == new Guid("54349775-1a6d-4196-89b8-5392ff041618") select x.Value)
						.FirstOrDefault() ??
					"False");
            _createFileOnStartup =
				bool.Parse(
					(from x in settings where x.Id == new Guid("d20c4f3f-aed9-478c-80d9-8d2068d56666") select x.Value)
						.FirstOrDefault() ??
					"False");
			_disableMasterFile =
				bool.Parse(
					(from x in settings where x.Id == new Guid("2ce69869-4b08-46e8-b284-56a411d2ed38") select x.Value)
						.FirstOrDefault() ??
					"False");
			_useBundledMaster = bool.Parse((from x in settings where x.Id == USEBUNDLEDMASTER_GUID select x.Value).FirstOrDefault() ?? "True");
			MasterServerUri = (from x in settings where x.Id == MASTERSERVERURI_GUID select x.Value).FirstOrDefault();

			MasterServerInstallationID = long.Parse((from x in settings where x.Id == MASTERSERVERINSTALLATIONID_GUID select x.Value).FirstOrDefault() ?? MASTERSERVERINSTALLATIONID_DEFAULTVALUE);

            _masterVersionFolder = _system.GetBaseDirectory() + "MasterVersion";

			if (InstallationID != 0)
			{
				_client = new WCFClient(new Messenger(), system.Log, false);

				_client.EntityPackageRecievedEvent += Client_EntityPackageRecievedEvent;
				_client.PreInitLoadCompleteEvent += Client_PreInitLoadCompleteEvent;
				_client.PostInitLoadCompleteEvent += Client_PostInitLoadCompleteEvent;
				_client.ChangeRecievedEvent += Client_ChangeRecievedEvent;

                if (!_useLocalData)
                {
                    Log("Connection to master: " + MasterServerUri + " : " + MasterServerInstallationID, LogItemType.Debug);
                    _client.StartConnection(Guid.NewGuid(), MasterServerInstallationID, MasterServerUri, null, (60*1000));
                    if (_client.ConnectionActive && _disableMasterFile)
                    {
                        _client.GetCurrentModel(RSEntityTypes.SystemModule_OfficeTools);
                    }
                    else if (_client.ConnectionActive)
                    {
                        _client.GetCurrentModel(PluginManager.SystemModule_SystemStart);
                    }
                    else
                    {
                        Log("Could not establish connection with masterserver " + MasterServerUri + " : " + MasterServerInstallationID, LogItemType.Error);
                        ReadMasterData();
                        if (_disableMasterFile)
                        {
                            _entityData = _masterData;
                        }
                        GetDataFromRSEntity();
                        _client.RecieveChanges = true;
                    }
                }
                else
                {
                    Log("Using local data instead", LogItemType.Debug);
                }
            }
		}

		/// <summary>
		/// Replaces _masterData with the contents of MasterData.xml in the base directory. That
		/// file is written by Client_PostInitLoadCompleteEvent after a connected load. A missing
		/// file throws out of InitializeComponent, which has no catch around this call.
		/// </summary>
		private void ReadMasterData()
		{
			var xmlDeserializer = new XmlSerializer();
			StreamReader sr = new StreamReader(_system.GetBaseDirectory() + "MasterData.xml");
			string xml = sr.ReadToEnd();
			sr.Close();
			_masterData = xmlDeserializer.DataFromXml(xml);
		}


		/// <summary>
		/// The handler is empty, so changes received after RecieveChanges is enabled leave
		/// Definitions and Data as they are.
		/// </summary>
		void Client_ChangeRecievedEvent(object sender, ChangeRecievedEventArgs e)
		{

		}

		private void Client_PreInitLoadCompleteEvent(object sender, PreInitLoadCompleteEventArgs e)
		{
			Log("PreInit Done - Starting PostInit", LogItemType.Debug);
		}

		/// <summary>
		/// Ends the connected load path. With the master file disabled, the received data becomes
		/// the working model. Otherwise it is written to MasterData.xml, overwriting any earlier
		/// copy, so a later start without a connection can read it through ReadMasterData. After
		/// that the data is processed and change reception is switched on.
		/// </summary>
		private void Client_PostInitLoadCompleteEvent(object sender, PostInitLoadCompleteEventArgs e)
		{
			if (_disableMasterFile)
			{
				// Assigns the list reference rather than a copy, so both fields then name one
				// list, and AddRange or Clear on either affects both.
				_entityData = _masterData;
			}
			else
			{
				var xmlSerializer = new XmlSerializer();
				string xml = xmlSerializer.ToXml(
					"RSEntity",
					_masterData,
					1);
				using (var sw = new StreamWriter(_system.GetBaseDirectory() + "MasterData.xml", false))
				{
					sw.Write(xml);
				}
			}
			GetDataFromRSEntity();

            _client.RecieveChanges = true;
        }

		/// <summary>
		/// Definitions and Data are replaced wholesale by GetDataFromRSEntity. GetChangedDataItems
		/// clears Data.
		/// </summary>
		public List<BaseDefinition> Definitions = new List<BaseDefinition>();
		public List<BaseData> Data = new List<BaseData>();
		/// <summary>
		/// _masterData holds what came from the master connection or MasterData.xml. _entityData
		/// holds the working model: the received data when the master file is disabled, or the
		/// version data loaded by GetMasterVersion or ReadBundledMasterVersion.
		/// </summary>
		List<RSEntity> _entityData = new List<RSEntity>();
		List<RSEntity> _masterData = new List<RSEntity>();
		/// <summary>
		/// The two flags the blocking getters poll. The shown code sets them only to true and never
		/// resets them.
		/// </summary>
		private bool _loadCompleted = false;
		private bool _pluginManagerError = false;
		private bool _useLocalData = false;
		private bool _useBundledMaster = true;
		private bool _disableMasterFile = false;
		/// <summary>
		/// Built without a trailing separator, which is why file names are joined to it with "\\".
		/// GetMasterVersionZipPath builds its own "MasterVersion\\" path.
		/// </summary>
		private string _masterVersionFolder;

		/// <summary>
		/// Resolves the installation id from _masterData when it is non-empty and the master file
		/// is enabled, and from _entityData otherwise. On that master path, exactly one of
		/// GetMasterVersion or ReadBundledMasterVersion fills _entityData, chosen by
		/// _useBundledMaster. Success needs both Definitions and Data to be non-empty. Any
		/// exception is logged and turned into the error flag rather than rethrown, so waiting
		/// callers learn of it only by throwing their own exception. If both source lists are
		/// empty, nothing is generated and the error flag is set.
		/// </summary>
		private void GetDataFromRSEntity()
		{
			try
			{
				Log("PostInit Done", LogItemType.Debug);

				if (_masterData.Count > 0 || _entityData.Count > 0)
				{
					if (_masterData.Count > 0 && !_disableMasterFile)
					{
						_installationGuid = GetInstallationGuid(_masterData);
					}
					else
					{
						_installationGuid = GetInstallationGuid(_entityData);
					}

					if (_masterData.Count > 0 && !_disableMasterFile && !_useBundledMaster)
					{
						GetMasterVersion(_installationGuid);
					}

					if (_masterData.Count > 0 && !_disableMasterFile && _useBundledMaster)
					{
						ReadBundledMasterVersion();
					}

					List<RSEntity> definitions, items;
					ExtractInterestingData(out definitions, out items);

					// Definitions must be assigned before GenerateData(items) runs, because
					// GenerateData's reference back-fill reads Definitions when the master file is
					// disabled. The GenerateData call inside GenerateDefinitions still sees the
					// earlier Definitions, which is empty on the first load.
					Definitions = GenerateDefinitions(definitions);
					Data = GenerateData(items);
				}

				if (Definitions.Count > 0 && Data.Count > 0)
				{
					_loadCompleted = true;
				}
				else
				{
					_pluginManagerError = true;
				}
			}
			catch (Exception e)
			{
				_log.UnhandledException(e, ComponentCaption);
				_pluginManagerError = true;
			}
		}

		/// <summary>
		/// Finds the installation entity, then the version entity of a fixed type whose Id is the
		/// first Guid in the installation's list field. It reads the version string, tries the
		/// local zip, and on any failure downloads the zip from the master server and tries once
		/// more. A second failure propagates to GetDataFromRSEntity.
		/// </summary>
		private void GetMasterVersion(Guid installationGuid)
		{
			var installationEntity = _masterData.FirstOrDefault(x => x.Id == installationGuid);
			var masterVersionEntity =
				_masterData.FirstOrDefault(
					x =>
						x.EntityTypeId == new Guid("d98b2420-a6b2-466f-9eeb-49468518b092") &&
						x.Id == ((List<Guid>) installationEntity.FieldData[new Guid("2E09FAB3-16AE-4724-B1A3-D3A2A97C648B")].DataValue).FirstOrDefault());
			if (installationEntity == null)
			{
				Log("----------- Cant find installation entity ----------", LogItemType.Error);
            }
			if (masterVersionEntity == null)
			{
				Log("----------- Cant find MasterVersionEntity ----------", LogItemType.Error);
				Log("----------- " + installationEntity.Id + " ----------", LogItemType.Error);
				Log("----------- " + _masterData.Where(x => x.EntityTypeId == new Guid("d98b2420-a6b2-466f-9eeb-49468518b092")).Count() + " ----------", LogItemType.Error);

            }

			Log("----------- Controlling if local file exists ----------", LogItemType.Debug);
			// One string serves as both the zip file name and the name of the entry expected
			// inside the zip, e.g. "2.1" gives "2.1.zip" containing "2.1.xml".
			var version = masterVersionEntity.FieldData[new Guid("a8204e10-65de-4aa4-8ef8-acb930e0b23f")].DataValue.ToString();
			// Computed outside the try, so a version name with invalid file-name characters throws
			// InvalidDataException instead of starting a download.
			var versionZipPath = GetMasterVersionZipPath(version);
			try
			{
				_entityData = GetEntityDataFromFile(masterVersionEntity);
			}
			catch
			{
				// Reached on any exception from the local read: a missing file, a corrupt archive
				// or a missing entry. Uri.EscapeDataString makes the version URL-safe, e.g. "2.1
				// beta" becomes "2.1%20beta".
				var webClient = new WebClient();
				Log("----------- Downloading new MasterVersion, " + version + "-----------", LogItemType.Debug);
				webClient.DownloadFile("http://" + MasterServerUri + "/MasterVersion/" + Uri.EscapeDataString(version) + ".zip",
					versionZipPath);
				_entityData = GetEntityDataFromFile(masterVersionEntity);
			}
		}

		/// <summary>
		/// Rejects any version containing a character from Path.GetInvalidFileNameChars, so "..\\x"
		/// throws. A valid name such as "2.1" maps to the base directory plus
		/// "MasterVersion\\2.1.zip".
		/// </summary>
		private string GetMasterVersionZipPath(string version)
		{
			if (version.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
			{
				throw new InvalidDataException("Invalid master version name: " + version);
			}
			return _system.GetBaseDirectory() + "MasterVersion\\" + version + ".zip";
		}

		/// <summary>
		/// Read the master version data that has been bundled with the installer
		/// </summary>
		///
		/// <exception cref="InvalidOperationException">If UseBundledMaster == false</exception>
		/// <exception cref="ApplicationException">General failure due to inconsistent state/unsupported configuration; ie no definitions, too many archives etc.</exception>
		public void ReadBundledMasterVersion()
		{
			// GetDataFromRSEntity only calls this with the flag set. The guard throws outside the
			// try below, so this exception is not wrapped.
			if (!_useBundledMaster)
			{
				throw new InvalidOperationException(
					"Unexpected call to ReadBundledMasterVersion() when UseBundledMaster is False");
			}

			// Tries the sources in this order. First, a JSON "DefinitionModel" file. Next, a
			// single zip with no subfolders, which is extracted in place and then deleted. After
			// that, exactly one subfolder is read as a folder repository, or else exactly one file
			// is read as XML. Anything else is an error. Every exception inside, including a
			// missing MasterVersion folder, is rewrapped as an ApplicationException.
			try
			{
				Log("----------- Checking if bundled file exists ----------", LogItemType.Debug);

				// Bundles definitions in JSON format take precedence over .zip and raw folder
				string modelDefinitionPath = Directory.GetFiles(_masterVersionFolder, "DefinitionModel")
					.FirstOrDefault();

				if (modelDefinitionPath != null)
				{
					Log("----------- Json file found, reading from repository ----------", LogItemType.Debug);
					var repo = new MasterStorage(_log, null, modelDefinitionPath, true, false);
					_entityData = repo.LoadEntities();
					Log("----------- Done reading from repository ----------", LogItemType.Debug);
				}
				else
				{
					// Kept for the final error branch, which uses it to tell "too many" from
					// "none".
					int zipCount = Directory.GetFiles(_masterVersionFolder, "*.zip", SearchOption.TopDirectoryOnly).Length;
					// Extraction happens only while the folder has no subdirectory. Because the
					// zip is deleted afterwards, later starts take the folder branch directly.
					if (zipCount == 1
					    && Directory.GetDirectories(_masterVersionFolder).Length == 0)
					{
						Log("----------- Bundled Definition zip found ----------", LogItemType.Debug);
						// Extract zip in-place
						string masterVersionZip = Directory
							.GetFiles(_masterVersionFolder, "*.zip")
							.Select(Path.GetFileName)
							.ToArray()
							.First();
						if (masterVersionZip != null)
						{
							Log("----------- Unzipping Definition files ----------", LogItemType.Debug);
							using (var zip = ZipFile.OpenRead(_masterVersionFolder + "\\" + masterVersionZip))
							{
								var zipEntry = zip.Entries.First();
								if (zipEntry == null)
								{
									Log("----------- Error reading Definition zip file ----------", LogItemType.Error);
									throw new ApplicationException("Error reading Definition zip file");
								}

								ZipFile.ExtractToDirectory(_masterVersionFolder + "\\" + masterVersionZip,
									_masterVersionFolder);
							}

                            Log("----------- Definition files unzipped ----------", LogItemType.Debug);
							Log("----------- Deleting Definition zip ----------", LogItemType.Debug);
							File.Delete(_masterVersionFolder + "\\" + masterVersionZip);
						}
					}

					// Subdirectories are counted again after any extraction. A single file of any
					// name is parsed as master XML, e.g. a folder holding only "Master.xml".
					if (Directory.GetDirectories(_masterVersionFolder).Length == 1)
					{
						Log("----------- Bundled Definition folder found ----------", LogItemType.Debug);
						Log("----------- Reading Definition files ----------", LogItemType.Debug);
						var repo = new MasterStorage(_log, null, _masterVersionFolder, true, true);
						_entityData = repo.LoadEntities();
						Log("----------- Done reading Definition files ----------", LogItemType.Debug);
					}
					else if (Directory.GetFiles(_masterVersionFolder).Length == 1)
					{
						StreamReader sr = new StreamReader(Directory.GetFiles(_masterVersionFolder).FirstOrDefault());
						string xml = sr.ReadToEnd();
						sr.Close();
						var xmlDeserializer = new XmlSerializer();

						_entityData = xmlDeserializer.DataFromXml(xml);
						Log("----------- Done reading master xml ----------", LogItemType.Debug);
					}
					else
					{
						// Two zips, or two subfolders, give ApplicationException; an empty folder
						// gives FileNotFoundException. The catch below rewraps both.
						if (zipCount > 1 || Directory.GetDirectories(_masterVersionFolder).Length > 1)
						{
							Log("----------- Too many bundled Definition files, there must only be one ----------", LogItemType.Error);
							throw new ApplicationException("Too many bundled Definition files, there must only be one");
						}
						else
						{
							Log("----------- No bundled Definition file found ----------", LogItemType.Error);
							throw new FileNotFoundException("No bundled Definition file found in " + _masterVersionFolder);
						}
					}
				}
			}
			catch (Exception e)
			{
				Log("----------- Failed to load bundled Definition data ----------", LogItemType.Error);
				// The inner exception's full text, stack trace included, is embedded in the
				// message; InnerException is not set.
				throw new ApplicationException(string.Format("Failed to load bundled Definition data:\n{0}", e));
			}
		}

		/// <summary>
		/// Looks for an entry whose FullName is exactly "{version}.xml". FullName includes any
		/// folder path, so the entry must sit at the archive root. The entry is read as UTF-8 and
		/// deserialized. A missing entry throws a plain Exception, which GetMasterVersion's first
		/// catch treats as a cue to download.
		/// </summary>
		private List<RSEntity> GetEntityDataFromFile(RSEntity masterVersionEntity)
		{
			var zipEntry =
				ZipFile.OpenRead(GetMasterVersionZipPath(
				                 Convert.ToString(masterVersionEntity.FieldData[new Guid("a8204e10-65de-4aa4-8ef8-acb930e0b23f")].DataValue))).Entries.Where(
					x => x.FullName == masterVersionEntity.FieldData[new Guid("a8204e10-65de-4aa4-8ef8-acb930e0b23f")].DataValue + ".xml").FirstOrDefault();

			if (zipEntry != null)
			{
				StreamReader sr = new StreamReader(zipEntry.Open(), System.Text.Encoding.UTF8);
				string xml = sr.ReadToEnd();
				sr.Close();

				var xmlDeserializer = new XmlSerializer();
				return xmlDeserializer.DataFromXml(xml);
			}
			throw new Exception("masterversion zip file doesen't contain the correct masterversion");
		}


		/// <summary>
		/// Appends each package's entities to _masterData without removing duplicates. The packet
		/// number is logged one-based out of NoOfPackets. GenerateData's catch logs duplicated ids
		/// if they later cause trouble.
		/// </summary>
		void Client_EntityPackageRecievedEvent(object sender, EntityPackageRecievedEventArgs e)
		{
			Log(
				"Pluginpackage recieved " + (e.PacketNumber + 1) + "/" + e.NoOfPackets, LogItemType.Debug);
			_masterData.AddRange(e.RecievedEntities);
		}

		private void ExtractInterestingData(out List<RSEntity> partDefinitions, out List<RSEntity> items)
		{
			ExtractPlugins(out partDefinitions, out items);
		}

		/// <summary>
		/// Chooses the same source list as GetInstallationGuid. It starts packages with the
		/// installation entity and all instances of a fixed entity type, then adds the part-related
		/// entities. Those always come from _entityData, which on the master path holds the loaded
		/// version data. definitions is the subset typed as entity or field definitions; items is
		/// every package entity, so definition entities appear in both lists.
		/// </summary>
		private void ExtractPlugins(out List<RSEntity> definitions, out List<RSEntity> items)
		{
			List<Guid> parts = new List<Guid>();
			List<Guid> excludedParts = new List<Guid>();
			List<RSEntity> packages = new List<RSEntity>();

			if (_masterData.Count > 0 && !_disableMasterFile)
			{
				parts = GetPartsForInstallation(_masterData, _installationGuid);
				excludedParts = GetExcludedPartsForInstallation(_masterData, _installationGuid);

				// Uses the same match as GetInstallationGuid. long.Parse runs on each field value
				// with that definition id.
				packages.Add(_masterData.Where(x => x.EntityTypeId == new Guid("D5B1CAD4-42B9-4E4A-8BF4-57A57CB601B3") && x.FieldData.Values.Any(y => y.FieldDefinitionId == new Guid("4476249b-a0e4-4eaa-a8d5-433c498622f0") && long.Parse(y.DataValue.ToString()) == InstallationID)).FirstOrDefault());

				var instances = _masterData.Where(x => x.EntityTypeId == new Guid("ef287932-ec1a-4941-9b44-074e03b0a0d5")).ToList();
				packages.AddRange(instances);
			}
			else
			{
                parts = GetPartsForInstallation(_entityData, _installationGuid);
				excludedParts = GetExcludedPartsForInstallation(_entityData, _installationGuid);

				packages.Add(_entityData.Where(x => x.EntityTypeId == new Guid("D5B1CAD4-42B9-4E4A-8BF4-57A57CB601B3") && x.FieldData.Values.Any(y => y.FieldDefinitionId == new Guid("4476249b-a0e4-4eaa-a8d5-433c498622f0") && long.Parse(y.DataValue.ToString()) == InstallationID)).FirstOrDefault());

				var instances = _entityData.Where(x => x.EntityTypeId == new Guid("ef287932-ec1a-4941-9b44-074e03b0a0d5")).ToList();
				packages.AddRange(instances);
			}

			packages.AddRange(GetInstallationEntities(_entityData, parts, excludedParts));

			definitions = packages.Where(
				x =>
					x.EntityTypeId == RSEntityTypes.RSEntityDefinition ||
					x.EntityTypeId == RSEntityTypes.RSFieldDefinition).ToList();

			// ToList gives items its own list, separate from packages.
			items = packages.ToList();
		}

		/// <summary>
		/// Collects the ids of part entities whose fixed Guid-list field contains the installation.
		/// The cast throws if that field does not hold a List&lt;Guid&gt;.
		/// </summary>
		private List<Guid> GetExcludedPartsForInstallation(List<RSEntity> entityData, Guid installationGuid)
		{
			List<Guid> excludedParts = new List<Guid>();
			excludedParts.AddRange(entityData.Where(x => x.EntityTypeId == new Guid("821E8776-AFDE-42F2-BE73-DD35EA465230") && x.FieldData.Values.Any(y => y.FieldDefinitionId == new Guid("de21a3f4-a152-41fe-b331-7988dbcd4e29") && ((List<Guid>)y.DataValue).Contains(installationGuid))).Select(x => x.Id).ToList());
			return excludedParts;
		}

		/// <summary>
		/// Adds instanceId to the target entity's Guid list for fieldID, unless it is already
		/// there. This mutates the RSEntity in place. A missing field or a null value is left alone
		/// and not created. A cast failure is logged and swallowed, so one bad field does not stop
		/// the back-fill.
		/// </summary>
		private void UpdateFieldData(RSEntity item, Guid fieldID, Guid instanceId)
		{
			try
			{
				if (item.FieldData.ContainsKey(fieldID))
				{
					var dataValue = item.FieldData[fieldID].DataValue;
					if (dataValue != null)
					{
						var existing = (List<Guid>) dataValue;
						if (!existing.Contains(instanceId))
						{
							existing.Add(instanceId);
						}
					}
				}
			}
			catch (Exception e)
			{
				_log.UnhandledException(e, ComponentCaption);
			}
		}

		/// <summary>
		/// Runs in two phases. The reference back-fill runs only when the master file is disabled
		/// and Definitions is non-empty. The flattening into EntityData and FieldData items always
		/// runs.
		/// </summary>
		private List<BaseData> GenerateData(List<RSEntity> items)
		{
			var data = new List<BaseData>();

			if (_disableMasterFile)
			{
				if (Definitions.Count > 0)
				{
					// ToDictionary throws on duplicate keys. These two builds sit outside the try,
					// so two reference definitions sharing an EndPointId fail straight out to
					// GetDataFromRSEntity.
					var fieldDefinitions = Definitions.OfType<FieldDefinition>()
						.Where(x => x.IsReference)
						.ToDictionary(x => x.Id, x => x);

					var fieldDefinitionsEndPoints = Definitions.OfType<FieldDefinition>()
						.Where(x => x.IsReference && x.EndPointId != Guid.Empty)
						.ToDictionary(x => x.EndPointId, x => x);

					try
					{
						// Keeps the first entity for each Id so duplicate ids do not break the
						// lookup. Only that first copy receives back-filled references.
						Dictionary<Guid, RSEntity> dic = items.GroupBy(x => x.Id).Select(group => group.First()).ToDictionary(x => x.Id, x => x);

						foreach (var d in items)
						{
							foreach (var f in d.FieldData.Values)
							{
								if (f.DataValue is List<Guid>)
								{
									if (fieldDefinitions.ContainsKey(f.FieldDefinitionId))
									{
										var fd = fieldDefinitions[f.FieldDefinitionId];
										// Case: a single reference whose target side is many. If
										// order O holds [C] in field F, and F has EndPointId E,
										// then C's E list gains O.
										if (!fd.ManyReference && fd.ManyReferenceEndPoint)
										{
											// Only the first Guid is used. An empty list yields
											// Guid.Empty, which is skipped unless some entity has
											// that Id.
											var id = ((List<Guid>) f.DataValue).FirstOrDefault();
											if (dic.ContainsKey(id))
											{
												UpdateFieldData(dic[id], fd.EndPointId, d.Id);
											}
										}
									}
									else if (fieldDefinitionsEndPoints.ContainsKey(f.FieldDefinitionId))
									{
										var fd = fieldDefinitionsEndPoints[f.FieldDefinitionId];
										// The mirrored case: the field is the endpoint of a
										// many-reference definition. If entity D holds [X] there,
										// X's list for that definition's Id gains D.
										if (!fd.ManyReferenceEndPoint && fd.ManyReference)
										{
											var id = ((List<Guid>) f.DataValue).FirstOrDefault();
											if (dic.ContainsKey(id))
											{
												UpdateFieldData(dic[id], fd.Id, d.Id);
											}
										}
									}
								}
							}
						}
					}
					catch (Exception e)
					{
						_log.UnhandledException(e, ComponentCaption);

						// Logs every entity whose Id occurs more than once, then rethrows.
						foreach (var d in items.GroupBy(x => x.Id).Where(y => y.Count() > 1))
						{
							foreach (var x in d)
							{
								Log(string.Format("d.EntityTypeId: {0}, d.BaseTypeId {1}, d.Disabled {2}, d.Id {3}",
									x.EntityTypeId, x.BaseTypeId, x.Disabled, x.Id), LogItemType.Info);
							}
						}

						throw;
					}
				}
			}


			// For each item, emits one EntityData and then one FieldData per field; an entity with
			// three fields yields four items. Guid lists are copied, so the output does not share
			// list instances with the RSEntity.
			foreach (var item in items)
			{
				data.Add(new EntityData
				{
					EntityTypeId = item.EntityTypeId,
					Id = item.Id,
					PluginDefined = true,
					Source = ComponentId,
				});

				foreach (var field in item.FieldData.Values)
				{
					data.Add(new FieldData
					{
						DataValue = field.DataValue is List<Guid> ? ((List<Guid>)field.DataValue).ToList() : field.DataValue,
						EntityId = item.Id,
						EntityTypeId = item.EntityTypeId,
						FieldDefinitionId = field.FieldDefinitionId,
						Source = ComponentId,
						PluginDefined = true
					});
				}
			}
			return data;
		}

		/// <summary>
		/// For each entity-definition item, gathers its fields by EntityId. A missing base-type
		/// field, or an empty list, gives Guid.Empty, and then the definition becomes its own base
		/// type. A missing caption becomes "". Published, IsReadOnly and IsDimension must be
		/// present and parse as bool, or the conversion throws.
		/// </summary>
		private static List<BaseDefinition> ConvertRSEntityToEntityDefinition(List<EntityData> definitionEntities,
			List<FieldData> newFields)
		{
			return definitionEntities.Where(x => x.EntityTypeId == RSEntityTypes.RSEntityDefinition)
				.Select(e => new { e, field = newFields.Where(x => x.EntityId == e.Id) })
				.Select(d => new
				{
					v = d,
					baseTypeId =
						d.field.Where(x => x.FieldDefinitionId == RSEntityTypes.RSEntityDefinition_BaseTypeId)
							.Select(x => ((List<Guid>)x.DataValue)?.FirstOrDefault())
							.FirstOrDefault() ?? Guid.Empty
				})
				.Select(d =>
					new EntityDefinition
					{
						Id = d.v.e.Id,
						BaseTypeId = d.baseTypeId == Guid.Empty ? d.v.e.Id : d.baseTypeId,
						Caption =
							(string)d.v.field.Where(x => x.FieldDefinitionId == RSEntityTypes.RSEntityDefinition_Caption)
								.Select(x => x.DataValue)
								.FirstOrDefault() ?? "",
						Published =
							bool.Parse(d.v.field.Where(x => x.FieldDefinitionId == RSEntityTypes.RSEntityDefinition_Published)
								.Select(x => x.DataValue)
								.FirstOrDefault().ToString()),
						IsReadOnly =
							bool.Parse(d.v.field.Where(x => x.FieldDefinitionId == RSEntityTypes.RSEntityDefinition_IsReadOnly)
								.Select(x => x.DataValue)
								.FirstOrDefault().ToString()),
						IsDimension =
							bool.Parse(
								d.v.field.Where(x => x.FieldDefinitionId == RSEntityTypes.RSEntityDefinition_IsDimension)
									.Select(x => x.DataValue)
									.FirstOrDefault()
									.ToString()),
						Source = RSEntityTypes.RSPluginManager,
						Disabled = d.v.e.Disabled,
					}).Cast<BaseDefinition>().ToList();
		}

		/// <summary>
		/// Groups the field items by EntityId and inner-joins them with the field-definition
		/// entities, so a definition with no fields produces nothing. EntityTypeId and DataTypeId
		/// take the first Guid of their list fields. Strings default to "". Flags must exist and
		/// parse as bool. ExecutionType and Order default to "0", and a stored 5 parses through "5"
		/// to 5.
		/// </summary>
		private static List<BaseDefinition> ConvertRSEntityToFieldDefinition(List<EntityData> definitionEntities,
			List<FieldData> newFields)
		{
			var definitions = new List<BaseDefinition>();

			// Each group is non-empty, so FirstOrDefault().EntityId is just the group key.
			foreach (var d in newFields.GroupBy(f => f.EntityId).Join(definitionEntities.Where(x => x.EntityTypeId == RSEntityTypes.RSFieldDefinition).ToList(),
				g => g.FirstOrDefault().EntityId, d => d.Id, (g, d) => new {g,d}).ToList())
			{
				var newField = d.g;

				var entityTypeId = newField.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_EntityTypeId)
					.Select(x => (List<Guid>)x.DataValue)
					.FirstOrDefault()
					.FirstOrDefault();

				var dataTypeId = newField.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_DataTypeId)
					.Select(x => (List<Guid>)x.DataValue)
					.FirstOrDefault()
					.FirstOrDefault();

				var def = new FieldDefinition
				{
					Id = d.d.Id,
					EntityTypeId = entityTypeId,
					DataTypeId = dataTypeId,
					Caption =
						(string)newField.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_Caption)
							.Select(x => x.DataValue)
							.FirstOrDefault() ?? "",
					Category =
						(string)newField.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_Category)
							.Select(x => x.DataValue)
							.FirstOrDefault() ?? "",
					DestinationCaption =
						(string)newField.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_DestinationCaption)
							.Select(x => x.DataValue)
							.FirstOrDefault() ?? "",
					Published =
						bool.Parse(newField.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_Published)
							.Select(x => x.DataValue)
							.FirstOrDefault()
							.ToString()),
					IsReference =
						bool.Parse(newField.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsReference)
							.Select(x => x.DataValue)
							.FirstOrDefault()
							.ToString()),
					ManyReference =
						bool.Parse(newField.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsManyReference)
							.Select(x => x.DataValue)
							.FirstOrDefault()
							.ToString()),
					IsCaption =
						bool.Parse(newField.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsCaption)
							.Select(x => x.DataValue)
							.FirstOrDefault()
							.ToString()),
					IsRequired =
						bool.Parse(newField.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsRequired)
							.Select(x => x.DataValue)
							.FirstOrDefault()
							.ToString()),
					IsUnique =
						bool.Parse(newField.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsUnique)
							.Select(x => x.DataValue)
							.FirstOrDefault()
							.ToString()),
					IsAction =
						bool.Parse(newField.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsAction)
							.Select(x => x.DataValue)
							.FirstOrDefault()
							.ToString()),
					IsWorkFlow =
						bool.Parse(newField.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsWorkFlow)
							.Select(x => x.DataValue)
							.FirstOrDefault()
							.ToString()),
					IsCalculatedField =
						bool.Parse(newField.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsCalculatedField)
							.Select(x => x.DataValue)
							.FirstOrDefault()
							.ToString()),
					AutoGenerateField =
						bool.Parse(newField.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_AutoGenerateField)
							.Select(x => x.DataValue)
							.FirstOrDefault()
							.ToString()),
					CalculationQuery =
						(string)newField.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_CalculationQuery)
							.Select(x => x.DataValue)
							.FirstOrDefault() ?? "",
					ManyReferenceEndPoint =
						bool.Parse(
							newField.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsManyReferenceEndPoint)
								.Select(x => x.DataValue)
								.FirstOrDefault()
								.ToString()),
					IsReadOnly =
						bool.Parse(newField.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsReadOnly)
							.Select(x => x.DataValue)
							.FirstOrDefault()
							.ToString()),
					GuiEditor =
						(string)newField.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_GuiEditor)
							.Select(x => x.DataValue)
							.FirstOrDefault() ?? "",
					DefaultValue =
						(string)newField.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_DefaultValue)
							.Select(x => x.DataValue)
							.FirstOrDefault() ?? "",
					Description =
						(string)newField.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_Description)
							.Select(x => x.DataValue)
							.FirstOrDefault() ?? "",
					ExecutionType =
						int.Parse((newField.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_ExecutionType)
							.Select(x => x.DataValue)
							.FirstOrDefault() ?? "0").ToString()),
					AutoGenerateFieldEndPoint =
						bool.Parse(
							newField.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_AutoGenerateFieldEndPoint)
								.Select(x => x.DataValue)
								.FirstOrDefault()
								.ToString()),
					Order =
						long.Parse((newField.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_Order)
							.Select(x => x.DataValue)
							.FirstOrDefault() ?? "0").ToString()),
				};
				// An absent endpoint falls back to "", which leaves EndPointId at its default. Any
				// other value is parsed as a Guid from its string form.
				var data = newField.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_EndpointId)
					.Select(x => x.DataValue)
					.FirstOrDefault() ?? "";
				if (data!=null && data.ToString()!="")
				{
					def.EndPointId = new Guid(data.ToString());
				}
				def.Source = RSEntityTypes.RSPluginManager;
				def.Disabled = d.d.Disabled;
				def.PluginDependencies.Add(RSEntityTypes.RSPluginManager);
				definitions.Add(def);
			}
			return definitions;
		}

		/// <summary>
		/// Flattens the definition entities through GenerateData, so the back-fill runs with the
		/// current Definitions. It then converts them, with entity definitions first and field
		/// definitions after.
		/// </summary>
		private List<BaseDefinition> GenerateDefinitions(List<RSEntity> definitions)
		{
			var baseDefinitions = new List<BaseDefinition>();

			var dataItems = GenerateData(definitions);

			baseDefinitions.AddRange(ConvertRSEntityToEntityDefinition(
				dataItems.OfType<EntityData>().Where(x => x.EntityTypeId == RSEntityTypes.RSEntityDefinition).ToList(),
				dataItems.OfType<FieldData>().Where(x => x.EntityTypeId == RSEntityTypes.RSEntityDefinition).ToList()));

			baseDefinitions.AddRange(ConvertRSEntityToFieldDefinition(
				dataItems.OfType<EntityData>().Where(x => x.EntityTypeId == RSEntityTypes.RSFieldDefinition).ToList(),
				dataItems.OfType<FieldData>().Where(x => x.EntityTypeId == RSEntityTypes.RSFieldDefinition).ToList()));

			return baseDefinitions;
		}

		/// <summary>
		/// Keeps an entity if its own Id is a part and not excluded. It also keeps one that has a
		/// field, with a definition id starting "80401be1", whose Guid list shares a part and
		/// contains no excluded part. Guid.ToString gives lowercase, which matches the prefix. A
		/// list [P1, P2], with P1 a part and P2 excluded, is dropped.
		/// </summary>
		private List<RSEntity> GetInstallationEntities(List<RSEntity> entityData, List<Guid> parts, List<Guid> excludedParts)
		{
			return
				entityData.Where(
					x =>
						((parts.Contains(x.Id) && !excludedParts.Contains(x.Id)) ||
						 x.FieldData.Values.Any(
							 y =>
								 y.FieldDefinitionId.ToString().StartsWith("80401be1") && y.DataValue is List<Guid> &&
								 ((List<Guid>) y.DataValue).Any(z => parts.Contains(z)) &&
								 !((List<Guid>) y.DataValue).Any(z => excludedParts.Contains(z))))).ToList();
		}

		/// <summary>
		/// Collects part ids from three sources: parts linked directly to the installation, parts
		/// of packages linked to the installation, and parts of packages linked to any product the
		/// installation lists. Duplicates are kept, which the Contains-based callers tolerate. A
		/// matching field that does not hold a List&lt;Guid&gt; makes the cast throw.
		/// </summary>
		private List<Guid> GetPartsForInstallation(List<RSEntity> entityData, Guid installationGuid)
		{
			List<Guid> parts = new List<Guid>();

			Guid partGuid = new Guid("821E8776-AFDE-42F2-BE73-DD35EA465230");
			Guid partInstallationFieldGuid = new Guid("ef33cc94-c256-4602-b39c-c0337ac16acf");
			Guid packageGuid = new Guid("F3DD7ED2-44C8-42D1-A8A0-EEE093F8A803");
			Guid packageRSProductFieldGuid = new Guid("18dbd590-e3e3-4a47-b213-a68041b33191");
			Guid packageInstallationFieldGuid = new Guid("3e726974-4cdd-4f1f-a152-dfb4be2ac330");
			Guid packagePartFieldGuid = new Guid("3760c088-d0e1-4103-9ea3-91409af44228");
			Guid rsProductGuid = new Guid("7ab5e07c-90ed-4a5b-839b-625fc750e27f");

			parts.AddRange(entityData.Where(
					x =>
						x.EntityTypeId == partGuid &&
						x.FieldData.Values.Any(y => y.FieldDefinitionId == partInstallationFieldGuid && ((List<Guid>) y.DataValue).Contains(installationGuid)))
				.Select(x => x.Id)
				.ToList());

			parts.AddRange(entityData.Where(
					x =>
						x.EntityTypeId == packageGuid &&
						x.FieldData.Values.Any(y => y.FieldDefinitionId == packageInstallationFieldGuid && ((List<Guid>) y.DataValue).Contains(installationGuid)))
				.SelectMany(x => x.FieldData.Values.Where(y => y.FieldDefinitionId == packagePartFieldGuid).SelectMany(z => (List<Guid>) z.DataValue))
				.ToList());

			var installationEntity = entityData.FirstOrDefault(x => x.Id == installationGuid);
			// On a dictionary, FirstOrDefault yields a default pair with a null Value when the key
			// is absent, so a missing product field simply skips the product step.
			var productField = (installationEntity == null) ? null : installationEntity.FieldData.FirstOrDefault(x => x.Key == rsProductGuid).Value;
			if (productField != null && productField.DataValue is List<Guid>)
			{
				foreach (var productId in ((List<Guid>)productField.DataValue))
				{

					parts.AddRange(
							entityData.Where(
								x =>
									x.EntityTypeId == packageGuid &&
									x.FieldData.Values.Any(
									y => y.FieldDefinitionId == packageRSProductFieldGuid && ((List<Guid>)y.DataValue).Contains(productId)))
							.SelectMany(
								x => x.FieldData.Values.Where(y => y.FieldDefinitionId == packagePartFieldGuid)
									.SelectMany(z => (List<Guid>)z.DataValue))
							.ToList());
				}
			}

			return parts;
		}

		/// <summary>
		/// Returns the Id of the first entity of the fixed type whose installation field parses to
		/// InstallationID, or Guid.Empty if there is none. long.Parse throws on a non-numeric value
		/// in that field.
		/// </summary>
		private Guid GetInstallationGuid(List<RSEntity> entityData)
		{
			return
				(from x in entityData
					where
						x.EntityTypeId == new Guid("D5B1CAD4-42B9-4E4A-8BF4-57A57CB601B3") &&
						x.FieldData.Values.Any(y => y.FieldDefinitionId == new Guid("4476249b-a0e4-4eaa-a8d5-433c498622f0") && long.Parse(y.DataValue.ToString()) == InstallationID)
					select x.Id).FirstOrDefault();
		}

		/// <summary>
		/// Returns a fresh, unconfigured instance: no settings, flags or data are copied, so
		/// InitializeComponent must run on it.
		/// </summary>
		public IComponent Clone()
		{
			return new PluginManager();
		}
		#endregion
		#region IDataManager Members

		/// <summary>
		/// Blocks the caller with one-second sleeps and no timeout. It returns only after a load
		/// sets _loadCompleted, or throws once _pluginManagerError is set. With InstallationID 0,
		/// InitializeComponent starts no load.
		/// </summary>
		public List<BaseData> GetAllDataItems()
		{
			while (!_loadCompleted)
			{
				if(_pluginManagerError)
					throw new Exception("Pluginmanager could not get data from master");
				Thread.Sleep(1000);
			}


			return Data;
		}

		/// <summary>
		/// Ignores existingModel. It clears the loaded lists and the client's dictionaries,
		/// disconnects, and drops the client. The flags are not reset, so after a successful load
		/// GetAllDataItems returns the now-empty Data at once.
		/// </summary>
		public List<BaseData> GetChangedDataItems(List<RSEntity> existingModel)
		{
			Data.Clear();
			_entityData.Clear();
			_masterData.Clear();

			if (_client != null)
			{
				_client.Entities.ClearDictionary();
				_client.Definitions.ClearDictionary();
				_client.Disconnect();
			}
			_client = null;
			

			return new List<BaseData>();
		}

		public bool ReadOnlyDataManager()
		{
			return true;
		}

		/// <summary>
		/// Persists nothing; it echoes each item's ChangeGuid.
		/// </summary>
		public List<Guid> SaveDataItems(List<BaseData> changedData)
		{
			return changedData.Select(x => x.ChangeGuid).ToList();
		}


		/// <summary>
		/// Wraps an entity as a new-entity change, with a fresh Id and its CreateDate as the change
		/// date. It needs a non-null _client.
		/// </summary>
		private void AddNewItemToDataStore(RSEntity item)
		{
			_client.AddNewChangeDataItem(new ChangeBase
			{
				Id = Guid.NewGuid(),
				ChangeDate = item.CreateDate,
				EntityInstanceID = item.Id,
				EntityTypeID = item.EntityTypeId,
				NewEntity = item,
			});
		}


		/// <summary>
		/// Stores nothing and reports no saved ids.
		/// </summary>
		public List<Guid> SaveDefinitionItems(List<BaseDefinition> definitions)
		{
			return new List<Guid>();
		}

		#endregion

		#region WCF-metoder
		#region Helper classes for WCF
		public static class SecurityCookie
		{
			public static CookieContainer cookieCookie = new CookieContainer();
		}


		// Configure service timeouts and message sizes
		public class ServiceHelper
		{

			/// <summary>
			/// Builds a text encoder over HTTP transport, with every reader quota at int.MaxValue
			/// and all four timeouts at one hour. The encoder comes first because WCF requires the
			/// transport element last in a CustomBinding.
			/// </summary>
			public static CustomBinding CreateDefaultBinding()
			{
				HttpTransportBindingElement httpTransport = new HttpTransportBindingElement();
				httpTransport.MaxBufferSize = Int32.MaxValue;
				httpTransport.MaxReceivedMessageSize = 2147483647; // value of ~2GB within int32 using 0x7fff ffff
				httpTransport.MaxBufferSize = Int32.MaxValue;

				XmlDictionaryReaderQuotas xdrq = new XmlDictionaryReaderQuotas();
				xdrq.MaxDepth = Int32.MaxValue;
				xdrq.MaxStringContentLength = Int32.MaxValue;
				xdrq.MaxArrayLength = Int32.MaxValue;
				xdrq.MaxBytesPerRead = Int32.MaxValue;
				xdrq.MaxNameTableCharCount = Int32.MaxValue;

				BasicHttpBinding tmp = new BasicHttpBinding();
				tmp.ReaderQuotas = xdrq;

				tmp.MaxBufferPoolSize = 2147483647;
				tmp.MaxBufferSize = Int32.MaxValue;
				tmp.MaxReceivedMessageSize = 2147483647; // value of ~2GB within int32 using 0x7fff ffff

				TextMessageEncodingBindingElement tm = new TextMessageEncodingBindingElement();
				tm.ReaderQuotas = xdrq;

				CustomBinding result = new CustomBinding(new BindingElement[]
				{
					tm,
					httpTransport
				});

				// TimeSpan(1, 0, 0) is one hour.
				TimeSpan tmout = new TimeSpan(1, 0, 0);
				result.OpenTimeout = tmout;
				result.ReceiveTimeout = tmout;
				result.SendTimeout = tmout;
				result.CloseTimeout = tmout;

				return result;

			}

			// Service endpoint
			public static EndpointAddress CreateEndpoint(string url)
			{
				// new Uri throws UriFormatException on a malformed url. The address carries no
				// headers.
				return new EndpointAddress(new Uri(url), new AddressHeader[0]);
			}
		}

		/// <summary>
		/// Returns a generated client on the default binding with object-graph limits lifted; the
		/// caller owns it and must close it.
		/// </summary>
		public JaldaViaMetaServer.RSProductionSystemServiceClient ConnectToMetaServer()
		{
			var client = new JaldaViaMetaServer.RSProductionSystemServiceClient(ServiceHelper.CreateDefaultBinding(), ServiceHelper.CreateEndpoint(@"http://www.metaserver.example/MetaServer/"));

			ConfigureClientEndPoint(client.Endpoint);
			return client;
		}

		/// <summary>
		/// Raises MaxItemsInObjectGraph to int.MaxValue on every operation that has a
		/// DataContractSerializerOperationBehavior; other operations are left as they are. This
		/// runs before the client is returned, so before any call opens the channel.
		/// </summary>
		private static void ConfigureClientEndPoint(ServiceEndpoint endPoint)
		{
			// Disable XmlDictionaryReaderQuotas on method level
			// https://msdn.microsoft.com/en-us/library/ff649490.aspx#sendlargearray
			foreach (var operation in endPoint.Contract.Operations)
			{
				var dataBehavior = operation.Behaviors.Find<DataContractSerializerOperationBehavior>();
				if (dataBehavior != null)
				{
					dataBehavior.MaxItemsInObjectGraph = int.MaxValue;
				}
			}
		}

		/// <summary>
		/// With local data and an empty working model, it reads PluginData.xml into _entityData and
		/// processes it synchronously. _masterData is empty then, so processing goes down the
		/// _entityData path. That branch does not check the error flag, so a failed local load
		/// returns whatever Definitions holds. In every other case it blocks exactly like
		/// GetAllDataItems.
		/// </summary>
		public List<BaseDefinition> GetDefinitions()
		{
			if (_useLocalData && (_entityData == null || _entityData.Count == 0))
			{
				var xmlDeserializer = new XmlSerializer();
				StreamReader sr = new StreamReader(_system.GetBaseDirectory() + "PluginData.xml");
				string xml = sr.ReadToEnd();
				sr.Close();
				_entityData = xmlDeserializer.DataFromXml(xml);
				GetDataFromRSEntity();
			}
			else
			{
				while (!_loadCompleted)
				{
					if (_pluginManagerError)
						throw new Exception("Pluginmanager could not get data from master");
					Thread.Sleep(1000);
				}
			}

			return Definitions;
		}
		#endregion

		private static bool customXertificateValidation(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors error)
		{
			// Accepts a certificate only when the platform reports no SSL policy errors.
			return error == SslPolicyErrors.None;
		}
		/// <summary>
		/// Discovers service metadata
		/// </summary>
		public static ServiceEndpointCollection Discover(string url)
		{
			Uri serviceUri = new Uri(url);

			ServiceEndpointCollection result = null;
			if (string.Equals(serviceUri.Scheme, "http", StringComparison.OrdinalIgnoreCase))
			{


				HttpTransportBindingElement binding = new HttpTransportBindingElement();
				binding.MaxReceivedMessageSize = 2147483647;

				try
				{
					result = GetEndpoints(binding, serviceUri, MetadataExchangeClientMode.MetadataExchange);
				}
				catch
				{
				}

				if (result == null)
				{
					result = GetEndpoints(binding, new Uri(AddWsdlQueryStringIfMissing(url)),
						MetadataExchangeClientMode.HttpGet);
				}
			}
			else if (string.Equals(serviceUri.Scheme, "https", StringComparison.OrdinalIgnoreCase))
			{

				HttpsTransportBindingElement binding = new HttpsTransportBindingElement();
				binding.MaxReceivedMessageSize = 2147483647;
				// Metadata is fetched over HTTPS without presenting a client certificate.
				binding.RequireClientCertificate = false;

				try
				{
					result = GetEndpoints(binding, serviceUri, MetadataExchangeClientMode.MetadataExchange);
				}
				catch
				{
				}

				if (result == null)
				{
					result = GetEndpoints(binding, new Uri(AddWsdlQueryStringIfMissing(url)),
						MetadataExchangeClientMode.HttpGet);
				}
			}
			else if (string.Equals(serviceUri.Scheme, "net.tcp", StringComparison.OrdinalIgnoreCase))
			{
				result = GetEndpoints(new TcpTransportBindingElement(), serviceUri,
					MetadataExchangeClientMode.MetadataExchange);
			}
			else if (string.Equals(serviceUri.Scheme, "net.pipe", StringComparison.OrdinalIgnoreCase))
			{
				result = GetEndpoints(new NamedPipeTransportBindingElement(), serviceUri,
					MetadataExchangeClientMode.MetadataExchange);
			}

			return result;

		}
		/// <summary>
		/// Add the query string to disco
		/// </summary>
		private static string AddWsdlQueryStringIfMissing(string input)
		{
			// The suffix check ignores case, so a url already ending in "?WSDL" is returned
			// unchanged.
			if (!input.EndsWith("?wsdl", StringComparison.OrdinalIgnoreCase))
				return input + "?wsdl";
			return input;
		}
		/// <summary>
		/// Extracts endpoint from discovered services
		/// </summary>
		private static ServiceEndpointCollection GetEndpoints(BindingElement bindingElement, Uri address,
			MetadataExchangeClientMode mode)
		{
			// Wraps the single transport element in a CustomBinding, fetches metadata in the given
			// mode, and imports every endpoint it describes.
			MetadataExchangeClient mexClient = new MetadataExchangeClient(new CustomBinding(bindingElement));
			WsdlImporter importer = new WsdlImporter(mexClient.GetMetadata(address, mode));
			return importer.ImportAllEndpoints();
		}

		/// <summary>
		/// Waits exactly like GetAllDataItems, then filters Data by entity type only; the three
		/// field-id lists are not used. The result holds both EntityData and FieldData items, since
		/// both carry EntityTypeId. A count is logged only when the result is non-empty.
		/// </summary>
		public List<BaseData> GetAllDataItemsOfEntityType(List<Guid> entityTypeIDs,
			List<Guid> fieldDefinitionIDs, List<Guid> referenceFieldDefinitions,
			List<Guid> remoteReferenceFieldDefinitions)
		{
			while (!_loadCompleted)
			{
				if (_pluginManagerError)
					throw new Exception("Pluginmanager could not get data from master");
				Thread.Sleep(1000);
			}

			var result = Data.Where(x => entityTypeIDs.Contains(x.EntityTypeId)).ToList();
			if (result.Count > 0)
			{
				Log("PluginManager returning " + result.Count + " items.");
			}

			return result;
		}

		#endregion WCF-metoder

	}
}
