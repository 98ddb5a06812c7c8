/*
 * Loads a set of RSEntity records, either over a WCFClient connection or from local XML and zip
 * files, and turns the records that belong to this installation into BaseDefinition and BaseData
 * lists that it serves read-only through IDataManager. InitializeComponent reads the settings,
 * subscribes to the client events and starts the connection. Incoming entity packages build up in
 * DefinitionData, and the PostInit event writes them to DefinitionData.xml and calls
 * GetDataFromRSEntity. That method resolves the installation, loads the matching definition
 * version zip, picks the relevant entities, builds Definitions and Data, and then sets either
 * LoadCompleted or PluginManagerError. The public readers poll once per second until one of those
 * two flags is set. The class also holds static WCF metadata discovery helpers and a binding
 * factory used by ConnectToMetaServer.
 */
using DataRepositoryShared;
using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using Library.Data;
using Library.Data.Definition;
using Library.DataRepositoryShared.Xml;
using Library.Syncronization.WCF;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Text;
using System.Threading;
using System.Xml;
using JaldaViaSystemServiceClient = SyncClientWCF.RSProductionServer.RSProductionSystemServiceClient;

namespace Component.DefinitionManager
{
    /// <summary>
    /// The two flags LoadCompleted and PluginManagerError link the loading side to the readers.
    /// Loading is InitializeComponent, the client event handlers and GetDataFromRSEntity; the
    /// readers are GetAllDataItems, GetDefinitions and GetAllDataItemsOfEntityType. Each reader
    /// blocks until one flag is true.
    /// </summary>
    public class DefinitionManager : IDataManager, IComponent
    {
        #region PostInit keys
        /// <summary>
        /// These setting ids are matched against ComponentSetting.Id in InitializeComponent and are
        /// also handed out by GetDefaultComponentSettings, so both places must use the same Guid.
        /// </summary>
        private readonly Guid DEFINITIONSERVERURI_GUID = new Guid("85bb414f-2f83-4ced-be54-43194794dd62");
        private readonly Guid DEFINITIONSERVERINSTALLATIONID_GUID = new Guid("55c9fbfa-3199-4287-b626-de69bb95d12d");

        #endregion PostInit keys

        /// <summary>
        /// GenerateDefinitions replaces this list in full on each successful pass of
        /// GetDataFromRSEntity. Readers get the list reference itself, not a copy.
        /// </summary>
        public List<BaseDefinition> Definitions = new List<BaseDefinition>();
        /// <summary>
        /// Holds a flat list in which each entity's EntityData is followed by one FieldData per
        /// field, as built by GenerateData.
        /// </summary>
        public List<BaseData> Data = new List<BaseData>();
        /// <summary>
        /// Filled either from the definition version zip (GetDefinitionVersion) or from
        /// DefinitionData.xml when UseLocalData is on. GetInstallationEntities always searches this
        /// list.
        /// </summary>
        private List<RSEntity> entityData = new List<RSEntity>();
        /// <summary>
        /// Grows package by package in Client_EntityPackageRecievedEvent, or is read from
        /// DefinitionData.xml when the connection cannot be made. When it is non-empty, it takes
        /// priority over entityData in GetDataFromRSEntity and ExtractPlugins.
        /// </summary>
        private List<RSEntity> DefinitionData = new List<RSEntity>();
        /// <summary>
        /// Reaches InitializeComponent only through GetDefaultComponentSettings. If the settings
        /// list has no URI entry, DefinitionServerUri stays null.
        /// </summary>
        private const string DEFINITIONSERVERURI_DEFAULTVALUE = "definition.jaldavia.example";
        /// <summary>
        /// Kept as text because setting values are strings. InitializeComponent falls back to it
        /// when the setting is missing and parses it with long.Parse.
        /// </summary>
        private const string DEFINITIONSERVERINSTALLATIONID_DEFAULTVALUE = "15000";

        #region IDataManager members

        /// <summary>
        /// Polls once per second until LoadCompleted is set. It throws as soon as
        /// PluginManagerError is set, and otherwise returns the live Data list.
        /// </summary>
        public List<BaseData> GetAllDataItems()
        {
            while (!LoadCompleted)
            {
                if (PluginManagerError)
                    throw new Exception("DefinitionManager could not get data from definition server");
                System.Threading.Thread.Sleep(1000);
            }
            return this.Data;
        }

        /// <summary>
        /// Does not compare against ExistingModel. It clears all cached entity and data lists,
        /// empties the client's dictionaries, disconnects, drops the client and returns an empty
        /// list. LoadCompleted is not reset, so later GetAllDataItems calls return the now empty
        /// Data list without waiting.
        /// </summary>
        public List<BaseData> GetChangedDataItems(List<RSEntity> ExistingModel)
        {
            this.Data.Clear();
            entityData.Clear();
            DefinitionData.Clear();
            if (Client != null)
            {
                Client.Entities.ClearDictionary();
                Client.Definitions.ClearDictionary();
                Client.Disconnect();
            }
            Client = null;
            return new List<BaseData>();
        }

        /// <summary>
        /// Always true, which marks this manager as read-only. That matches SaveDataItems and
        /// SaveDefinitionItems, which store nothing.
        /// </summary>
        public bool ReadOnlyDataManager()
        {
            return true;
        }
        /// <summary>
        /// Nothing is written anywhere. It returns the ChangeGuid of every passed item in input
        /// order, and a null list makes Select throw.
        /// </summary>
        public List<Guid> SaveDataItems(List<BaseData> changedData)
        {
            return changedData.Select(x => x.ChangeGuid).ToList();
        }
        /// <summary>
        /// Wraps the entity in a ChangeBase with a fresh Id and the entity's own create date, type
        /// and id, then hands it to Client. Client must be non-null, so this is only valid after
        /// InitializeComponent has run with a non-zero InstallationID and before
        /// GetChangedDataItems.
        /// </summary>
        private void AddNewItemToDataStore(RSEntity item)
        {
            Client.AddNewChangeDataItem(new DataRepositoryShared.Syncronization.ChangeBase()
            {
                Id = Guid.NewGuid(),
                ChangeDate = item.CreateDate,
                EntityInstanceID = item.Id,
                EntityTypeID = item.EntityTypeId,
                NewEntity = item,
            });
        }

        /// <summary>
        /// Definitions are never persisted, and the returned list is always empty.
        /// </summary>
        public List<Guid> SaveDefinitionItems(List<BaseDefinition> Definitions)
        {
            return new List<Guid>();
        }

        #endregion IDataManager members

        /// <summary>
        /// Builds a client from ServiceHelper's default binding and a fixed endpoint, then lifts
        /// the serializer's object graph limit on every operation before returning it unopened.
        /// </summary>
        public JaldaViaSystemServiceClient ConnectToMetaServer()
        {
            JaldaViaSystemServiceClient client = new JaldaViaSystemServiceClient(ServiceHelper.CreateDefaultBinding(), ServiceHelper.CreateEndpoint("http://www.jaldavia.example/JaldaViaServer/"));
            ConfigureClientEndPoint(client.Endpoint);
            return client;
        }

        /// <summary>
        /// For each contract operation that has a DataContractSerializerOperationBehavior,
        /// MaxItemsInObjectGraph is raised to int.MaxValue so that large entity graphs can be
        /// deserialized. Operations without that behavior are left unchanged.
        /// </summary>
        private static void ConfigureClientEndPoint(ServiceEndpoint endPoint)
        {
            foreach (OperationDescription op in endPoint.Contract.Operations)
            {
                DataContractSerializerOperationBehavior dataContractBehavior =
                op.Behaviors.Find<DataContractSerializerOperationBehavior>();
                if (dataContractBehavior != null)
                {
                    dataContractBehavior.MaxItemsInObjectGraph = int.MaxValue;
                }
            }
        }

        /// <summary>
        /// Takes one of two paths. With UseLocalData on and entityData still empty, it reads
        /// DefinitionData.xml into entityData, builds everything at once and returns Definitions
        /// without waiting on the flags. Otherwise it waits like GetAllDataItems. On later calls
        /// entityData is already filled, so the local path also falls through to the wait loop,
        /// which LoadCompleted or PluginManagerError ends at once.
        /// </summary>
        public List<BaseDefinition> GetDefinitions()
        {
            if (UseLocalData && (entityData == null || entityData.Count == 0))
            {
                XmlSerializer xmlSerializer = new XmlSerializer();
                StreamReader sr = new StreamReader(_system.GetBaseDirectory() + "DefinitionData.xml");
                string xmlData = sr.ReadToEnd();
                sr.Close();
                // Storing the file's contents in entityData rather than DefinitionData sends
                // GetDataFromRSEntity down its entityData branch. That branch takes the
                // installation guid from this list and skips GetDefinitionVersion, so no zip is
                // read.
                entityData = xmlSerializer.DataFromXml(xmlData);
                GetDataFromRSEntity();
                return Definitions;
            }
            while (!LoadCompleted)
            {
                if (PluginManagerError)
                    throw new Exception("DefinitionManager could not get data from definition server");
                System.Threading.Thread.Sleep(1000);
            }

            return Definitions;
        }

        #region IComponent
        /// <summary>
        /// A fixed identity. GenerateData also stamps it as Source on every EntityData and
        /// FieldData it creates.
        /// </summary>
        public Guid ComponentId { get { return new Guid("F5D131BC-B65D-469C-A9DC-5E82ED9C2460"); } }
        public string ComponentCaption { get { return "DefinitionManager"; } }
        public string ComponentDescription
        {
            get { return "Returns customer specific plugin data"; }
        }

        public long DefinitionServerInstallationID
        {
            get; set;
        }

        public string DefinitionServerUri { get; set; }

        /// <summary>
        /// The four Ids here must be the ones InitializeComponent searches for. The two flag values
        /// must be text that bool.Parse accepts, and the installation id must be text that
        /// long.Parse accepts.
        /// </summary>
        public List<ComponentSetting> GetDefaultComponentSettings()
        {
            return new List<ComponentSetting>
            {
                new ComponentSetting{ComponentID = ComponentId, Id = new Guid("F611B5F1-742A-4B4B-BDCA-067874D080E0"), SettingName = "UseLocalData", Value = "False"},
                new ComponentSetting{ComponentID = ComponentId, Id = new Guid("f14b61b1-61d4-406a-97d4-d278f007e0e8"), SettingName = "CreateFileOnStartup", Value = "False"},
                new ComponentSetting{ComponentID = ComponentId, Id = DEFINITIONSERVERURI_GUID, SettingName="DefinitionServerUri", Value=DEFINITIONSERVERURI_DEFAULTVALUE},
                new ComponentSetting{ComponentID = ComponentId, Id = DEFINITIONSERVERINSTALLATIONID_GUID, SettingName="DefinitionServerInstallationID", Value=DEFINITIONSERVERINSTALLATIONID_DEFAULTVALUE}
            };
        }

        ILog _log;
        private Guid ServerGuid;
        private long ChangeDataNumber;
        /// <summary>
        /// The Id of the installation entity found by GetInstallationGuid. It is Guid.Empty when no
        /// entity matches InstallationID.
        /// </summary>
        private Guid InstallationGuid;

        /// <summary>
        /// Needs _log, which InitializeComponent assigns, so calling it earlier throws a
        /// NullReferenceException.
        /// </summary>
        private void Log(string message, LogItemType logLevel = LogItemType.Debug)
        {
            _log.Write(logLevel, message, ComponentCaption);
        }


        /// <summary>
        /// Null until InitializeComponent runs with a non-zero InstallationID, and null again after
        /// GetChangedDataItems.
        /// </summary>
        WCFClient Client;
        /// <summary>
        /// LoadCompleted becomes true only when both Definitions and Data end up non-empty.
        /// PluginManagerError is set on every other outcome, so waiting readers throw.
        /// </summary>
        private bool LoadCompleted;
        private bool PluginManagerError;
        private bool UseLocalData;
        ISystemManager _system;
        /// <summary>
        /// Module id passed to GetCurrentModel when the connection is active.
        /// </summary>
        public static Guid SystemModule_SystemStart = new Guid("11357c20-a468-48a2-b857-1222c0d70f7b");
        private bool CreateFileOnStartup;
        /// <summary>
        /// Compared, as a parsed long, with the installation entity's field value in
        /// GetInstallationGuid and ExtractPlugins.
        /// </summary>
        public long InstallationID = 0;
        /// <summary>
        /// A missing flag setting counts as "False", while any text other than True or False, in
        /// any case, makes bool.Parse throw. An InstallationID of 0 creates no client and sets
        /// PluginManagerError at once. Otherwise the event handlers are attached before
        /// StartConnection so that no entity package is missed. With an active connection,
        /// GetCurrentModel starts the download and loading finishes in the PostInit handler.
        /// Without one, the last saved DefinitionData.xml is read and processed right away.
        /// UseLocalData skips the connection and loads synchronously through GetDefinitions.
        /// </summary>
        public void InitializeComponent(ISystemManager system, List<ComponentSetting> settings, long InstallationID)
        {
            this.InstallationID = InstallationID;
            _system = system;
            _log = system.Log;
            UseLocalData = bool.Parse(settings.Where(x => x.Id == new Guid("F611B5F1-742A-4B4B-BDCA-067874D080E0")).Select(x => x.Value).FirstOrDefault() ?? "False");
            CreateFileOnStartup = bool.Parse(settings.Where(x => x.Id == new Guid("f14b61b1-61d4-406a-97d4-d278f007e0e8")).Select(x => x.Value).FirstOrDefault() ?? "False");
            DefinitionServerUri = settings.Where(x => x.Id == DEFINITIONSERVERURI_GUID).Select(x => x.Value).FirstOrDefault();
            DefinitionServerInstallationID = long.Parse(settings.Where(x => x.Id == DEFINITIONSERVERINSTALLATIONID_GUID).Select(x => x.Value).FirstOrDefault() ?? DEFINITIONSERVERINSTALLATIONID_DEFAULTVALUE);

            if (InstallationID != 0)
            {
                Client = new WCFClient(new Messenger(), system.Log , false);
                Client.EntityPackageRecievedEvent += Client_EntityPackageRecievedEvent;
                Client.PreInitLoadCompleteEvent += Client_PreInitLoadCompleteEvent;
                Client.PostInitLoadCompleteEvent += Client_PostInitLoadCompleteEvent;
                Client.ChangeRecievedEvent += Client_ChangeRecievedEvent;
                if (!UseLocalData)
                {
                    Log("Connection to definition: " + DefinitionServerUri + " : " + DefinitionServerInstallationID.ToString(), LogItemType.Info);
                    Client.StartConnection(Guid.NewGuid(), DefinitionServerInstallationID, DefinitionServerUri, null, 60000);
                    if (Client.ConnectionActive)
                        Client.GetCurrentModel(SystemModule_SystemStart);
                    else
                    {
                        ReadDefinitionData();
                        GetDataFromRSEntity();
                        Client.RecieveChanges = true;
                    }
                }
                else
                {
                    Log("Using local data instead", LogItemType.Info);
                    GetDefinitions();
                }
            }
            else
                PluginManagerError = true;
        }

        /// <summary>
        /// Reads DefinitionData.xml into DefinitionData, not entityData. This is the file the
        /// PostInit handler writes, so a failed connection reuses the last downloaded snapshot, and
        /// a missing file makes the StreamReader throw.
        /// </summary>
        private void ReadDefinitionData()
        {
            XmlSerializer xmlSerializer = new XmlSerializer();
            StreamReader sr = new StreamReader(_system.GetBaseDirectory() + "DefinitionData.xml");
            string xmlData = sr.ReadToEnd();
            sr.Close();
            DefinitionData = xmlSerializer.DataFromXml(xmlData);
        }

        /// <summary>
        /// Received changes are not applied, so Definitions and Data stay as first built even after
        /// RecieveChanges is switched on.
        /// </summary>
        private void Client_ChangeRecievedEvent(object sender, DataRepositoryShared.Syncronization.ChangeRecievedEventArgs e)
        {
        }
        /// <summary>
        /// Logs only; the actual processing happens in Client_PostInitLoadCompleteEvent.
        /// </summary>
        private void Client_PreInitLoadCompleteEvent(object sender, DataRepositoryShared.Syncronization.PreInitLoadCompleteEventArgs e)
        {
            Log("PreInit Done - Starting PostInit", LogItemType.Info);
        }
        /// <summary>
        /// Once all packages have arrived, it overwrites DefinitionData.xml with the complete
        /// DefinitionData as an offline fallback for later starts. It then builds the lists, and
        /// only afterwards switches RecieveChanges on.
        /// </summary>
        private void Client_PostInitLoadCompleteEvent(object sender, DataRepositoryShared.Syncronization.PostInitLoadCompleteEventArgs e)
        {
            XmlSerializer xmlSerializer = new XmlSerializer();
            string xmlData = xmlSerializer.ToXml("RSEntity", DefinitionData, 1);
            using (StreamWriter outfile = new StreamWriter(_system.GetBaseDirectory() + "DefinitionData.xml", false))
            {
                outfile.Write(xmlData);
            }
            GetDataFromRSEntity();
            Client.RecieveChanges = true;
        }

        /// <summary>
        /// The installation lookup source is DefinitionData when it has records and entityData
        /// otherwise. If both are empty the build block is skipped, Definitions and Data keep their
        /// previous contents (empty on first use), and PluginManagerError is set. Any exception
        /// along the way is logged and also ends in PluginManagerError.
        /// </summary>
        private void GetDataFromRSEntity()
        {
            try
            {
                Log("PostInit Done", LogItemType.Info);
                if (DefinitionData.Count > 0 || entityData.Count > 0)
                {
                    if (DefinitionData.Count > 0)
                        this.InstallationGuid = GetInstallationGuid(DefinitionData);
                    else
                        this.InstallationGuid = GetInstallationGuid(entityData);
                    // Only the server or XML snapshot path loads a definition version. It replaces
                    // entityData with the zip contents that ExtractPlugins then searches.
                    if (DefinitionData.Count > 0)
                        GetDefinitionVersion(this.InstallationGuid);

                    List<RSEntity> definitions;
                    List<RSEntity> items;

                    ExtractDataForInstallation(out definitions, out items);
                    Definitions = GenerateDefinitions(definitions);

                    Data = GenerateData(items);
                    
                    
                }
                // Both lists must be non-empty. Items in ExtractPlugins include the definition
                // entities, so Data is non-empty whenever Definitions is.
                if (Definitions.Count > 0 && Data.Count > 0)
                    LoadCompleted = true;
                else
                    PluginManagerError = true;

            }
            catch (Exception ex)
            {
                // Turns any failure during loading into the error flag, so blocked readers throw
                // instead of waiting.
                _log.UnhandledException(ex, this.ComponentCaption);
                PluginManagerError = true;
            }
        }

        /// <summary>
        /// Finds the installation entity in DefinitionData by Id. It then finds the entity of type
        /// D98B2420 whose Id equals the first Guid in the installation's field 2E09FAB3, and reads
        /// the version name from that entity's field a8204e10. It first tries the local zip for
        /// that name. If that fails for any reason, such as a missing file or a missing entry, it
        /// downloads the zip over HTTP into DefinitionVersions and reads it again.
        /// </summary>
        private void GetDefinitionVersion(Guid InstallationGuid)
        {
            RSEntity installationEntity = DefinitionData.FirstOrDefault(x => x.Id == InstallationGuid);
            RSEntity DefinitionVersionEntity = DefinitionData.FirstOrDefault(x => x.EntityTypeId == new Guid("D98B2420-A6B2-466F-9EEB-49468518B092") && x.Id == (((List<Guid>)installationEntity.FieldData[new Guid("2E09FAB3-16AE-4724-B1A3-D3A2A97C648B")].DataValue).FirstOrDefault()));
            if (installationEntity == null) 
                Log("----------- Cant find installation entity ----------", LogItemType.Error);
            if (DefinitionVersionEntity == null)
            {
                Log("----------- Cant find DefinitionVersionEntity ----------", LogItemType.Error);
                Log("----------- " + installationEntity.Id.ToString() + " ----------", LogItemType.Error);
                // Logs how many entities of the version type exist, to help tell an empty snapshot
                // apart from a wrong reference.
                Log("----------- " + DefinitionData.Where(x => x.EntityTypeId == new Guid("D98B2420-A6B2-466F-9EEB-49468518B092")).Count().ToString() + " ----------", LogItemType.Error);

            }
            Log("----------- Controlling if local file exists ----------", LogItemType.Error);
            string DefinitionVersion = DefinitionVersionEntity.FieldData[new Guid("a8204e10-65de-4aa4-8ef8-acb930e0b23f")].DataValue.ToString();
            try
            {
                entityData = GetEntityDataFromFile(entityData, DefinitionVersionEntity);
            }
            catch
            {
                // The version name is checked against the DefinitionVersions folder before
                // anything is written. A name that resolves outside it throws
                // InvalidDataException, which ends in PluginManagerError.
                string definitionVersionPath = GetDefinitionVersionPath(DefinitionVersion);
                // Directory.CreateDirectory does nothing if the folder already exists.
                Directory.CreateDirectory(_system.GetBaseDirectory() + @"DefinitionVersions\");
                WebClient webClient = new WebClient();
                Log("----------- Downloading new DefinitionVersion, " + DefinitionVersion + "-----------", LogItemType.Info);
                webClient.DownloadFile(@"http://" + DefinitionServerUri + @"/DefinitionVersion/" + DefinitionVersion + ".zip", definitionVersionPath);
                entityData = GetEntityDataFromFile(entityData, DefinitionVersionEntity);
            }
        }

        /// <summary>
        /// GetFullPath resolves both strings. The folder keeps its trailing separator, so the
        /// prefix test also rejects sibling folders whose names only start with DefinitionVersions.
        /// For example, "7" gives ...\DefinitionVersions\7.zip and passes, while "..\7" resolves to
        /// the base directory and throws. The result must be strictly longer than the folder path.
        /// </summary>
        private string GetDefinitionVersionPath(string definitionVersion)
        {
            string folder = Path.GetFullPath(_system.GetBaseDirectory() + @"DefinitionVersions\");
            string path = Path.GetFullPath(folder + definitionVersion + ".zip");
            if (!path.StartsWith(folder, StringComparison.OrdinalIgnoreCase) || path.Length <= folder.Length)
                throw new InvalidDataException("Invalid definition version name: " + definitionVersion);
            return path;
        }

        /// <summary>
        /// Opens the zip named after the version in field a8204e10 and looks for an entry whose
        /// FullName is exactly "{version}.xml", so the entry must sit at the archive root. It reads
        /// the entry as UTF-8 and deserializes it to entities. A missing file or a missing entry
        /// throws, which GetDefinitionVersion takes as the cue to download.
        /// </summary>
        private List<RSEntity> GetEntityDataFromFile(List<RSEntity> entityData, RSEntity definitionVersionEntity)
        {
            ZipArchive archive = System.IO.Compression.ZipFile.OpenRead(GetDefinitionVersionPath(definitionVersionEntity.FieldData[new Guid("a8204e10-65de-4aa4-8ef8-acb930e0b23f")].DataValue.ToString()));
            ZipArchiveEntry archiveEntry = archive.Entries.Where(x => x.FullName == definitionVersionEntity.FieldData[new Guid("a8204e10-65de-4aa4-8ef8-acb930e0b23f")].DataValue.ToString() + ".xml").FirstOrDefault();
            if (archiveEntry != null)
            {
                StreamReader sr = new StreamReader(archiveEntry.Open(), Encoding.UTF8);
                string xmlData = sr.ReadToEnd();
                sr.Close();
                XmlSerializer xmlSerializer = new XmlSerializer();
                return xmlSerializer.DataFromXml(xmlData);
            }
            else
                throw new Exception("masterversion zip file doesen't contain the correct masterversion");
        }

        /// <summary>
        /// PacketNumber is zero-based, as the +1 shows, so the first of three packets logs "1/3".
        /// Entities are appended as received, and duplicates are not removed.
        /// </summary>
        private void Client_EntityPackageRecievedEvent(object sender, DataRepositoryShared.Syncronization.EntityPackageRecievedEventArgs e)
        {
            Log("Pluginpackage recieved " + (e.PacketNumber + 1).ToString() + "/" + e.NoOfPackets.ToString(), LogItemType.Debug);
            DefinitionData.AddRange(e.RecievedEntities);
        }

        /// <summary>
        /// Delegates directly to ExtractPlugins with the same outputs.
        /// </summary>
        private void ExtractDataForInstallation(out List<RSEntity> definitions, out List<RSEntity> items)
        {

                ExtractPlugins(out definitions, out items);
        }

        /// <summary>
        /// Puts the installation entity first, found the same way as in GetInstallationGuid, then
        /// adds every entity in entityData tied to the installation's parts. If no installation
        /// entity matches, FirstOrDefault adds null and the type filter below throws, which ends in
        /// PluginManagerError.
        /// </summary>
        private void ExtractPlugins(out List<RSEntity> definitions, out List<RSEntity> items)
        {
            List<Guid> parts = new List<Guid>();
            List<RSEntity> installationEntities = new List<RSEntity>();
            if (DefinitionData.Count > 0)
            {
                parts = GetPartsForInstallation(DefinitionData, this.InstallationGuid);
                installationEntities.Add(DefinitionData.Where(x => x.EntityTypeId == new Guid("D5B1CAD4-42B9-4E4A-8BF4-57A57CB601B3") && x.FieldData.Values.Any(y => y.FieldDefinitionId == new Guid("4476249b-a0e4-4eaa-a8d5-433c498622f0") && long.Parse(y.DataValue.ToString()) == this.InstallationID)).FirstOrDefault());
            }
            else
            {
                parts = GetPartsForInstallation(entityData, InstallationGuid);
                installationEntities.Add(entityData.Where(x => x.EntityTypeId == new Guid("D5B1CAD4-42B9-4E4A-8BF4-57A57CB601B3") && x.FieldData.Values.Any(y => y.FieldDefinitionId == new Guid("4476249b-a0e4-4eaa-a8d5-433c498622f0") && long.Parse(y.DataValue.ToString()) == this.InstallationID)).FirstOrDefault());
            }
            // Parts are looked up in whichever list holds data, but the related entities always
            // come from entityData, which is the zip or local XML contents.
            installationEntities.AddRange(GetInstallationEntities(entityData, parts));
            // Only entity definition and field definition records go to GenerateDefinitions.
            definitions = installationEntities.Where(x => x.EntityTypeId == RSEntityTypes.RSEntityDefinition || x.EntityTypeId == RSEntityTypes.RSFieldDefinition).ToList();
            // Items keeps everything, definition records included, so Data also describes the
            // definition entities themselves.
            items = installationEntities.ToList();
        }

        /// <summary>
        /// Flattens each entity into one EntityData followed by one FieldData per field. An entity
        /// with three fields therefore yields four items. List&lt;Guid&gt; values are copied with
        /// ToList, so the produced data does not share those lists with the source RSEntity; other
        /// values are passed on as they are.
        /// </summary>
        private List<BaseData> GenerateData(List<RSEntity> items)
        {
            List<BaseData> returnList = new List<BaseData>();
            foreach (RSEntity entity in items)
            {
                returnList.Add(new EntityData()
                {
                    EntityTypeId = entity.EntityTypeId,
                    Id = entity.Id,
                    PluginDefined = true,
                    Source = ComponentId
                });
                foreach (RSField field in entity.FieldData.Values)
                {
                    returnList.Add(new FieldData()
                    {
                        DataValue = field.DataValue is List<Guid> ? ((List<Guid>)field.DataValue).ToList() : field.DataValue,
                        EntityId = entity.Id,
                        EntityTypeId = entity.EntityTypeId,
                        FieldDefinitionId = field.FieldDefinitionId,
                        Source = ComponentId,
                        PluginDefined = true
                    });
                }
            }
            return returnList;
        }

        /// <summary>
        /// Gathers each entity definition's fields by EntityId. BaseTypeId is the first Guid of the
        /// base type field, or the definition's own Id when that field is absent or empty. For
        /// example, a definition with no base type field becomes its own base type. Caption
        /// defaults to an empty string. Published, IsReadOnly and IsDimension must exist with text
        /// that bool.Parse accepts; otherwise an exception propagates.
        /// </summary>
        private static List<BaseDefinition> ConvertRSEntityToEntityDefinition(List<EntityData> DefinitionEntities, List<FieldData> newFields)
        {


            return DefinitionEntities.Where(x => x.EntityTypeId == RSEntityTypes.RSEntityDefinition).Select(e =>
                                new
                                {
                                    e = e,
                                    field = newFields.Where(x => x.EntityId == e.Id)
                                }).Select(d =>
                                new
                                {
                                    e = d,
                                    baseTypeId = d.field.Where(x => x.FieldDefinitionId == RSEntityTypes.RSEntityDefinition_BaseTypeId).Select(x => ((List<Guid>)x.DataValue)?.FirstOrDefault()).FirstOrDefault() ?? Guid.Empty
                                }).Select(d => new EntityDefinition
                                {
                                    Id = d.e.e.Id,
                                    BaseTypeId = d.baseTypeId != Guid.Empty ? d.baseTypeId : d.e.e.Id,
                                    Caption = (string)d.e.field.Where(x => x.FieldDefinitionId == RSEntityTypes.RSEntityDefinition_Caption).Select(x => x.DataValue).FirstOrDefault() ?? "",
                                    Published = bool.Parse((d.e.field.Where(x => x.FieldDefinitionId == RSEntityTypes.RSEntityDefinition_Published).Select(x => x.DataValue).FirstOrDefault()).ToString()),
                                    IsReadOnly = bool.Parse((d.e.field.Where(x => x.FieldDefinitionId == RSEntityTypes.RSEntityDefinition_IsReadOnly).Select(x => x.DataValue).FirstOrDefault()).ToString()),
                                    IsDimension = bool.Parse((d.e.field.Where(x => x.FieldDefinitionId == RSEntityTypes.RSEntityDefinition_IsDimension).Select(x => x.DataValue).FirstOrDefault()).ToString()),
                                    Source = RSEntityTypes.RSPluginManager,
                                    Disabled = d.e.e.Disabled
                                }).ToList<BaseDefinition>();
        }

        /// <summary>
        /// Groups fields by EntityId and joins the groups to field definition entities. A
        /// definition with no fields therefore produces no FieldDefinition. EntityTypeId and
        /// DataTypeId take the first Guid of their List&lt;Guid&gt; fields, and every boolean field
        /// must exist and parse. Text fields default to an empty string, ExecutionType and Order
        /// default to 0 when absent, and EndPointId is parsed only from non-empty text and is
        /// otherwise Guid.Empty. The PluginDependencies initializer adds RSPluginManager to the
        /// collection the FieldDefinition already holds.
        /// </summary>
        private static List<BaseDefinition> ConvertRSEntityToFieldDefinition(List<EntityData> DefinitionEntities, List<FieldData> newFields)
        {
            List<BaseDefinition> returnList = new List<BaseDefinition>();
            // Each group has at least one member, so FirstOrDefault supplies the group's EntityId
            // as the join key.
            foreach (var grouping in newFields.GroupBy(f => f.EntityId).Join(DefinitionEntities.Where(x => x.EntityTypeId == RSEntityTypes.RSFieldDefinition).ToList(), g => g.FirstOrDefault().EntityId, d => d.Id, (g, d) => new { d = d, g = g }).ToList())
            {
                var data = grouping.g;
                // The cast requires the field to be present and to hold a List<Guid>.
                Guid entityTypeID = (((List<Guid>)data.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_EntityTypeId).Select(x => x.DataValue).FirstOrDefault()).FirstOrDefault());
                Guid dataTypeID = (((List<Guid>)data.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_DataTypeId).Select(x => x.DataValue).FirstOrDefault()).FirstOrDefault());
                returnList.Add(new FieldDefinition
                {
                    Id = grouping.d.Id,
                    EntityTypeId = entityTypeID,
                    DataTypeId = dataTypeID,
                    Caption = (string)data.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_Caption).Select(x => x.DataValue).FirstOrDefault() ?? "",
                    Category = (string)data.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_Category).Select(x => x.DataValue).FirstOrDefault() ?? "",
                    DestinationCaption = (string)data.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_DestinationCaption).Select(x => x.DataValue).FirstOrDefault() ?? "",
                    Published = bool.Parse((data.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_Published).Select(x => x.DataValue).FirstOrDefault()).ToString()),
                    IsReference = bool.Parse((data.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsReference).Select(x => x.DataValue).FirstOrDefault()).ToString()),
                    ManyReference = bool.Parse((data.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsManyReference).Select(x => x.DataValue).FirstOrDefault()).ToString()),
                    IsCaption = bool.Parse((data.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsCaption).Select(x => x.DataValue).FirstOrDefault()).ToString()),
                    IsRequired = bool.Parse((data.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsRequired).Select(x => x.DataValue).FirstOrDefault()).ToString()),
                    IsUnique = bool.Parse((data.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsUnique).Select(x => x.DataValue).FirstOrDefault()).ToString()),
                    IsAction = bool.Parse((data.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsAction).Select(x => x.DataValue).FirstOrDefault()).ToString()),
                    IsWorkFlow = bool.Parse((data.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsWorkFlow).Select(x => x.DataValue).FirstOrDefault()).ToString()),
                    IsCalculatedField = bool.Parse((data.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsCalculatedField).Select(x => x.DataValue).FirstOrDefault()).ToString()),
                    AutoGenerateField = bool.Parse((data.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_AutoGenerateField).Select(x => x.DataValue).FirstOrDefault()).ToString()),
                    CalculationQuery = (string)data.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_CalculationQuery).Select(x => x.DataValue).FirstOrDefault() ?? "",
                    ManyReferenceEndPoint = bool.Parse((data.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsManyReferenceEndPoint).Select(x => x.DataValue).FirstOrDefault()).ToString()),
                    IsReadOnly = bool.Parse((data.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsReadOnly).Select(x => x.DataValue).FirstOrDefault()).ToString()),
                    GuiEditor = (string)data.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_GuiEditor).Select(x => x.DataValue).FirstOrDefault() ?? "",
                    DefaultValue = (string)data.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_DefaultValue).Select(x => x.DataValue).FirstOrDefault() ?? "",
                    Description = (string)data.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_Description).Select(x => x.DataValue).FirstOrDefault() ?? "",
                    ExecutionType = int.Parse((data.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_ExecutionType).Select(x => x.DataValue).FirstOrDefault() ?? "0").ToString()),
                    AutoGenerateFieldEndPoint = bool.Parse((data.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_AutoGenerateFieldEndPoint).Select(x => x.DataValue).FirstOrDefault()).ToString()),
                    Order = long.Parse((data.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_Order).Select(x => x.DataValue).FirstOrDefault() ?? "0").ToString()),
                    EndPointId =
                          data.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_EndpointId).Select(x => x.DataValue).FirstOrDefault() != null && data.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_EndpointId).Select(x => x.DataValue).FirstOrDefault().ToString() != "" ?
                            new Guid(data.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_EndpointId).Select(x => x.DataValue).FirstOrDefault().ToString()) : Guid.Empty,
                    Source = RSEntityTypes.RSPluginManager,
                    Disabled = grouping.d.Disabled,
                    PluginDependencies = { RSEntityTypes.RSPluginManager }
                });
            }
            return returnList;
        }

        /// <summary>
        /// Flattens the definition entities through GenerateData, then splits them by type. Entity
        /// definitions are converted and added first, then field definitions. The Source of the
        /// resulting definitions is RSPluginManager, not ComponentId.
        /// </summary>
        private List<BaseDefinition> GenerateDefinitions(List<RSEntity> definitions)
        {
            List<BaseDefinition> returnList = new List<BaseDefinition>();
            List<BaseData> fieldDefinitionEntities = this.GenerateData(definitions);
            returnList.AddRange(ConvertRSEntityToEntityDefinition(fieldDefinitionEntities.OfType<EntityData>().Where(x => x.EntityTypeId == RSEntityTypes.RSEntityDefinition).ToList(),
                                fieldDefinitionEntities.OfType<FieldData>().Where(x => x.EntityTypeId == RSEntityTypes.RSEntityDefinition).ToList()));
            returnList.AddRange(ConvertRSEntityToFieldDefinition(fieldDefinitionEntities.OfType<EntityData>().Where(x => x.EntityTypeId == RSEntityTypes.RSFieldDefinition).ToList(),
                                fieldDefinitionEntities.OfType<FieldData>().Where(x => x.EntityTypeId == RSEntityTypes.RSFieldDefinition).ToList()));
            return returnList;

        }

        /// <summary>
        /// Keeps an entity if its own Id is one of the parts. It also keeps it if any field whose
        /// FieldDefinitionId text starts with "80401be1" holds a Guid list containing a part.
        /// Guid.ToString gives lowercase text, which matches the lowercase prefix.
        /// </summary>
        private List<RSEntity> GetInstallationEntities(List<RSEntity> entityData, List<Guid> Parts)
        {
            return entityData.Where(x => Parts.Contains(x.Id) || x.FieldData.Values.Any(y => y.FieldDefinitionId.ToString().StartsWith("80401be1") && y.DataValue is List<Guid> && ((List<Guid>)y.DataValue).Any(z => Parts.Contains(z)))).ToList();
        }

        /// <summary>
        /// Collects part ids from two sources. The first is the Ids of entities of type 821E8776
        /// whose field ef33cc94 lists the installation. The second is every Guid in field 3760c088
        /// of entities of type F3DD7ED2 whose field 3e726974 lists it. Duplicates are kept, and
        /// those fields must hold List&lt;Guid&gt; values.
        /// </summary>
        private List<Guid> GetPartsForInstallation(List<RSEntity> entityData, Guid InstallationGuid)
        {
            List<Guid> returnList = new List<Guid>();
            returnList.AddRange(entityData.Where(x => x.EntityTypeId == new Guid("821E8776-AFDE-42F2-BE73-DD35EA465230") && x.FieldData.Values.Any(y => y.FieldDefinitionId == new Guid("ef33cc94-c256-4602-b39c-c0337ac16acf") && ((List<Guid>)y.DataValue).Contains(InstallationGuid))).Select(x => x.Id).ToList());
            returnList.AddRange(entityData.Where(x => x.EntityTypeId == new Guid("F3DD7ED2-44C8-42D1-A8A0-EEE093F8A803") && x.FieldData.Values.Any(y => y.FieldDefinitionId == new Guid("3e726974-4cdd-4f1f-a152-dfb4be2ac330") && ((List<Guid>)y.DataValue).Contains(InstallationGuid))).SelectMany(x => x.FieldData.Values.Where(y => y.FieldDefinitionId == new Guid("3760c088-d0e1-4103-9ea3-91409af44228")).SelectMany(z => (List<Guid>)z.DataValue)).ToList());
            return returnList;
        }

        /// <summary>
        /// Returns the Id of the first entity of type D5B1CAD4 whose field 4476249b parses to
        /// InstallationID, or Guid.Empty if there is none. Only that field is parsed, and
        /// non-numeric text in it throws.
        /// </summary>
        private Guid GetInstallationGuid(List<RSEntity> entityData)
        {
            return entityData.Where(x => x.EntityTypeId == new Guid("D5B1CAD4-42B9-4E4A-8BF4-57A57CB601B3") && x.FieldData.Values.Any(y => y.FieldDefinitionId == new Guid("4476249b-a0e4-4eaa-a8d5-433c498622f0") && long.Parse(y.DataValue.ToString()) == this.InstallationID)).Select(x => x.Id).FirstOrDefault();
        }

        /// <summary>
        /// Returns a new, uninitialized instance; it copies no settings, client or loaded data, and
        /// InitializeComponent must be run on it.
        /// </summary>
        public IComponent Clone()
        {
            return new DefinitionManager();
        }

        /// <summary>
        /// Matches the RemoteCertificateValidationCallback shape and accepts a certificate only
        /// when the SSL policy errors value is None.
        /// </summary>
        private static bool customXertificateValidation(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors error)
        {
            return error == SslPolicyErrors.None;
        }

        /// <summary>
        ///  Tries to find the endpoints on an url
        /// </summary>
        /// <param name="url">Address of the service</param>
        /// <returns>Endpoints</returns>
        public static ServiceEndpointCollection Discover(string url)
        {
            // The Uri constructor throws on malformed text. A scheme other than http, https,
            // net.tcp or net.pipe skips every branch and returns null.
            Uri serviceUri = new Uri(url);
            ServiceEndpointCollection mexEndpoints = null;

            // With http, we generally have two options since we can either:
            // query for metadata markup (MexHttpBinding = WS-MetadataExchange)
            // or retrieve the metadata document (Http GET)
            if (string.Equals(serviceUri.Scheme, Uri.UriSchemeHttp, StringComparison.OrdinalIgnoreCase))
            {
                HttpTransportBindingElement binding = new HttpTransportBindingElement();
                binding.MaxReceivedMessageSize = Int32.MaxValue;
                // first we use WS-MetadataExchange to retrieve an endpoint for the service
                // WS-MetadataExchange is generally what has lent itself well to discovery scenarios
                // as it contains extra information about the service that you don't retrieve with
                // http get alone. (Framework 4.0 also has explicit support for discovery that allows
                // you to discover WS endpoints, and RESTful intercations.
                //http://blogs.msdn.com/b/endpoint/archive/2010/01/28/what-is-wcf-discovery.aspx
                try
                {
                    mexEndpoints = GetEndpoints(binding, serviceUri, MetadataExchangeClientMode.MetadataExchange);
                }
                catch
                {
                    //failed
                }
                // if for some reason, there is no mex endpoint, we'll retry assuming that said url points to a wsdl file. Many services
                // generate a very basic WSDL if you simply append a ?WSDL querystring value to them
                if (mexEndpoints == null)
                {
                    // Attempt to retrieve the endpoint(s) to the service using the http GET protocol
                    mexEndpoints = GetEndpoints(binding, new Uri(AddWsdlQueryStringIfMissing(url)), MetadataExchangeClientMode.HttpGet);
                }
            }
            else if (string.Equals(serviceUri.Scheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase))
            {
                HttpsTransportBindingElement binding = new HttpsTransportBindingElement();
                binding.MaxReceivedMessageSize = Int32.MaxValue;
                binding.RequireClientCertificate = false;

                try
                {
                    mexEndpoints = GetEndpoints(binding, serviceUri, MetadataExchangeClientMode.MetadataExchange);
                }

                catch
                {

                }
                // As with http, the first attempt's failure is swallowed, but the ?wsdl retry is
                // not wrapped, so its exception reaches the caller.
                if (mexEndpoints == null)
                    mexEndpoints = GetEndpoints(binding, new Uri(AddWsdlQueryStringIfMissing(url)), MetadataExchangeClientMode.HttpGet);
            }
            else if (string.Equals(serviceUri.Scheme, Uri.UriSchemeNetTcp, StringComparison.OrdinalIgnoreCase))
            {
                TcpTransportBindingElement binding = new TcpTransportBindingElement();
                // net.tcp and net.pipe get a single metadata exchange attempt with no fallback,
                // and failures propagate.
                mexEndpoints = GetEndpoints(binding, serviceUri, MetadataExchangeClientMode.MetadataExchange);
            }
            else if (string.Equals(serviceUri.Scheme, Uri.UriSchemeNetPipe, StringComparison.OrdinalIgnoreCase))
            {
                NamedPipeTransportBindingElement binding = new NamedPipeTransportBindingElement();
                mexEndpoints = GetEndpoints(binding, serviceUri, MetadataExchangeClientMode.MetadataExchange);
            }

            return mexEndpoints;
        }


        /// <summary>
        /// The check is case-insensitive: "x" becomes "x?wsdl" and "x?WSDL" stays as it is. Text is
        /// appended even if the URL already has a query string.
        /// </summary>
        private static string AddWsdlQueryStringIfMissing(string input)
        {
            if (!input.EndsWith("?wsdl", StringComparison.OrdinalIgnoreCase))
                return input + "?wsdl";
            else
                return input;
        }

        /// <summary>
        /// Any failure in retrieval or import propagates, which is how Discover tells when to try
        /// the ?wsdl fallback.
        /// </summary>
        private static ServiceEndpointCollection GetEndpoints(BindingElement bindingElement, Uri address, MetadataExchangeClientMode mode)
        {
            // Build custom binding for the calling endpoint
            var mexBinding = new CustomBinding(bindingElement);
            // Build a MetadataExchangeClient proxy client
            var mexClient = new MetadataExchangeClient(mexBinding);

            // Use the Metadataclient to retrieve the endpoints located at the address
            var metadata = mexClient.GetMetadata(address, mode);
            // Use the WsdlImporter to get the .NET description of the downloaded endpoints' metadata
            var importer = new WsdlImporter(metadata);
            // Import the metadata into Service Endpoint instances:
            return importer.ImportAllEndpoints();
        }

        #endregion IComponent
        /// <summary>
        /// Waits the same way as GetAllDataItems, then filters by EntityTypeIDs alone, so both
        /// EntityData and FieldData items of those types are returned.
        /// </summary>
        public List<BaseData> GetAllDataItemsOfEntityType(List<Guid> EntityTypeIDs, List<Guid> FieldDefinitionIDs, List<Guid> referenceFieldDefinitions, List<Guid> remoteReferenceFieldDefinitions)
        {
            while (!LoadCompleted)
            {
                if (PluginManagerError)
                    throw new Exception("Definitionmanager could not get data from definition server");
                System.Threading.Thread.Sleep(1000);
            }
            return Data.Where(x => EntityTypeIDs.Contains(x.EntityTypeId)).ToList();
        }
        /// <summary>
        /// Static factories for the binding and endpoint that ConnectToMetaServer uses.
        /// </summary>
        public class ServiceHelper
        {
            /// <summary>
            /// The returned binding is text encoding over HTTP transport, with every reader quota
            /// and message size at int.MaxValue.
            /// </summary>
            public static CustomBinding CreateDefaultBinding()
            {
                var httpTransport = new HttpTransportBindingElement
                {
                    MaxBufferSize = Int32.MaxValue,
                    MaxReceivedMessageSize = Int32.MaxValue,
                };

                var readerQuotas = new XmlDictionaryReaderQuotas
                {
                    MaxDepth = Int32.MaxValue,
                    MaxStringContentLength = Int32.MaxValue,
                    MaxArrayLength = Int32.MaxValue,
                    MaxBytesPerRead = Int32.MaxValue,
                    MaxNameTableCharCount = Int32.MaxValue,
                };

                var basicHttpBinding = new BasicHttpBinding { ReaderQuotas = readerQuotas, MaxBufferPoolSize = Int32.MaxValue, MaxBufferSize = Int32.MaxValue, MaxReceivedMessageSize = Int32.MaxValue };
                var binding = new TextMessageEncodingBindingElement { ReaderQuotas = readerQuotas };
                var customBinding = new CustomBinding(binding, httpTransport);
                // A TimeSpan of (1, 0, 0) is one hour, applied to all four timeouts.
                TimeSpan maxTimeout = new TimeSpan(1, 0, 0);
                customBinding.OpenTimeout = maxTimeout;
                customBinding.ReceiveTimeout = maxTimeout;
                customBinding.SendTimeout = maxTimeout;
                customBinding.CloseTimeout = maxTimeout;

                return customBinding;
            }

            /// <summary>
            /// Wraps the URL in an EndpointAddress with no address headers; an invalid URL throws
            /// in the Uri constructor.
            /// </summary>
            public static EndpointAddress CreateEndpoint(string url)
            {
                var uri = new Uri(url);
                return new EndpointAddress(uri, new AddressHeader[] { });
            }
        }
        /// <summary>
        /// Holds a single static CookieContainer that is shared by everything in the process.
        /// </summary>
        public static class SecurityCookie
        {
            public static CookieContainer cookieCookie = new CookieContainer();
        }
    }
}
