/*
 * Keeps entity definitions and entity data as files under a repository root, with one JSON file
 * per entity inside a folder for each entity type. Field contents of the XAML, Python and workflow
 * XML kinds are split out into side files in their own folders. Loading goes through
 * DeserializeJson, which fills in columns missing from the file using the cached meta-entities and
 * replaces side-file names with the files' contents. Saving goes through UnBoxRSItem, then
 * SerializeJson, then SaveDataToFile. File names carry a "_NoPart" suffix when an item has no
 * parts, and lookups fall back to the other variant of the name. LoadDefinitions must fill the
 * meta-entity cache before any save, and emptyTypes must be replaced from the model before
 * UnBoxRSItem runs.
 */
using DataRepositoryShared;
using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;



using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Utils;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using Library.MasterStorage;
using Microsoft.Practices.Unity;
using Library.DataProxy.Helpers;
using Library.Data;
using Library.Data.Definition;
using Library.DataProxy.Model;
using Environment = ALNEVIO.RSProduction.Framework.UI.Model.Environment;

namespace Library.SLLocalStorage
{ 
	/// <summary>
	/// Implements ILocalStorage on the file system, so several interface members do nothing. Each
	/// construction overwrites the static Instance, so the instance built last is the one other
	/// code reaches through it.
	/// </summary>
	public class MasterStorage : ILocalStorage, IDisposable
    {
        #region Fields
        /// <summary>
        /// Suffix placed before the extension of a file name, or appended when there is none. For
        /// example, "A_B.xaml" becomes "A_B_NoPart.xaml", and an entity file "id" becomes
        /// "id_NoPart".
        /// </summary>
        private const string noPart = "_NoPart";
        //Cash directory paths
        private string fileRepositoryPath;
        /// <summary>
        /// Receives every error and warning; most catch blocks here log and then rethrow, while a
        /// few log and swallow the exception.
        /// </summary>
        private ILog logger;
        #endregion

        #region Singleton
        /// <summary>
        /// Set in the constructor and never cleared.
        /// </summary>
        public static MasterStorage Instance;
        #endregion

        #region Constructor
        /// <summary>
        /// The meaning of path depends on bundledDefinition: when it is true, path is the
        /// repository folder itself; otherwise it is a JSON settings file whose fileRepositoryPath
        /// property gives the folder. container and definitionServer are not read here.
        /// </summary>
        public MasterStorage(ILog log, IUnityContainer container, string path, bool definitionServer = false, bool bundledDefinition = false) {
            Instance = this;
            logger = log;

            //When we are in the server we do not need to use a json settings file for the  server to know where to save the files. 
            //The server does not support bundled definitions.
            if (bundledDefinition) {  
                //Path is filePath, ex. ....Runner\\Def
                fileRepositoryPath = path;
            }
            else {
                //Path is the path to the settings file, ex. ...Runner\\Def\\Settings.json
                fileRepositoryPath = JsonConvert.DeserializeObject<DefinitionJsonModel>(File.ReadAllText(path)).fileRepositoryPath; ;
            }
            // The exclusion and banned sets have to be filled before anything is loaded, because
            // LoadUsers already deserializes entity files.
            PopulateExcludedDataTypes();
            PopulateExcludedNoParts();
            PopulateBannedFields();
            // CreateDirectories must run before UpdatePaths: it joins the root with the
            // still-relative folder suffixes, and once UpdatePaths has run those suffixes hold
            // absolute paths.
            CreateDirectories();
            // LoadUsers needs the absolute entitiesPath, so it has to come after UpdatePaths.
            UpdatePaths();
            LoadUsers();
        }
        #endregion

        #region Variables
        RSJsonBaseSerializer serializer = new RSJsonBaseSerializer();
        /// <summary>
        /// Stays null until LoadDefinitions first runs, and is keyed by meta-entity ID. While it is
        /// null, DeserializeJson skips filling in missing columns and picks side files by looking
        /// at the value text, and SerializeJson throws.
        /// </summary>
        Dictionary<Guid, RSMetaEntity> cachedMetaEntities;
        /// <summary>
        /// Starts empty and is replaced by the model's EmptyTypes in SaveAllFileData and
        /// SaveNotSentChanges; GetMetaColumn reads columns from it.
        /// </summary>
        Dictionary<Guid, RSMetaEntity> emptyTypes = new Dictionary<Guid, RSMetaEntity>();
        //Folder paths
        private string entitiesPath = "\\RSEntities";
        private string pythonPath = "\\PythonScripts";
        private string xamlPath = "\\Xaml";
        private string xmlPath = "\\Xml";
        private string masterFolder = "\\Definition";


        /// <summary>
        /// Field IDs that UpdateJson resets to empty values instead of copying, and whose field
        /// changes SaveNotSentChanges ignores.
        /// </summary>
        HashSet<Guid> bannedFields = new HashSet<Guid>();
        /// <summary>
        /// Entity types whose files never get the "_NoPart" suffix, even when the item has no
        /// parts.
        /// </summary>
        HashSet<Guid> excludedNoParts = new HashSet<Guid>();
        /// <summary>
        /// IDs of entity definitions that LoadDefinitions drops and that LoadEntities drops unless
        /// the entity is itself an entity definition.
        /// </summary>
        HashSet<Guid> excludedDataTypes = new HashSet<Guid>();

        /// <summary>
        /// Filled once by LoadUsers at construction and read by Authenticate and GetUsers; nothing
        /// in this class refreshes it.
        /// </summary>
        private List<RSEntity> users = new List<RSEntity>();
        #endregion

        #region Public methods
        #region User and Login methods

        /// <summary>
        /// Checks the user name and password against the loaded users.
        /// </summary>
        /// <returns>The id of the user, or an empty Guid if the login failed.</returns>
        public Guid Authenticate(string userName, string password) {
            // Both lookups use the dictionary indexer, so any loaded user without a UserName or
            // Password entry makes Authenticate throw KeyNotFoundException.
            var userNameField = RSEntityTypes.RSUser_UserName;
            var passwordField = RSEntityTypes.RSUser_Password;

            // Stored user names are compared after stripping double quotes, so a stored value of
            // "\"admin\"" matches the input admin. The first user that matches wins.
            var user = users.FirstOrDefault(x => x.FieldData[userNameField].DataValue != null && x.FieldData[userNameField].DataValue.ToString().Replace("\"", "") == userName);
            // The input password is hashed before the comparison, so the stored Password value
            // must hold the same Base64 output that Xcrypt produces.
            string hashedPassword = Xcrypt(password);

            // An unknown user, or a user whose stored password is null, falls through to
            // Guid.Empty.
            if (user != null && user.FieldData[passwordField].DataValue != null) {
                if (user.FieldData[passwordField].DataValue.ToString() == hashedPassword) {
                    return user.Id;
                }
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Returns the Base64 text of a SHA-512 hash, 88 characters long, computed over the UTF-8
        /// bytes of a fixed prefix, the text, and twice the character code of the first character.
        /// A null argument throws when Length is read.
        /// </summary>
        private string Xcrypt(string xText) {
            SHA512 sha = new SHA512Managed();
            // Input shorter than two characters skips hashing and returns "1", so it can only
            // match a stored value of exactly "1".
            if (xText.Length < 2) {
                return "1";
            }
            // For example, "ab" gets "194" appended, because 'a' is 97 and 97 * 2 = 194.
            string saltedText = "SALT_PLACEHOLDER" + xText + (xText[0] * 2).ToString();
            return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(saltedText)));
        }

        /// <summary>
        /// The SQL database is not initialized yet so we have to load users from file system directly.
        /// </summary>
        private void LoadUsers() {
            try {
                // The search pattern holds no wildcard, so it matches only the one type folder
                // with exactly this name; when that folder is missing, no users are loaded.
                var directories = Directory.GetDirectories(entitiesPath, "6aaa0a88-8288-400f-aa5d-e94cba08b380_User");

                foreach (var directory in directories) {
                    var files = Directory.GetFiles(directory);
                    foreach (var file in files) {
                        // At construction time cachedMetaEntities is still null, so user files are
                        // read without column filling and their side files are detected from the
                        // value text.
                        users.Add(DeserializeJson(File.ReadAllText(file)));
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("Users could not be loaded from file " + ex.Message, nameof(LoadUsers));
                // The rethrow means a single unreadable user file makes the constructor fail.
                throw;
            }
        }

        /// <summary>
        /// Turns each loaded user entity into a User by matching field captions. If a caption is
        /// missing, FirstOrDefault returns null and the .DataValue access throws; a null value
        /// throws on ToString.
        /// </summary>
        public List<User> GetUsers() {
            var rsusers = new List<User>();

            foreach (var user in users) {
                var userEntity = new User() {
                    AccountName = user.FieldData.Values.Where(x => x.FieldCaption == "UserName").FirstOrDefault().DataValue.ToString(),
                    DisplayName = user.FieldData.Values.Where(x => x.FieldCaption == "DisplayName").FirstOrDefault().DataValue.ToString(),
                    Password = user.FieldData.Values.Where(x => x.FieldCaption == "Password").FirstOrDefault().DataValue.ToString(),
                    GUID = user.Id,
                };

                // Every field captioned "UserRoles" contributes its IDs. A value that is not a
                // List<Guid> becomes null under the as cast, and the foreach over it throws.
                var roles = user.FieldData.Values.Where(x => x.FieldCaption == "UserRoles");

                foreach (var role in roles) {
                    foreach (var roleid in role.DataValue as List<Guid>) {
                        userEntity.Roles.Add(roleid);
                    }
                }
                rsusers.Add(userEntity);
            }

            return rsusers;

        }
        #endregion

        #region Sync related methods (Loading and saving new entities)
        //The Core table is intended to be discarded. SO that means that all data for the storage must be loaded from file system directly.

        /// <summary>
        /// Loads all entity Models.
        /// </summary>
        /// <returns>All models in entities folder we are using.</returns>
        public List<RSEntity> LoadEntities() {
            // Reads every file in every type folder, with both folder levels processed in
            // parallel. The returned order is therefore not fixed from one run to the next.
            try {
                // ConcurrentBag is used because the nested parallel loops add items at the same
                // time; a plain List is not safe for concurrent Add.
                ConcurrentBag<RSEntity> entities = new ConcurrentBag<RSEntity>();
                var directories = Directory.GetDirectories(entitiesPath);

                Parallel.ForEach(directories, (directory) => {
                    var filePaths = Directory.GetFiles(directory);
                    Parallel.ForEach(filePaths, (filePath) => {

                        var entity = DeserializeJson(File.ReadAllText(filePath));
                        // An entity is dropped only when its own ID is in excludedDataTypes and it
                        // is not an entity definition. Definitions of excluded types are therefore
                        // kept here, while LoadDefinitions removes them.
                        if (entity.EntityTypeId == RSEntityTypes.RSEntityDefinition || !excludedDataTypes.Contains(entity.Id)) {
                            entities.Add(entity);
                        }
                    });
                });
                // Exceptions thrown inside Parallel.ForEach come out wrapped in an
                // AggregateException, so the message logged below may be the wrapper's message.
                return entities.ToList();
            }
            catch (Exception ex) {
                logger.Error("Entities could not be loaded from file " + ex.Message, nameof(LoadEntities));
                throw;
            }
        }

        /// <summary>
        /// Returns all type definitions in the model - entity definitions with ID and caption and columns.
        /// </summary>
        /// <returns>All types</returns>
        public List<RSMetaEntity> LoadDefinitions() {
            try {
                // Once built, the cache is returned on every later call, so definition files
                // changed on disk afterwards are not read again. Nothing in this class clears the
                // cache.
                if(cachedMetaEntities != null) {
                    return cachedMetaEntities.Select(x=>x.Value).ToList();
                }

                ConcurrentBag<RSEntity> loadedEntityDefinitions = new ConcurrentBag<RSEntity>();
                ConcurrentBag<RSEntity> loadedFieldDefinitions = new ConcurrentBag<RSEntity>();
                
                // Reads the two fixed definition folders in parallel. cachedMetaEntities is still
                // null during these reads, so DeserializeJson adds no missing columns to these
                // files.
                Parallel.ForEach(Directory.GetFiles(Path.Combine(entitiesPath, "71071d70-ab27-40a9-8690-f32ce6a6bc6b_Entity")), (filePath) => {
                    loadedEntityDefinitions.Add(DeserializeJson(File.ReadAllText(filePath)));  });
                Parallel.ForEach(Directory.GetFiles(Path.Combine(entitiesPath, "b688b029-870d-4459-a49e-143561236dd0_FieldDefinition")), (filePath) => {
                    loadedFieldDefinitions.Add(DeserializeJson(File.ReadAllText(filePath))); });

                var entities = loadedEntityDefinitions.ToList();
                var fields = loadedFieldDefinitions.ToList();
                
                var builder = new MetaEntityBuilder();

                //Always remove the excluded data types since they are not needed.
                entities = entities.Where(x => !excludedDataTypes.Contains(x.Id)).ToList();

                // The builder converts the raw entity and field records into definition objects,
                // and BuildDefinitionModel then joins them into RSMetaEntity objects with their
                // columns.
                var entityDefinitions = builder.GenerateEntityDefinitions(entities);
                var fieldDefinitions = builder.GenerateFieldDefinitions(fields);

                var metaEntities = builder.BuildDefinitionModel(entityDefinitions, fieldDefinitions);

                // ToDictionary throws on duplicate IDs; in that case the cache stays null and the
                // error is logged and rethrown.
                cachedMetaEntities = metaEntities.ToDictionary(x => x.ID, x => x);

                return metaEntities;
            }
            catch (Exception ex) {
                logger.Error("Definitions could not be loaded from file " + ex.Message, nameof(LoadDefinitions));
                throw;
            }
        }

        /// <summary>
        /// Check if a certain file exists when we have NoPart in the name or not.
        /// Job changes between NoPart and WITH Part so this ensures that we can find the file.
        /// </summary>
        /// <param name="path">The path we know of</param>
        /// <returns>The new file path</returns>
        private string GetExistingPath(string path) {
            // Returns the path unchanged when it exists; otherwise it switches to the other naming
            // variant. For example, a missing "…\\id_NoPart" becomes "…\\id", and a missing
            // "…\\id" becomes "…\\id_NoPart".
            if (!File.Exists(path)) {
                if (path.Contains(noPart)) {
                    path = path.Replace(noPart, string.Empty);
                }
                else {
                    path = InsertNoPartIntoPath(path);
                }

                // The alternate path is returned even when it does not exist either; only a
                // warning is written, so the caller's read then fails.
                if (!File.Exists(path)) {
                    logger.Warning("Could not find " + path + " when trying to locate the file.", nameof(GetExistingPath));
                }
            }
            return path;
        }
        /// <summary>
        /// Inserts the no part text into the path. We want to be able to view entities without knowing the part they belong to
        /// since we only have one Part per entity in the Part Entity we are using from file.
        /// </summary>
        /// <param name="path">The path where we want to insert the no part text.</param>
        /// <returns>The new file path</returns>
        private string InsertNoPartIntoPath(string path) {

            //Specialfix for PythonScripts
            int index;
            // Python side files end in "_Code.py", so the suffix goes before the last underscore.
            // For example, "A_B_Code.py" becomes "A_B_NoPart_Code.py", which is the name
            // UnBoxRSItem builds for an item without parts.
            if (path.Contains("_Code.py")) {
                index = path.LastIndexOf('_');
            }
            else {
                // All other files get the suffix before the last dot, so "A_B.xml" becomes
                // "A_B_NoPart.xml".
                index = path.LastIndexOf('.');
            }

            if (index != -1) {
                return path.Insert(index, noPart);
            }

            // Paths without a dot, such as entity JSON files named only by ID, get the suffix at
            // the end.
            return path + noPart;
        }

        /// <summary>
        /// Deserializes json data
        /// </summary>
        /// <param name="filePath">Path to json file</param>
        /// <param name="delete">If we are using this to delete a file. This will disable a lot of the functionality to speed up the process.</param>
        /// <returns></returns>
        private RSEntity LoadFileData(string filePath, bool delete = false) {

            try {
                //Special properties (expressions, objects etc.) are stored outside the json. Add those properties into the model.
                filePath = GetExistingPath(filePath);
                // With delete set to true, DeserializeJson leaves field values exactly as stored,
                // so side-file names stay names and are not replaced with file contents.
                return DeserializeJson(File.ReadAllText(filePath), delete);
            }
            catch (Exception ex) {
                logger.Error("FileData could not be loaded " + ex.Message, nameof(LoadFileData));
                throw;
            }
        }

        #endregion

        #region Sync related methods (Saving local changes)

        /// <summary>
        /// Writes every model item except language strings to its type folder. emptyTypes is
        /// replaced first because UnBoxRSItem looks up columns through GetMetaColumn. SerializeJson
        /// additionally requires LoadDefinitions to have run.
        /// </summary>
        public void SaveAllFileData(IEnvironment environment) {
            var proxyItems = environment.Model.GetAllItems();

            emptyTypes = environment.Model.EmptyTypes;

            foreach (dynamic proxyItem in proxyItems) {
                if (proxyItem.EntityTypeID != RSEntityTypes.RSLanguageString)
                {
                    CreateRSEntityFolders(proxyItem);
                    // Uses the same suffix rule as GetPathEnding: no suffix when the item has
                    // parts or its type is in excludedNoParts, otherwise "_NoPart".
                    string name = proxyItem.Parts.Count > 0 || excludedNoParts.Contains(proxyItem.EntityTypeID) ? "" : noPart; 
                        SaveDataToFile(SerializeJson(UnBoxRSItem(proxyItem)), Path.Combine(entitiesPath, proxyItem.EntityTypeID.ToString() + "_" + TypeHelper.RemoveIllegalChars(proxyItem.MetaEntity.Caption), proxyItem.ID.ToString() + name));
                } 
            }
        }

        /// <summary>
        /// Writes item to path, replacing any existing content, after deleting the other naming
        /// variant of the same file. This keeps at most one of "id" and "id_NoPart" on disk when an
        /// item gains or loses parts.
        /// </summary>
        private void SaveDataToFile(string item, string path) {
            try {
                //If it contains NoPart - delete the non - NoPart version of the file first.
                if (path.Contains(noPart)) {
                    string tempPath = path.Replace(noPart, "");
                    if (File.Exists(tempPath)) {
                        File.Delete(tempPath);
                    }
                }
                    //No NO part, delete the NO part version file.                
                else {
                    string tempPath = InsertNoPartIntoPath(path);
                    if (File.Exists(tempPath)) {
                        File.Delete(tempPath);
                    }
                }
                // File.CreateText creates the file or truncates an existing one; the folder must
                // already exist, or the call throws and the error is rethrown.
                using (var tw = File.CreateText(path)) {
                    tw.Write(item);
                }
            }
            catch (Exception ex) {
                logger.Error("Failed to save data to file " + ex.Message, nameof(SaveDataToFile));
                throw;
            }
        }

        /// <summary>
        /// Deletes the file of an entity inside the folder of its entity type
        /// </summary>
        /// <param name="typePath">The folder holding the entity type folders.</param>
        /// <param name="filePath">The entityTypeID of the entity.</param>
        /// <param name="fileName">The entity ID.</param>

        private void DeleteFile(string typePath, string filePath, string fileName) {
            try {
                // Finds the first type folder whose name starts with the type ID, and inside it
                // the first file whose name starts with the entity ID, which matches both naming
                // variants. If either is missing, FirstOrDefault returns null, the call throws,
                // and the exception is only logged.
                File.Delete(Directory.GetFiles(Directory.GetDirectories(typePath, filePath + "*").FirstOrDefault(), fileName + "*").FirstOrDefault());
            }
            catch (Exception ex) {
                logger.Error("Could not delete file: " + ex.Message, nameof(DeleteFile));
            }
        }

        /// <summary>
        /// Deletes files like python scripts or XAML of entities that were deleted. 
        /// This functionality will slow down saving but not to a noticiable degree and is very extensible.
        /// </summary>
        /// <param name="change">The change of the deleted entity.</param>
        private void DeleteConnectedFiles(ChangeBase change) {
            // Opens the deleted entity's JSON in raw form and deletes every side file named by one
            // of its field values. It has to run before DeleteFile, which removes the JSON this
            // method reads.
            try {
                var filePath = Directory.GetFiles(Directory.GetDirectories(entitiesPath, change.NewEntity.EntityTypeId + "*").FirstOrDefault(), change.NewEntity.Id + "*").FirstOrDefault();
                // delete: true keeps the stored file names instead of loading the files' contents,
                // so the checks below see names such as "A_B_Code.py".
                var fileData = LoadFileData(filePath, delete: true);

                foreach (var field in fileData.FieldData) {

                    if (field.Value.DataValue != null) {
                        if (field.Value.DataValue.ToString().Contains("_Code.py")) {
                            // Each name goes through GetExistingPath so that whichever variant
                            // exists is deleted. A failure in one field ends the loop and skips
                            // the remaining fields, because the only catch is outside it.
                            File.Delete(GetExistingPath(Path.Combine(pythonPath, field.Value.DataValue.ToString())));
                        }
                        else if (field.Value.DataValue.ToString().Contains(".xaml")) {
                            File.Delete(GetExistingPath(Path.Combine(xamlPath, field.Value.DataValue.ToString())));
                        }
                        else if (field.Value.DataValue.ToString().Contains(".xml")) {
                            File.Delete(GetExistingPath(Path.Combine(xmlPath, field.Value.DataValue.ToString())));
                        }
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("Failed to delete connected files (Such as pythonscripts and XAML files connected to entities) " + ex.Message, nameof(DeleteConnectedFiles));

            }
        }

        /// <summary>
        /// Create a folder for every RSEntity in the system.
        /// </summary>
        /// <param name="item">The current IRSProxyItem</param>
        private void CreateRSEntityFolders(IRSProxyItem item) {
            // Looks for an existing folder by type ID rather than by full name. A type whose
            // caption has changed therefore reuses its old folder and does not get a second one.
            try {
                //Create typefolder if it does not exist.
                //Example: Library.MasterStorage\bin\x64\Debug\Def\RSEntity\1c3cf13a-40dd-40e3-ad3f-8a35878a1d26_RSUser
                if (!Directory.GetDirectories(entitiesPath).Any(x => x.Contains(item.EntityTypeID.ToString()))) {
                    // New folders are named "{typeId}_{caption}", with illegal characters removed
                    // from the caption; GetPath and SaveAllFileData build the same name.
                    Directory.CreateDirectory(Path.Combine(entitiesPath, item.EntityTypeID + "_" + TypeHelper.RemoveIllegalChars(item.MetaEntity.Caption)));

                }
            }
            catch (Exception ex) {
                logger.Error("Failed to create RSEntity folders " + ex.Message, nameof(CreateRSEntityFolders));
            }
        }

        /// <summary>
        /// Serializes a caption-to-entity dictionary and converts RSDateTime field values to UTC
        /// text first. It reads cachedMetaEntities without a null check, so LoadDefinitions must
        /// have run.
        /// </summary>
        private string SerializeJson(Dictionary<string, RSEntity> entity) {
            var jsonData = "";
            // TypeNameHandling.Arrays writes a $type entry for collections, so reference lists
            // come back from DeserializeJson as List<Guid>. The "is List<Guid>" checks in
            // UpdateReferences and UpdateJson depend on this.
            var serializeSettings = new JsonSerializerSettings() {
                Formatting = Formatting.Indented,
                TypeNameHandling = TypeNameHandling.Arrays,
                DateTimeZoneHandling = DateTimeZoneHandling.Utc,
            };

            //UNTILL WE UPDATE SO THAT TIMESTAMP UPDATES, WE CONVERT HERE AND NOT ON PROXY ITEM.

            var rsentity = entity.First().Value;
            // Only the first entry of the dictionary is converted, because the callers in this
            // class pass dictionaries that hold exactly one entry.
            var rsFieldData = rsentity.FieldData;

            foreach (var field in rsFieldData) {
                if (cachedMetaEntities.ContainsKey(rsentity.EntityTypeId)) {
                    if (cachedMetaEntities[rsentity.EntityTypeId].Columns.ContainsKey(field.Key)) {
                        if (cachedMetaEntities[rsentity.EntityTypeId].Columns[field.Key].DataType == RSEntityTypes.RSDateTime) {
                            if (field.Value.DataValue != null) {
                                DateTime dateTime;
                                // Values that parse as dates are rewritten in place as UTC text
                                // using the current culture's format; values that do not parse are
                                // left as they are.
                                if (DateTime.TryParse(field.Value.DataValue.ToString(), out dateTime)) {
                                    field.Value.DataValue = dateTime.ToUniversalTime().ToString();
                                }
                            }
                        }
                    }
                }
            }

            jsonData = JsonConvert.SerializeObject(entity, serializeSettings);
            return jsonData;
        }

        /// <summary>
        /// Turns one stored JSON entity back into an RSEntity. It adds columns the model has but
        /// the file lacks, loads side-file contents into field values, and turns date text into
        /// tick strings. With delete set to true, only the column filling is done.
        /// </summary>
        private RSEntity DeserializeJson(string jsonString, bool delete = false) {
            try{
                var jsonSettings = new JsonSerializerSettings() {
                    Formatting = Formatting.Indented,
                    TypeNameHandling = TypeNameHandling.Arrays,
                    DateTimeZoneHandling = DateTimeZoneHandling.Local,
                };
                // The file's top-level object maps a caption to the entity, and the first entry is
                // taken. An empty object yields a null entity, and the EntityTypeId read below
                // then throws.
                RSEntity rsEntity = JsonConvert.DeserializeObject<Dictionary<string, RSEntity>>(jsonString, jsonSettings).FirstOrDefault().Value;

                RSMetaEntity metaEntity = null;
                if (cachedMetaEntities != null) {
                    if (cachedMetaEntities.ContainsKey(rsEntity.EntityTypeId)) {
                        metaEntity = cachedMetaEntities[rsEntity.EntityTypeId];
                        // Every column of the cached type that is absent from the file is added
                        // with a warning. Reference columns get an empty Guid list and all other
                        // columns get null.
                        foreach (var field in metaEntity.Columns.Where(x=>!rsEntity.FieldData.ContainsKey(x.Key))) {
                            logger.Warning("Field exists in model but not in json", nameof(DeserializeJson));
                            rsEntity.FieldData.Add(field.Key,
                                new RSField() {
                                    FieldDefinitionId = field.Value.ID,
                                    IsReference = field.Value.IsReference,
                                    FieldCaption = field.Value.Caption,
                                    DataValue = field.Value.IsReference ? new List<Guid>() : null
                                });
                        }
                    }
                }

                foreach (var field in rsEntity.FieldData) {
                    // Null and empty values are skipped, and in delete mode every value is
                    // skipped, so each value keeps exactly what the file stored.
                    if (field.Value.DataValue != null && field.Value.DataValue.ToString() != string.Empty && !delete) {
                        try {
                            // When the type and column are known, the column's data type decides
                            // how the value is read; otherwise the else branch guesses from the
                            // text of the value.
                            if (metaEntity != null && metaEntity.Columns.ContainsKey(field.Key)) {
                                var metaField = metaEntity.Columns[field.Key];
                                if (metaField.DataType == RSEntityTypes.RSPythonString) {
                                    // The stored value is a side-file name inside pythonPath, and
                                    // it is replaced by that file's text. A missing file throws
                                    // here and is caught by the per-field catch below.
                                    field.Value.DataValue = File.ReadAllText(GetExistingPath(Path.Combine(pythonPath, field.Value.DataValue.ToString())));
                                }
                                else if (metaField.DataType == RSEntityTypes.RSWorkflowXmlString) {
                                    var path = GetExistingPath(Path.Combine(xmlPath, field.Value.DataValue.ToString()));
                                    // An XML side file is absent when UnBoxRSItem saw empty
                                    // workflow data and wrote no file, so the value is set to an
                                    // empty string rather than treated as an error.
                                    if (File.Exists(path)) {
                                        field.Value.DataValue = File.ReadAllText(path);
                                    }
                                    else {
                                        logger.Warning(
                                            $"Could not find the xml file {path} for the proxyitem {rsEntity.Id}. This is probably caused by an empty workflow.",
                                            nameof(DeserializeJson));
                                        field.Value.DataValue = "";
                                    }

                                }
                                else if (metaField.DataType == RSEntityTypes.RSXAMLString) {
                                    field.Value.DataValue = File.ReadAllText(GetExistingPath(Path.Combine(xamlPath, field.Value.DataValue.ToString())));
                                }
                                else {
                                    DateTime dt;
                                    if (metaField.DataType == RSEntityTypes.RSDateTime && DateTime.TryParse(field.Value.DataValue.ToString(), out dt)) {
                                        // Date values are stored in memory as the string form of
                                        // DateTime.Ticks; SerializeJson parses them and turns them
                                        // back into UTC date text when saving.
                                        field.Value.DataValue = dt.Ticks.ToString();
                                    }
                                }

                                //BugFix where the SPC file attempts to save something to a 
                                if (field.Value.DataValue.ToString().Contains("Convert.ToInt64(item.ChangedFields.Count)")) {
                                    field.Value.DataValue = field.Value.DataValue.ToString().Replace("Convert.ToInt64(item.ChangedFields.Count)", "0");
                                }
                                
                            }
                            else {
                                //If python, XAML or Xml. Load the file into the propertybag so it will be easier to work with. (Cheaper with regard to when saving also )
                                if (field.Value.DataValue.ToString().Contains($"_Code.py")) {
                                    field.Value.DataValue = File.ReadAllText(GetExistingPath(Path.Combine(pythonPath, field.Value.DataValue.ToString())));
                                }
                                else if (field.Value.DataValue.ToString().Contains(".xml")) {
                                    var path = GetExistingPath(Path.Combine(xmlPath, field.Value.DataValue.ToString()));
                                    if (File.Exists(path)) {
                                        field.Value.DataValue = File.ReadAllText(path);
                                    }
                                    else {
                                        logger.Warning(
                                            $"Could not find the xml file {path} for the proxyitem {rsEntity.Id}. This is probably caused by an empty workflow.",
                                            nameof(DeserializeJson));
                                        field.Value.DataValue = "";
                                    }

                                }
                                else if (field.Value.DataValue.ToString().Contains(".xaml")) {
                                    field.Value.DataValue = File.ReadAllText(GetExistingPath(Path.Combine(xamlPath, field.Value.DataValue.ToString())));
                                }
                                else {
                                    DateTime dt;
                                    // In this branch any value that DateTime.TryParse accepts is
                                    // turned into ticks, whatever its column type.
                                    if (DateTime.TryParse(field.Value.DataValue.ToString(), out dt)) {
                                        field.Value.DataValue = dt.Ticks.ToString();
                                    }
                                }

                                //BugFix where the SPC file attempts to save something to a 
                                if (field.Value.DataValue.ToString().Contains("Convert.ToInt64(item.ChangedFields.Count)")) {
                                    field.Value.DataValue = field.Value.DataValue.ToString().Replace("Convert.ToInt64(item.ChangedFields.Count)", "0");
                                }

                            }
                        }
                        catch (Exception ex) {
                            // A single bad field is logged and keeps its stored value, while the
                            // remaining fields are still processed.
                            logger.Error($"{rsEntity.Id}: Could not parse {field.Value} {ex.Message}, please manually resave this field and it should resolve itself", nameof(DeserializeJson));
                        }
                    }
                }
                return rsEntity;
            }
            catch (Exception ex) {
                logger.Error("Error occured during JSON Deserialization " + ex.Message, nameof(DeserializeJson));
                throw;
            }
        }



        /// <summary>
        /// Builds a file-ready RSEntity from a proxy item and writes the XAML, Python and non-empty
        /// XML fields to side files as a side effect. Only their file names go into the returned
        /// entity, which is keyed by the item's caption.
        /// </summary>
        public Dictionary<string, RSEntity> UnBoxRSItem(IRSProxyItem proxyItem) {
            try {
                //Convert from RSProperty bag to an entity and multiple FileDatas
                var metaEntity = proxyItem.MetaEntity;

                // CreateDate is set to the current time on every call, so each save writes a new
                // value.
                var rsEntity = new RSEntity() {
                    Id = proxyItem.ID,
                    BaseTypeId = proxyItem.BaseTypeID,
                    EntityTypeId = proxyItem.EntityTypeID,
                    Disabled = proxyItem.Disabled,
                    Source = proxyItem.DataSource,
                    CreateDate = DateTime.Now,
                    FieldData = new Dictionary<Guid, RSField>()
                };

                foreach (var metaField in metaEntity.Columns) {

                    // Reads the column through emptyTypes, not through metaEntity.Columns, so
                    // emptyTypes must contain this type or a KeyNotFoundException is thrown.
                    var fieldDef = GetMetaColumn(metaEntity.ID, metaField.Key);
                    string propertyname = TypeHelper.RemoveIllegalChars(fieldDef.Caption);
                    dynamic propertyValue = null;

                    if (fieldDef.IsReference) {
                        var referenceIds = new List<Guid>();
                        // Calculated reference fields are stored as an empty list. Many-references
                        // collect the IDs of all items, and single references store at most one
                        // ID.
                        if(!fieldDef.IsCalculated)
                        {
                            var reference = proxyItem.GetReferenceInfo(propertyname);
                            if (fieldDef.ManyReference) {
                                foreach (IRSProxyItem rsreferencedItem in reference.Items) {
                                    referenceIds.Add(rsreferencedItem.ID);
                                }
                            }
                            else {
                                var rsReferencedItem = reference.Item;
                                if (rsReferencedItem != null) {
                                    referenceIds.Add(rsReferencedItem.ID);
                                }
                            }
                        }
                        propertyValue = referenceIds;
                    }
                    //Ignore action fields, they do nothing in the system only data fields.
                    //Other fields Xaml, XmlString etc are all loaded into the data field 
                    //correctly, this is a direct copy of the data sent by the server.
                    else if (fieldDef.IsAction || fieldDef.IsWorkFlow || fieldDef.IsCalculated) {
                        // Action, workflow and calculated fields are stored as empty strings, so
                        // their values never reach the file.
                        propertyValue = "";
                    }
                    else {
                        //Save field data of xaml and python scripts into seperate files,Type:"RefId_ColumnType_Code.py"
                        //With part: 
                        //"47535b94-666d-47c6-baf6-25deba3861df_85baba06-1bac-4e38-bdba-754e002a7be2_Part_Code.py"
                        //Without part: 
                        //"47535b94-666d-47c6-baf6-25deba3861df_85baba06-1bac-4e38-bdba-754e002a7be2_Part_Code_NoPart.py" 

                        var pathEnd = GetPathEnding(proxyItem);
                        // For an item without parts whose type is not excluded, this gives
                        // "{id}_{fieldId}_NoPart". The XAML branch then appends ".xaml", and the
                        // Python branch appends "_Code.py".
                        string propertyIdName = proxyItem.ID + "_" + metaField.Value.ID + pathEnd;

                        if (metaField.Value.DataType == RSEntityTypes.RSXAMLString) {
                            propertyValue = propertyIdName + ".xaml";
                            // The side file's name goes into the JSON and the XAML text goes into
                            // the side file. SaveDataToFile also removes the other naming variant
                            // of that side file.
                            SaveDataToFile(TypeHelper.GetProperty(proxyItem, propertyname).ToString(), Path.Combine(xamlPath, propertyValue.ToString()));
                        }
                        //Save field data of xaml and python scripts into seperate files,Type:"RefId_ColumnType_Code.py"
                        //With part: 
                        //"47535b94-666d-47c6-baf6-25deba3861df_85baba06-1bac-4e38-bdba-754e002a7be2_Part_Code.py"
                        //Without part: 
                        //"47535b94-666d-47c6-baf6-25deba3861df_85baba06-1bac-4e38-bdba-754e002a7be2_Part_Code_NoPart.py"
                        else if (metaField.Value.DataType == RSEntityTypes.RSPythonString) {
                            propertyValue = propertyIdName + "_Code.py";
                            SaveDataToFile(TypeHelper.GetProperty(proxyItem, propertyname).ToString(), Path.Combine(pythonPath, propertyValue.ToString()));
                        }
                        else if (metaField.Value.DataType == RSEntityTypes.RSLocalizedString) { 
                            // Only the Value of an RSLocalizedString is kept; any other value is
                            // stored as null.
                            propertyValue = (TypeHelper.GetProperty(proxyItem, propertyname) is RSLocalizedString localizedString) ? localizedString.Value : null;
                        }
                        else if (metaField.Value.DataType == RSEntityTypes.RSWorkflowXmlString)
                        {
                            // The file name is stored even when no file is written.
                            // DeserializeJson then cannot find the file and turns the value into
                            // an empty string.
                            propertyValue = propertyIdName + ".xml";
                            string data = TypeHelper.GetProperty(proxyItem, propertyname).ToString();
                            if (data.Length != 0)
                            {
                                try
                                {
                                    // The XML is parsed before writing, so invalid XML is logged
                                    // with its full text and rethrown; valid XML is written in the
                                    // indented form that XDocument.ToString produces.
                                    var doc = XDocument.Parse(data);
                                    SaveDataToFile(doc.ToString(), Path.Combine(xmlPath, propertyValue.ToString()));
                                }
                                catch(Exception e)
                                {
                                    logger.Error("Failed to save xml to file " + data, e, nameof(MasterStorage));
                                    throw;
                                }
                            }
                        }
                        else {
                            propertyValue = TypeHelper.GetProperty(proxyItem, propertyname);

                        }
                    }

                    // Every column of the meta-entity gets an entry, keyed by the column key and
                    // holding the value chosen above.
                    rsEntity.FieldData.Add(metaField.Key, new RSField() {
                        DataValue = propertyValue,
                        FieldDefinitionId = metaField.Key,
                        FieldCaption = metaField.Value.Caption
                    });
                }
                return new Dictionary<string, RSEntity>() { { proxyItem.Caption, rsEntity } };
            }
            catch (Exception ex) {
                logger.Error("Failed to unbox RSItem " + ex.Message, nameof(UnBoxRSItem));
                throw;
            }
        }

        /// <summary>
        /// Returns "" when the item has parts or its type is in excludedNoParts, and "_NoPart"
        /// otherwise. The argument is dynamic because Parts is read at run time.
        /// </summary>
        private string GetPathEnding(dynamic item) {
            if (item.Parts.Count > 0) {
                return "";
            }
            if (excludedNoParts.Contains(item.EntityTypeID)) {
                return "";
            }
            return noPart;
        }

        /// <summary>
        /// Writes pending model changes to disk. Changes that carry a NewEntity are treated as
        /// creations or deletions, and the others as field edits. A null or empty list returns
        /// before emptyTypes is touched.
        /// </summary>
        public void SaveNotSentChanges(List<ChangeBase> changes) {
            try {
                if (changes == null || changes.Count == 0) {
                    return;
                }
                // Refreshed before the loop because UnBoxRSItem, which runs under UpdateJson and
                // the save branch, looks up columns through emptyTypes.
                emptyTypes = Environment.Current.Model.EmptyTypes;
                foreach (var change in changes) {
                    //New entity handling.
                    if (change.NewEntity != null) {
                        var item = Environment.Current.Model.GetItem(change.NewEntity.Id);
                        // If the entity is no longer in the model, it counts as deleted. Its side
                        // files are removed and the items it referenced are rewritten, and both
                        // steps read its JSON, so DeleteFile must come last.
                        if (item == null) {
                            DeleteConnectedFiles(change); //Python scripts, XAML, etc
                            UpdateReferences(change); //Update the Json file of all entities referencing this (Else you wont have any bi drectional references due to multiple versions of referenced entity)
                            DeleteFile(entitiesPath, change.NewEntity.EntityTypeId.ToString(), change.NewEntity.Id.ToString());
                        }
                        else {
                            CreateRSEntityFolders(item);
                            // Saves the current state of the entity, then rewrites each entity it
                            // references so that those files reflect the model's reference lists.
                            SaveDataToFile(SerializeJson(UnBoxRSItem(item)), GetPath(item));
                            UpdateReferences(change);
                        }
                    }

                    else {
                        //Save item changes, this checks if the changed entity is a definition entity
                        var item = Environment.Current.Model.GetItem(change.EntityInstanceID);
                        // Changes to banned fields and changes whose entity is gone from the model
                        // are skipped without writing anything.
                        if (!bannedFields.Contains(change.FieldID) && item != null) {
                            UpdateJson(item);
                        }
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("Failed to save a recent change " + ex.Message, nameof(SaveNotSentChanges));
                throw ex;
            }
        }


        /// <summary>
        /// Reads the changed entity's JSON in raw form and calls UpdateJson for every referenced
        /// entity that still exists in the model. Errors are only logged, so a missing entity file
        /// leaves the references untouched.
        /// </summary>
        private void UpdateReferences(ChangeBase change) {
            try {
                var filePath = Directory.GetFiles(Directory.GetDirectories(entitiesPath, change.NewEntity.EntityTypeId + "*").FirstOrDefault(), change.NewEntity.Id + "*").FirstOrDefault();

                var fieldData = LoadFileData(filePath, delete: true);

                foreach (var field in fieldData.FieldData) {
                    if (field.Value.DataValue is List<Guid> referenceList) {
                        foreach (var item in referenceList) {
                            var findItem = Environment.Current.Model.GetItem(item);
                            if (findItem != null) {
                                UpdateJson(findItem);
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("Failed to update connected files (references) " + ex.Message, nameof(UpdateReferences));
            }
        }

        /// <summary>
        /// Builds "{entitiesPath}\\{typeId}_{caption}\\{id}{suffix}", the same path that
        /// SaveAllFileData writes; the file name has no extension.
        /// </summary>
        private string GetPath(IRSProxyItem item) {
            return Path.Combine(entitiesPath, item.EntityTypeID + "_" + TypeHelper.RemoveIllegalChars(item.MetaEntity.Caption), item.ID + GetPathEnding(item));
        }


        /// <summary>
        /// Merges the model's current state of an item into its existing JSON file and saves it.
        /// Fields present only in the file are kept, and changed values are copied from the model.
        /// </summary>
        public void UpdateJson(IRSProxyItem item) {
            if (item.EntityTypeID == RSEntityTypes.RSEntityDefinition) {
                //Check if the entityDefnition has changed name and update the directory path name accordingly
                var directory = Directory.GetDirectories(entitiesPath).Where(x => x.Contains(item.ID.ToString().ToLower())).FirstOrDefault();
                var correctDirectoryPath = Path.Combine(entitiesPath, item.ID.ToString().ToLower() + "_" + TypeHelper.RemoveIllegalChars(item.Caption));

                if (directory != null && directory != correctDirectoryPath) {
                    Directory.Move(directory, correctDirectoryPath);
                }
                dynamic definitionItem = item;
                if (definitionItem.BaseType == null) {
                    // A definition with no base type gets itself as its base type before it is
                    // saved.
                    definitionItem.BaseType = definitionItem; //Client side update, force this to PREVENT ISSUE WITH COPY changing the ID of RSEntityDefinition 
                }
            }
            if (item.EntityTypeID == RSEntityTypes.RSFieldDefinition) {
                dynamic fieldDefinitionItem = item;
                if (fieldDefinitionItem.EndpointId == Guid.Empty) {
                    // An empty EndpointId is given a new random ID, which UnBoxRSItem below then
                    // writes to the file.
                    fieldDefinitionItem.EndpointId = Guid.NewGuid(); //Client side update, to prevent crash when EntityTypeID is changed when copied on RSEntity & RSFieldDefinition
                }
            }


            var path = GetPath(item);

            RSEntity fileModel = null;

            try {
                // LoadFileData may read the other naming variant through GetExistingPath. The save
                // below still writes to path, and SaveDataToFile deletes the variant that was
                // read.
                fileModel = LoadFileData(path, false);
            }
            catch {
                // Items that have no file yet are not created here; only existing files get
                // updated.
                logger.Warning($"Didn't update json of {item.ID} because we could not find the file on disk.", nameof(UpdateJson));
                return;
            }


            var updatedModel = UnBoxRSItem(item).Values.First();
            var fieldData = updatedModel.FieldData;

            //Keep all the field data that hasnt changed.
            foreach (var field in fieldData) {

                if (!bannedFields.Contains(field.Key)) {
                    if (!fileModel.FieldData.ContainsKey(field.Key)) {
                        fileModel.FieldData.Add(field.Key, field.Value);
                    }
                    else {

                        if (field.Value != null && field.Value.DataValue != null && field.Value.DataValue.GetType().IsGenericType && field.Value.DataValue.GetType().GetGenericTypeDefinition()
                            == typeof(List<>)) {

                            var fieldDataGuid = field.Value.DataValue as List<Guid>;
                            var priorModelGuidList = fileModel.FieldData[field.Key].DataValue as List<Guid> ?? new List<Guid>();
                            // A Guid list is replaced only when the symmetric difference is
                            // non-empty, so the order of the list alone never rewrites the field.
                            // For example, file [b,a] against model [a,b] stays as it is, while
                            // model [a,c] differs by {b,c} and is stored sorted.
                            if (fieldDataGuid.Except(priorModelGuidList).Union(priorModelGuidList.Except(fieldDataGuid)).Count() > 0) {
                                fileModel.FieldData[field.Key] = field.Value;
                                fileModel.FieldData[field.Key].DataValue =
                                    fieldDataGuid.OrderBy(x => x).ToList(); //Sort to not create conflicts when saving after multiple actions (Splitting, and then Merging entity.)
                            }
                        }
                        else {
                            // Values that are not lists always take the model's value.
                            fileModel.FieldData[field.Key].DataValue = field.Value.DataValue;
                        }
                    }
                }
                //Update these fields to equal unusable information since we use them to upload and sync the data
                else {
                    // Banned fields are written as an empty list or an empty string depending on
                    // the model value's type. The indexer expects the field to exist in the file
                    // model, which DeserializeJson ensures for columns of cached types.
                    if (field.Value != null && field.Value.DataValue != null && field.Value.DataValue.GetType().IsGenericType && field.Value.DataValue.GetType().GetGenericTypeDefinition()
                   == typeof(List<>)) {
                        fileModel.FieldData[field.Key].DataValue = new List<Guid>();
                    }
                    else {
                        fileModel.FieldData[field.Key].DataValue = string.Empty;
                    }
                }
            }
            // The file is keyed by the current caption, so a renamed item also gets its new
            // caption in the JSON.
            var serializedModel = SerializeJson(new Dictionary<string, RSEntity>() { { item.Caption, fileModel } });

            SaveDataToFile(serializedModel, path);
        }
        #endregion

        #region Definition cache
        public RSMetaField GetMetaColumn(Guid entityTypeID, Guid columnID) {
            // Throws KeyNotFoundException when either the type or the column is missing, including
            // before emptyTypes has been replaced from the model.
            return emptyTypes[entityTypeID].Columns[columnID];
        }

        #endregion

        #region Interface methods

        #region ILocalStorage
        #region Methods that are basically useless in the sense of 
        /// <summary>
        /// Always returns a new empty list, so this storage never reports changes that were not
        /// saved.
        /// </summary>
        public List<ChangeBase> LoadNotSaveChanges() {
            return new List<ChangeBase>();
        }

        /// <summary>
        /// Returns default settings each time, and SaveSettings discards the settings it is given,
        /// so nothing persists between calls.
        /// </summary>
        public SyncronizationSettings LoadSettings() {
            return new SyncronizationSettings();
        }

        public void SaveSettings(SyncronizationSettings settings) {

        }

        #endregion
        public void Dispose() {
            //Useless but have to implement the IDispose interface.
        }

        /// <summary>
        /// Returns the repository root itself, not the "\\Definition" folder that holds the data.
        /// </summary>
        public string GetRepositoryPath() {
            return fileRepositoryPath;
        }

        public void SaveNewEntities(List<RSEntity> entities) {
            //Do absolutely nothing here since we use proxyItems instead, this method is abit useless.
            //Do not need to save anything here, we have everything in MasterStorage save since last loading from file system.
        }


        /// <summary>
        /// Leaves the disk untouched. In this class, entity JSON files are written only by
        /// SaveAllFileData, SaveNotSentChanges and UpdateJson.
        /// </summary>
        public void SaveChangedEntities(List<RSEntity> entities) {
        }

        public void SaveDefinitions(List<RSMetaEntity> definitions) {
            //This does nothing for local save since we still have the versions of the fields with mini suffix for definitions saved to 
            //Definition.xlsx file.
        }

        /// <summary>
        /// Does nothing; deletions reach the disk through SaveNotSentChanges when the entity is no
        /// longer in the model.
        /// </summary>
        public void Remove(dynamic dataItem) {
        }

        public void ClearDefinitionModel() {
            //Not used in file latest storage.
        }

        public void ClearDataModel() {
            //Not used in file latest storage.
        }

        #endregion

        #endregion

        #endregion

        #region Private methods
        /// <summary>
        /// These five types always have files without the "_NoPart" suffix, whether or not the item
        /// has parts.
        /// </summary>
        private void PopulateExcludedNoParts()
        {
            excludedNoParts.Add(RSEntityTypes.RSUser);
            excludedNoParts.Add(RSEntityTypes.RSUserGroup);
            excludedNoParts.Add(RSEntityTypes.RSPart);
            excludedNoParts.Add(RSEntityTypes.RSPackage);
            excludedNoParts.Add(RSEntityTypes.RSProduct);
        }

        /// <summary>
        /// The set is read by SaveNotSentChanges and UpdateJson; adding an ID here makes that field
        /// keep only an empty value in the files.
        /// </summary>
        private void PopulateBannedFields() {
            //Banned fields, not sending these fields since they are automatically set by the server 
            //And would only clutter up the logs.

            //LastKnownExecutionDate field
            bannedFields.Add(RSEntityTypes.RSLastKnownEcexutionDate);

            //LastExecuted field
            bannedFields.Add(RSEntityTypes.RSLastExecuted);

            //Hash field
            bannedFields.Add(RSEntityTypes.RSHash);


            //CreatedByID field 
            bannedFields.Add(new Guid("4530c12e-37cb-4d25-9206-ebd58210a902"));
            //Readonly fields, only used to monitor program status
            //DATASTATUS FIELD
            bannedFields.Add(new Guid("B6E409B9-DA05-45FF-8AC4-88AB26D92505"));
            //COMPUTERNAME FIELD
            bannedFields.Add(new Guid("AA8219E5-33D8-43DE-94F6-62D981D43BCA"));
            //DATASTATUSCHANGED FIELD
            bannedFields.Add(new Guid("11AC1EB2-48CC-4289-B643-6CB3C5CCF087"));
            //LASTBACKUPDATE FIELD
            bannedFields.Add(new Guid("A5EE25B8-308E-4A43-8403-5B146B5267EF"));
            //MLDATASTATUSCHANGED FIELD
            bannedFields.Add(new Guid("951FECC9-7517-48F1-AD51-06761BF382F6"));
        }

        /// <summary>
        /// Most of these are value and helper types. They are removed from LoadDefinitions, and
        /// they are removed from LoadEntities unless they are entity definitions.
        /// </summary>
        private void PopulateExcludedDataTypes() {
            //model objects
            excludedDataTypes.Add(RSEntityTypes.RSString);
            excludedDataTypes.Add(RSEntityTypes.RSBool);
            excludedDataTypes.Add(RSEntityTypes.RSDouble);
            excludedDataTypes.Add(RSEntityTypes.RSLong);
            excludedDataTypes.Add(RSEntityTypes.RSInt);
            excludedDataTypes.Add(RSEntityTypes.RSDateTime);
            excludedDataTypes.Add(RSEntityTypes.RSObject);
            excludedDataTypes.Add(RSEntityTypes.RSExpression);
            excludedDataTypes.Add(RSEntityTypes.RSDynamic);
            excludedDataTypes.Add(RSEntityTypes.RSHTMLString);
            excludedDataTypes.Add(RSEntityTypes.RSXAMLString);

            excludedDataTypes.Add(RSEntityTypes.RSPathString);

            excludedDataTypes.Add(RSEntityTypes.RSHtmlLink);
            excludedDataTypes.Add(RSEntityTypes.RSColor);

            excludedDataTypes.Add(RSEntityTypes.RSGuid);

            excludedDataTypes.Add(RSEntityTypes.RSWorkflowXmlString);
            excludedDataTypes.Add(RSEntityTypes.RSPythonString);

            excludedDataTypes.Add(RSEntityTypes.RSObservableCollection);

            excludedDataTypes.Add(RSEntityTypes.RSVoid);

            excludedDataTypes.Add(RSEntityTypes.RSLocalizedString);

            excludedDataTypes.Add(RSEntityTypes.RSDuration);
            excludedDataTypes.Add(RSEntityTypes.RSDimensionInterval);

            excludedDataTypes.Add(RSEntityTypes.RSViewModelProxyItem);
            excludedDataTypes.Add(RSEntityTypes.RSEventProxyItem);
            
            excludedDataTypes.Add(RSEntityTypes.RSStopItemCollection);

            excludedDataTypes.Add(RSEntityTypes.RSAddress);

            excludedDataTypes.Add(RSEntityTypes.RSOEEDataItem);
        }

        /// <summary>
        /// Turns the relative suffixes into absolute paths; for example, root "R" gives
        /// "R\\Definition\\RSEntities". It must run exactly once, because a second call would
        /// prefix the paths again.
        /// </summary>
        private void UpdatePaths() {
            entitiesPath = this.fileRepositoryPath + masterFolder + entitiesPath;
            pythonPath = this.fileRepositoryPath + masterFolder + pythonPath;
            xamlPath = this.fileRepositoryPath + masterFolder + xamlPath;
            xmlPath = this.fileRepositoryPath + masterFolder + xmlPath;
        }

        /// <summary>
        /// Creates the "\\Definition" folder and its four subfolders under the root.
        /// Directory.CreateDirectory does nothing for a folder that already exists and also creates
        /// missing parent folders.
        /// </summary>
        private void CreateDirectories() {
            //Create master folder if it does not exist.
            var directories = Directory.GetDirectories(fileRepositoryPath);
            if (!directories.Contains(masterFolder)) {
                Directory.CreateDirectory(fileRepositoryPath + masterFolder);
            }

            if (!directories.Contains(masterFolder + pythonPath)) {
                Directory.CreateDirectory(fileRepositoryPath + masterFolder + pythonPath);
            }

            if (!directories.Contains(masterFolder + xamlPath)) {
                Directory.CreateDirectory(fileRepositoryPath + masterFolder + xamlPath);
            }

            if (!directories.Contains(masterFolder + xmlPath)) {
                Directory.CreateDirectory(fileRepositoryPath + masterFolder + xmlPath);
            }

            if (!directories.Contains(masterFolder + entitiesPath)) {
                Directory.CreateDirectory(fileRepositoryPath + masterFolder + entitiesPath);
            }
        }
        #endregion
    }
}
