/*
 * Keeps a model of entity definitions, field definitions, entity instances and field values in SQL
 * Server through an Entity Framework context, and loads it back. InitializeComponent must run
 * first, because it fills the connection, logging and batch-size fields that ConnectionString, Log
 * and the paged loader read later. Reads go through retry loops that call private Retrieve methods
 * until one succeeds. Writes split incoming values into reference, short-string and long-string
 * groups and stage inserts, updates and removals on one context before a single SaveChanges.
 * Deletions of instances run as raw SQL. AddedReferences is shared between SaveDataItems and
 * SaveFieldValuesReference for the length of one chunk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Library.Data.Definition;
using Library.Data;
using System.Diagnostics;
using System.Data.Entity;
using DataRepositoryShared;
using DataRepositoryShared.Data;
using System.Data.Entity.Core.Objects;
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using System.Data.Entity.Infrastructure;
using System.Data;

namespace Component.RSDataManager
{
    /// <summary>
    /// Instances come from Clone with every field at its initializer. InitializeComponent has to be
    /// called before any data method, since _log is null until then and each method that logs would
    /// throw a NullReferenceException.
    /// </summary>
    public class DataManager : IDataManager, IComponent
    {
        private ISystemManager _system;
        /// <summary>
        /// Assigned from system.Log in InitializeComponent. Every Log call writes through it.
        /// </summary>
        private ALNEVIO.RSProduction.Framework.Infrastructure.ILog _log;
        // Runtime configurable batch size for long string field operations (default 25,000).
        // Increase on large-memory servers to reduce the number of SQL queries during startup load.
        // Decrease on constrained environments to lower memory pressure per batch.
        private const int LONG_STRING_DEFAULT_BATCH_SIZE = 25000;

        // SQL Authentication Configuration
        // Default values are false for backward compatibility
        private const bool INTEGRATED_SECURITY_DEFAULT_VALUE = false;
        private const bool ENCRYPT_DEFAULT_VALUE = false;
        private const bool TRUST_SERVER_CERTIFICATE_DEFAULT_VALUE = false;

        // Component Settings GUIDs - Long String Batch Size
        private const string DEFAULT_BATCH_SIZE_SETTING_ID = "407933cd-e6fb-4a2f-a657-cf11f45e43be";

        // Component Settings GUIDs - SQL Authentication
        private const string INTEGRATED_SECURITY_SETTING_ID = "a34ab351-f8e6-4ebe-9005-6f9a65b9c535";
        /// <summary>
        /// Each of these Ids is used twice: once to build the default setting in
        /// GetDefaultComponentSettings and once to look the stored value up in InitializeComponent.
        /// Changing one here changes which stored setting is read.
        /// </summary>
        private const string ENCRYPT_SETTING_ID = "c8f3a1b2-4d5e-6f70-8192-a3b4c5d6e7f8";
        private const string TRUST_SERVER_CERTIFICATE_SETTING_ID = "d9e4b2c3-5e6f-7081-92a3-b4c5d6e7f809";

        // Store SQL Authentication settings
        private bool _dbUseIntegratedSecurity = false;
        /// <summary>
        /// When true, each of these flags appends one keyword to the provider connection string.
        /// When false, nothing is appended and the provider's own default applies.
        /// </summary>
        private bool _dbEncrypt = false;
        private bool _dbTrustServerCertificate = false;

        private long InstallationID;
        /// <summary>
        /// A new Guid is built from the same literal on each get, so the value never varies. It is
        /// stamped as Source on every definition and data item this class returns, and as
        /// ComponentID on each default setting.
        /// </summary>
        public Guid ComponentId
        {
            get { return new Guid("e937d245-1472-444c-aea6-61f57f528a99"); }
        }
        public string ComponentCaption
        {
            get { return "RSDataManager"; }
        }
        public string ComponentDescription
        {
            get { return ""; }
        }


        /// <summary>
        /// Returns eight settings. The four connection values start empty, the three flags are
        /// formatted from their false defaults, and the batch size is formatted from
        /// LONG_STRING_DEFAULT_BATCH_SIZE. InitializeComponent matches settings by Id, not by
        /// SettingName, so these Ids must stay in step with the lookups there.
        /// </summary>
        public List<ComponentSetting> GetDefaultComponentSettings()
        {
            return new List<Library.Data.ComponentSetting>()
            {
                new ComponentSetting() { ComponentID = ComponentId, Id=new Guid("793af8e5-b816-4241-96d0-e696db6a2412"), SettingName="dbUserName", Value=""},
                new ComponentSetting() { ComponentID = ComponentId, Id=new Guid("8c9ac8cb-23dd-4355-be0f-a563716e6803"), SettingName="dbPassword", Value=""},
                new ComponentSetting() { ComponentID = ComponentId, Id=new Guid("5a23d8ce-02aa-4840-b0e7-d91985f32394"), SettingName="dbSQLServerURL", Value=""},
                new ComponentSetting() { ComponentID = ComponentId, Id=new Guid("2fbd6268-a787-423b-80bc-baa28d2d41a7"), SettingName="dbDatabaseName", Value=""},
                new ComponentSetting() { ComponentID = ComponentId, Id=new Guid(INTEGRATED_SECURITY_SETTING_ID), SettingName="dbUseIntegratedSecurity", Value=string.Format("{0}", INTEGRATED_SECURITY_DEFAULT_VALUE)},
                new ComponentSetting() { ComponentID = ComponentId, Id=new Guid(ENCRYPT_SETTING_ID), SettingName="dbEncrypt", Value=string.Format("{0}", ENCRYPT_DEFAULT_VALUE)},
                new ComponentSetting() { ComponentID = ComponentId, Id=new Guid(TRUST_SERVER_CERTIFICATE_SETTING_ID), SettingName="dbTrustServerCertificate", Value=string.Format("{0}", TRUST_SERVER_CERTIFICATE_DEFAULT_VALUE)},
                new ComponentSetting() { ComponentID = ComponentId, Id=new Guid(DEFAULT_BATCH_SIZE_SETTING_ID), SettingName="LongStringBatchSize", Value=string.Format("{0}", LONG_STRING_DEFAULT_BATCH_SIZE)}
            };
        }
        /// <summary>
        /// A setting that is missing yields null from FirstOrDefault, which becomes "" for the
        /// connection strings or the formatted default for flags. A flag that bool.TryParse cannot
        /// read becomes false. Integrated security is forced on when both user name and password
        /// are empty, even if its setting says "False". For the batch size, "abc" fails to parse
        /// and "0" or "-5" fail the positive check, and either way 25000 is used.
        /// </summary>
        public void InitializeComponent(ISystemManager system, List<ComponentSetting> settings, long InstallationID)
        {
            _system = system;
            this.InstallationID = InstallationID;
            _log = system.Log;

            dbUserName = settings.Where(x => x.Id == new Guid("793af8e5-b816-4241-96d0-e696db6a2412")).Select(x => x.Value).FirstOrDefault() ?? "";
            dbPassword = settings.Where(x => x.Id == new Guid("8c9ac8cb-23dd-4355-be0f-a563716e6803")).Select(x => x.Value).FirstOrDefault() ?? "";
            dbSQLServerURL = settings.Where(x => x.Id == new Guid("5a23d8ce-02aa-4840-b0e7-d91985f32394")).Select(x => x.Value).FirstOrDefault() ?? "";
            dbDatabaseName = settings.Where(x => x.Id == new Guid("2fbd6268-a787-423b-80bc-baa28d2d41a7")).Select(x => x.Value).FirstOrDefault() ?? "";

            // Initialize SQL Authentication settings
            bool usedSettingValue;
            bool.TryParse(settings.Where(x => x.Id == new Guid(INTEGRATED_SECURITY_SETTING_ID)).Select(x => x.Value).FirstOrDefault() ?? string.Format("{0}", INTEGRATED_SECURITY_DEFAULT_VALUE), out usedSettingValue);
            _dbUseIntegratedSecurity = (string.IsNullOrEmpty(dbUserName) && string.IsNullOrEmpty(dbPassword)) || usedSettingValue;

            bool encryptValue;
            bool.TryParse(settings.Where(x => x.Id == new Guid(ENCRYPT_SETTING_ID)).Select(x => x.Value).FirstOrDefault() ?? string.Format("{0}", ENCRYPT_DEFAULT_VALUE), out encryptValue);
            _dbEncrypt = encryptValue;

            bool trustCertValue;
            bool.TryParse(settings.Where(x => x.Id == new Guid(TRUST_SERVER_CERTIFICATE_SETTING_ID)).Select(x => x.Value).FirstOrDefault() ?? string.Format("{0}", TRUST_SERVER_CERTIFICATE_DEFAULT_VALUE), out trustCertValue);
            _dbTrustServerCertificate = trustCertValue;

            int batchSize = LONG_STRING_DEFAULT_BATCH_SIZE;
            if (!int.TryParse(settings.Where(x => x.Id == new Guid(DEFAULT_BATCH_SIZE_SETTING_ID)).Select(x => x.Value).FirstOrDefault() ?? string.Format("{0}", LONG_STRING_DEFAULT_BATCH_SIZE), out batchSize) || batchSize <= 0)
            {
                batchSize = LONG_STRING_DEFAULT_BATCH_SIZE;
            }
            _longStringBatchSize = batchSize;
        }

        /// <summary>
        /// The clone shares no state with this instance. Its settings, log and caches are fresh, so
        /// InitializeComponent must be called on it before use.
        /// </summary>
        public IComponent Clone()
        {
            return new DataManager();
        }


        /// <summary>
        /// Rebuilt on every access from the fields InitializeComponent set. The SQL Server string
        /// is wrapped in an Entity Framework connection string that points at the embedded
        /// dbRSSystem model resources.
        /// </summary>
        private String ConnectionString
        {
            get
            {
                string connectionString;
                
                // The integrated branch sends no user name or password. The other branch passes
                // the password through SqlConnectionStringBuilder, so it comes out as a properly
                // quoted "Password=..." pair. Both branches end with
                // MultipleActiveResultSets=True.
                if (_dbUseIntegratedSecurity)
                {
                    // Use Integrated Security (Windows Authentication)
                    connectionString = "Data Source=" + dbSQLServerURL + ";Initial Catalog=" + dbDatabaseName + ";Integrated Security=True;Persist Security Info=True;MultipleActiveResultSets=True";
                }
                else
                {
                    // Use SQL Authentication with username and password
                    connectionString = "Data Source=" + dbSQLServerURL + ";Initial Catalog=" + dbDatabaseName + ";Persist Security Info=True;User ID=" + dbUserName + ";" + new System.Data.SqlClient.SqlConnectionStringBuilder { Password = dbPassword ?? "" }.ConnectionString + ";MultipleActiveResultSets=True";
                }
                
                // Add optional settings
                if (_dbEncrypt)
                {
                    // The leading semicolon separates this keyword from the last pair of the base
                    // string, which has none at its end.
                    connectionString += ";Encrypt=True";
                }
                
                if (_dbTrustServerCertificate)
                {
                    connectionString += ";TrustServerCertificate=True";
                }

                // EntityConnectionStringBuilder quotes the provider string as a whole, so the
                // semicolons inside it stay part of the provider connection string.
                return new System.Data.Entity.Core.EntityClient.EntityConnectionStringBuilder { Metadata = "res://*/dbRSSystem.csdl|res://*/dbRSSystem.ssdl|res://*/dbRSSystem.msl", Provider = "System.Data.SqlClient", ProviderConnectionString = connectionString }.ConnectionString;
            }
        }

        /// <summary>
        /// Every entry carries ComponentCaption as its source. Level defaults to Information.
        /// </summary>
        private void Log(string message, ALNEVIO.RSProduction.Framework.Infrastructure.LogItemType logLevel = ALNEVIO.RSProduction.Framework.Infrastructure.LogItemType.Information)
        {
            _log.Write(logLevel, message, ComponentCaption);
        }

        /// <summary>
        /// Runs one batch of seven DELETE statements at once through ExecuteSqlCommand, outside the
        /// context's change tracking. Reference rows are removed where the instance is the owner
        /// and where it is the target. Every value table is cleared before the instance rows. The
        /// empty check matters, because an empty list would produce "IN ()", which SQL Server
        /// rejects.
        /// </summary>
        private void DeleteEntities(IList<Guid> entitiesToDelete, dbRSSystemEntities entities)
        {
            if (entitiesToDelete.Count() > 0)
            {
                Log("Deleting entities", ALNEVIO.RSProduction.Framework.Infrastructure.LogItemType.Trace);

                // Each Guid is wrapped in single quotes and comma-joined, e.g. two ids give
                // "'id1','id2'", which is pasted into every IN clause below.
                string ids = String.Join(",", entitiesToDelete.Select(x => "'" + x.ToString() + "'").ToList());

                // Value and reference rows for the ids go first and tblEntityInstances last, so
                // instance rows are only removed after the rows that point at them.
                string sql = @"DELETE FROM tblFieldValueReference
where entityInstanceId in (" + ids + @")

DELETE FROM tblFieldValueReference
where referenceInstanceId in (" + ids + @")

DELETE FROM tblFieldValuesDateTimeList
where entityInstanceId in (" + ids + @")

DELETE FROM tblFieldValuesNVarChar512
where entityInstanceId in (" + ids + @")

DELETE FROM tblFieldValuesNVarCharList
where entityInstanceId in (" + ids + @")

DELETE FROM tblFieldValuesNVarCharMax
where entityInstanceId in (" + ids + @")

DELETE FROM tblEntityInstances
where id in (" + ids + ")";

                entities.Database.ExecuteSqlCommand(sql);
            }
        }

        /// <summary>
        /// Loads all stored reference rows for the chunk in one query, then diffs each incoming
        /// field's target list against them. Each incoming DataValue must be a List&lt;Guid&gt;, or
        /// the cast in the loop throws. Entity ids and field ids are filtered separately, so the
        /// query can return rows for pairs that are not in the input. The per-reference Where in
        /// the loop narrows them to the exact pair.
        /// </summary>
        private void SaveFieldValuesReference(List<Library.Data.FieldData> fieldValuesReference, dbRSSystemEntities entities)
        {
            if (fieldValuesReference.Count > 0)
            {
                var entityIds = fieldValuesReference.Select(x => x.EntityId).ToList();
                var fieldIds = fieldValuesReference.Select(x => x.FieldDefinitionId).ToList();

                var prepEntityValues = new StringBuilder();
                // The first id is written bare and the rest with a ", " prefix, e.g. A and B give
                // "'A', 'B'". Indexing [0] depends on the Count > 0 guard above.
                prepEntityValues.AppendFormat("'{0}'", entityIds[0]);
                for (var i = 1; i < entityIds.Count; i++)
                {
                    prepEntityValues.AppendFormat(", '{0}'", entityIds[i]);
                }

                var prepFieldValues = new StringBuilder();
                prepFieldValues.AppendFormat("'{0}'", fieldIds[0]);
                for (var i = 1; i < fieldIds.Count; i++)
                {
                    prepFieldValues.AppendFormat(", '{0}'", fieldIds[i]);
                }

                // Reuse SQL formed above
                var sql = string.Format("SELECT * FROM tblFieldValueReference WHERE entityInstanceId IN ({0}) and fieldDefinitionId in ({1})", prepEntityValues, prepFieldValues);
                // Rows returned by Database.SqlQuery are not tracked by the context. That is why
                // removals below must Attach before Remove.
                var dbRefVals = entities.Database.SqlQuery<FieldValueReference>(sql).ToList();

                foreach (var reference in fieldValuesReference)
                {
                    var variousRefs = dbRefVals.Where(x =>
                        x.entityInstanceId == reference.EntityId && x.fieldDefinitionId == reference.FieldDefinitionId).ToList();

                    // Compares the stored targets with the incoming list and yields one change per
                    // target that was added or dropped. Targets present on both sides produce
                    // nothing.
                    foreach (var change in DetectChanges(variousRefs.Select(x => x.referenceInstanceId).ToList(), (List<Guid>)reference.DataValue))
                    {
                        // AddedReferences prevents the same entity, field and target link from
                        // being added twice within one chunk. It is cleared before each chunk is
                        // staged and after SaveChanges succeeds.
                        if (change.added && !AddedReferences.Any(x => x.entityInstanceId == reference.EntityId
                                                     && x.fieldDefinitionId == reference.FieldDefinitionId
                                                     && x.referenceInstanceId == change.RefID))
                        {
                            // Only reached for links not yet staged in this chunk, so a duplicate
                            // incoming field cannot insert the same link twice.
                            var newRef = new FieldValueReference()
                            {
                                fieldDefinitionId = reference.FieldDefinitionId,
                                entityInstanceId = reference.EntityId,
                                referenceInstanceId = change.RefID
                            };
                            AddedReferences.Add(newRef);
                            // Staged for insert; written at the SaveChanges in SaveDataItems.
                            entities.FieldValueReferences.Add(newRef);
                        }
                        else if (!change.added)
                        {
                            var currentRef = variousRefs.Where(x => x.referenceInstanceId == change.RefID).FirstOrDefault();
                            // The stored row is attached first because it came from SqlQuery
                            // untracked. Removing a detached entity would throw
                            // InvalidOperationException.
                            entities.FieldValueReferences.Attach(currentRef);
                            entities.FieldValueReferences.Remove(currentRef);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// One target Guid paired with whether it is to be added or removed. DetectChanges sets
        /// only RefID and added.
        /// </summary>
        class RelationshipChange
        {
            public Guid RefID;
            public bool added;
            public object refValue;
        }
        /// <summary>
        /// Targets common to both lists are dropped. Targets only in changed become added, and
        /// targets only in original become removed, with removed listed first. Example: original
        /// {A,B} and changed {B,C} share {B}, giving [A removed, C added]. Except yields distinct
        /// values, so a Guid repeated in either list appears at most once.
        /// </summary>
        private List<RelationshipChange> DetectChanges(List<Guid> original, List<Guid> changed)
        {
            var intersect = original.Intersect(changed);
            var added = changed.Except(intersect).Select(o => new RelationshipChange() { RefID = o, added = true });
            var removed = original.Except(intersect).Select(o => new RelationshipChange() { RefID = o, added = false });

            return (removed.Union(added)).ToList();
        }

        /// <summary>
        /// A field value lives in only one of the two text tables. A value now under 512 characters
        /// that was stored in the NVarCharMax table is removed there and written here. Existing
        /// short rows for the same entity and field are updated in place, and the rest are
        /// inserted. Non-string values go through SerializeHelper, and strings are stored as they
        /// are.
        /// </summary>
        private static void SaveShortStringValues(List<Library.Data.FieldData> fieldValuesShortString, dbRSSystemEntities entities)
        {
            if (fieldValuesShortString.Count > 0)
            {
                SerializeHelper serializer = new SerializeHelper();

                // Rows are fetched by entity id only. The composite joins below then match on
                // entity and field together.
                var dataIds = fieldValuesShortString.Select(x => x.EntityId).ToList();
                var prepValues = new StringBuilder();
                prepValues.AppendFormat("'{0}'", dataIds[0]);

                for (var i = 1; i < dataIds.Count; i++)
                {
                    prepValues.AppendFormat(", '{0}'", dataIds[i]);
                }

                // Reuse SQL formed above
                var sql = string.Format(@"SELECT * FROM tblFieldValuesNVarChar512 WHERE entityInstanceId IN ({0})", prepValues);
                // Both queries return untracked rows, so each is attached before it is removed or
                // changed.
                var legacyShorts = entities.Database.SqlQuery<dbFieldValuesNVarChar512>(sql).ToList();

                sql = string.Format(@"SELECT * FROM tblFieldValuesNVarCharMax WHERE entityInstanceId IN ({0})", prepValues);
                var legacyCrossedMaxs = entities.Database.SqlQuery<dbFieldValuesNVarCharMax>(sql).ToList();

                // The join key is an anonymous type of field id and entity id, and anonymous types
                // compare by value, so a row matches only when both ids are equal.
                var fieldValuesToRemove = fieldValuesShortString.Join(legacyCrossedMaxs,
                        f => new { fieldDefinitionId = f.FieldDefinitionId, entityInstanceId = f.EntityId },
                        n => new { fieldDefinitionId = n.fieldDefinitionId, entityInstanceId = n.entityInstanceId },
                        (f, n) => new { f = f, n = n })
                    .ToList();

                foreach (var removeX in fieldValuesToRemove)
                {
                    entities.dbFieldValuesNVarCharMaxs.Attach(removeX.n);
                    // Clears the long-table copy of a value that is now short, so a later load
                    // does not return two values for the same field.
                    entities.dbFieldValuesNVarCharMaxs.Remove(removeX.n);
                }

                // Pairs each input with the stored short row for the same entity and field. These
                // inputs become updates, and the others become inserts.
                var changedValues = fieldValuesShortString.Join(legacyShorts,
                        f => new { fieldDefinitionId = f.FieldDefinitionId, entityInstanceId = f.EntityId },
                        n => new { fieldDefinitionId = n.fieldDefinitionId, entityInstanceId = n.entityInstanceId },
                        (f, n) => new { f = f, n = n })
                    .ToList();

                // Switched off so the Add loop does not rescan all tracked entities on every call.
                entities.Configuration.AutoDetectChangesEnabled = false; //client side performance

                // Add brand new values
                fieldValuesShortString.Except(changedValues.Select(x => x.f))
                .Select(x => new dbFieldValuesNVarChar512()
                {
                    entityInstanceId = x.EntityId,
                    fieldDefinitionId = x.FieldDefinitionId,
                    value = x.DataValue is string ? (string)x.DataValue : serializer.SerializeObject(x.DataValue)
                })
                .GroupBy(x => new { entityInstanceId = x.entityInstanceId, fieldDefinitionId = x.fieldDefinitionId })
                .Select(x => x.FirstOrDefault()).ToList()
                .ForEach(x =>
                {
                    // Insert new fields
                    entities.dbFieldValuesNVarChar512s.Add(x);
                });

                // Turned back on before the updates, so SaveChanges runs change detection and sees
                // the value edits on the attached rows. With it off, those edits would not be
                // written.
                entities.Configuration.AutoDetectChangesEnabled = true;
                // Update existing values
                changedValues.ForEach(x =>
                {
                    entities.dbFieldValuesNVarChar512s.Attach(x.n);
                    // If two inputs match the same stored row, the same object is attached and
                    // assigned twice, and the later input's value is the one saved.
                    x.n.value = x.f.DataValue is string ? (string)x.f.DataValue : serializer.SerializeObject(x.f.DataValue);
                });
            }
        }

        /// <summary>
        /// Same flow as SaveShortStringValues with the two tables swapped. Values in the short
        /// table are removed, and values in the NVarCharMax table are updated or inserted. Unlike
        /// the short path, every value is serialized, including plain strings.
        /// </summary>
        private static void SaveLongStringValues(List<Library.Data.FieldData> fieldValuesLongString, dbRSSystemEntities entities)
        {
            if (fieldValuesLongString.Count > 0)
            {
                SerializeHelper serializer = new SerializeHelper();

                var dataIds = fieldValuesLongString.Select(x => x.EntityId).ToList();
                var prepValues = new StringBuilder();
                prepValues.AppendFormat("'{0}'", dataIds[0]);

                for (var i = 1; i < dataIds.Count; i++)
                {
                    prepValues.AppendFormat(", '{0}'", dataIds[i]);
                }

                // Re-using SQL formed above
                var sql = string.Format(@"SELECT * FROM tblFieldValuesNVarCharMax WHERE entityInstanceId IN ({0})", prepValues);
                var legacyMaxs = entities.Database.SqlQuery<dbFieldValuesNVarCharMax>(sql).ToList();

                sql = string.Format(@"SELECT * FROM tblFieldValuesNVarChar512 WHERE entityInstanceId IN ({0})", prepValues);
                var legacyCrossedShorts = entities.Database.SqlQuery<dbFieldValuesNVarChar512>(sql).ToList();

                var fieldValuesToRemove = fieldValuesLongString.Join(legacyCrossedShorts,
                        f => new { fieldDefinitionId = f.FieldDefinitionId, entityInstanceId = f.EntityId },
                        n => new { fieldDefinitionId = n.fieldDefinitionId, entityInstanceId = n.entityInstanceId },
                        (f, n) => new { f = f, n = n })
                    .ToList();

                foreach (var removeX in fieldValuesToRemove)
                {
                    // Clears the short-table copy of a value that has grown to 512 characters or
                    // more.
                    entities.dbFieldValuesNVarChar512s.Attach(removeX.n);
                    entities.dbFieldValuesNVarChar512s.Remove(removeX.n);
                }

                var changedValues = fieldValuesLongString.Join(legacyMaxs,
                        f => new { fieldDefinitionId = f.FieldDefinitionId, entityInstanceId = f.EntityId },
                        n => new { fieldDefinitionId = n.fieldDefinitionId, entityInstanceId = n.entityInstanceId },
                        (f, n) => new { f = f, n = n })
                    .ToList();

                entities.Configuration.AutoDetectChangesEnabled = false; //client side performance

                // Add brand new values
                fieldValuesLongString.Except(changedValues.Select(x => x.f))
                    .Select(x => new dbFieldValuesNVarCharMax()
                    {
                        entityInstanceId = x.EntityId,
                        fieldDefinitionId = x.FieldDefinitionId,
                        value = serializer.SerializeObject(x.DataValue)
                    })
                    .GroupBy(x => new { entityInstanceId = x.entityInstanceId, fieldDefinitionId = x.fieldDefinitionId })
                    .Select(x => x.FirstOrDefault())
                    .ToList().ForEach(x =>
                    {
                        // Insert new fields
                        entities.dbFieldValuesNVarCharMaxs.Add(x);
                    });

                // Re-enabled so SaveChanges detects the value edits made below on the attached
                // rows.
                entities.Configuration.AutoDetectChangesEnabled = true;

                // Update existing values
                changedValues.ForEach(x =>
                {
                    entities.dbFieldValuesNVarCharMaxs.Attach(x.n);
                    x.n.value = serializer.SerializeObject(x.f.DataValue);
                });
            }
        }

        /// <summary>
        /// Always false, meaning this component accepts writes.
        /// </summary>
        public bool ReadOnlyDataManager()
        {
            return false;
        }

        /// <summary>
        /// Retries RetrieveDefinitions with no upper limit, sleeping ten seconds between attempts,
        /// so the calling thread blocks for as long as the database is unreachable. The first ten
        /// failures are logged as Warning. From the eleventh failure on, tries is above 10 and each
        /// later failure is logged as Error.
        /// </summary>
        public List<Library.Data.Definition.BaseDefinition> GetDefinitions()
        {
            Log("Start retrieving definitions", ALNEVIO.RSProduction.Framework.Infrastructure.LogItemType.Debug);
            List<Library.Data.Definition.BaseDefinition> Definitions = new List<Library.Data.Definition.BaseDefinition>();
            var severity = ALNEVIO.RSProduction.Framework.Infrastructure.LogItemType.Warning;

            bool hasRetrieved = false;
            int tries = 0;
            while (!hasRetrieved)
            {
                try
                {
                    Definitions = RetrieveDefinitions();
                    hasRetrieved = true;
                }
                catch (Exception ex)
                {
                    tries += 1;
                    if (tries > 10)
                    {
                        severity = ALNEVIO.RSProduction.Framework.Infrastructure.LogItemType.Error;
                    }

                    Log("Failed on retrieving definitions. Check SQL-Availability or ConnectionString. Exception:\n" + ex.Message, severity);
                    System.Threading.Thread.Sleep(10000);
                }
            }
            Log("Done retrieving definitions", ALNEVIO.RSProduction.Framework.Infrastructure.LogItemType.Debug);
            return Definitions;
        }

        /// <summary>
        /// Entity definitions are projected first and field definitions appended after them, all
        /// tagged with this component as Source.
        /// </summary>
        private List<Library.Data.Definition.BaseDefinition> RetrieveDefinitions()
        {
            dbRSSystemEntities entities = new dbRSSystemEntities(ConnectionString);

            List<Library.Data.Definition.BaseDefinition> definitions = entities.dbEntityDefinitions.Select(e => new Library.Data.Definition.EntityDefinition()
            {
                Id = e.id,
                BaseTypeId = e.baseTypeId,
                Caption = e.caption,
                Disabled = e.disabled,
                Published = e.published,
                Source = this.ComponentId,
                IsReadOnly = e.isReadOnly,
                IsDimension = e.isDimension
            }).ToList<Library.Data.Definition.BaseDefinition>();

            // The database column position fills Order, and endPointId is returned as the
            // definition's EndPointId.
            definitions.AddRange(entities.dbFieldDefinitions.Select(f => new Library.Data.Definition.FieldDefinition()
            {
                Id = f.id,
                EndPointId = f.endPointId,
                EntityTypeId = f.entityTypeId,
                CalculationQuery = f.calculationQuery,
                Caption = f.caption,
                DestinationCaption = f.destinationCaption,
                AutoGenerateField = f.autoGenerateField,
                IsCaption = f.isCaption,
                ManyReference = f.isManyReference,
                ManyReferenceEndPoint = f.isManyReferenceEndPoint,
                DataTypeId = f.dataTypeId,
                IsCalculatedField = f.isCalculatedField,
                IsReference = f.isReference,
                IsRequired = f.isRequired,
                IsUnique = f.isUnique,
                Source = this.ComponentId,
                Published = f.published,
                Disabled = f.disabled,
                Category = f.Category,
                DefaultValue = f.defaultValue,
                GuiEditor = f.GuiEditor,
                IsReadOnly = f.isReadOnly,
                Description = f.description,
                ExecutionType = f.executionType,
                IsAction = f.isAction,
                IsWorkFlow = f.isWorkFlow,
                AutoGenerateFieldEndPoint = f.autoGenerateFieldEndPoint,
                Order = f.position,
            }).ToList<Library.Data.Definition.BaseDefinition>());

            return definitions;
        }


        /// <summary>
        /// Entity and field definitions are upserted by Id in one context and one SaveChanges. Rows
        /// found by Id are loaded through LINQ and so are tracked, and property assignments on them
        /// become UPDATEs. Missing ones are added. Definitions absent from the input are left
        /// untouched. The returned list holds the ChangeGuid of every input item, including ones of
        /// neither definition type.
        /// </summary>
        public List<Guid> SaveDefinitionItems(List<Library.Data.Definition.BaseDefinition> Definitions)
        {
            Log("Saving definitions to SQL-Server initiated");

            List<Library.Data.Definition.EntityDefinition> entityDefinitions = Definitions.OfType<Library.Data.Definition.EntityDefinition>().ToList();
            List<Library.Data.Definition.FieldDefinition> fieldDefinitions = Definitions.OfType<Library.Data.Definition.FieldDefinition>().ToList();

            dbRSSystemEntities entities = new dbRSSystemEntities(ConnectionString);

            // EntityDefinitions
            var entityDefinitionIds = entityDefinitions.Select(x => x.Id).ToList();
            List<dbEntityDefinition> dbExistingEntityDefinitions = entities.dbEntityDefinitions
                .Where(dbDefinitions => entityDefinitionIds.Contains(dbDefinitions.id)).ToList();

            // Pairs each input with its stored row by Id. The Except below then leaves the inputs
            // with no stored row, and those become inserts.
            var existingEntityDefinitions = entityDefinitions.Join(dbExistingEntityDefinitions,
                entityDefinition => entityDefinition.Id,
                db => db.id,
                (entityDefinition, db) => new
                {
                    dbDefinitions = db,
                    entityDefinition = entityDefinition
                }).ToList();

            // Add
            entityDefinitions.Except(existingEntityDefinitions.Select(x => x.entityDefinition))
                .Select(x => new dbEntityDefinition()
                {
                    id = x.Id,
                    caption = x.Caption,
                    baseTypeId = x.BaseTypeId,
                    disabled = x.Disabled,
                    published = x.Published,
                    isDimension = x.IsDimension,
                    isReadOnly = x.IsReadOnly
                }).ToList().ForEach(x =>
                {
                    // Insert new fields
                    entities.dbEntityDefinitions.Add(x);
                });

            // Update
            existingEntityDefinitions.ForEach(x =>
            {
                // Assigning fields on a tracked row is enough. SaveChanges detects the differences
                // and writes them.
                x.dbDefinitions.caption = x.entityDefinition.Caption;
                x.dbDefinitions.baseTypeId = x.entityDefinition.BaseTypeId;
                x.dbDefinitions.published = x.entityDefinition.Published;
                x.dbDefinitions.disabled = x.entityDefinition.Disabled;
                x.dbDefinitions.isDimension = x.entityDefinition.IsDimension;
                x.dbDefinitions.isReadOnly = x.entityDefinition.IsReadOnly;
            });

            // FieldDefinitions
            var fieldDefinitionIds = fieldDefinitions.Select(x => x.Id).ToList();
            List<dbFieldDefinition> dbExistingFieldDefinitions = entities.dbFieldDefinitions.
                Where(dbDefinition => fieldDefinitionIds.Contains(dbDefinition.id)).ToList();
            // Pairs each incoming field definition with its stored row by Id, as done for entity
            // definitions above.
            var existingFieldDefinitions =
                fieldDefinitions.Join(
                    dbExistingFieldDefinitions,
                    fieldDefinition => fieldDefinition.Id,
                    db => db.id,
                    (fieldDefinition, db) =>
                        new
                        {
                            dbDefinition = db,
                            fieldDefinition = fieldDefinition
                        }).ToList();

            // Add
            fieldDefinitions.Except(existingFieldDefinitions.Select(x => x.fieldDefinition))
                .Select(x => new dbFieldDefinition()
                {
                    id = x.Id,
                    autoGenerateField = x.AutoGenerateField,
                    calculationQuery = x.CalculationQuery,
                    caption = x.Caption,
                    dataTypeId = x.DataTypeId,
                    destinationCaption = x.DestinationCaption,
                    disabled = x.Disabled,
                    entityTypeId = x.EntityTypeId,
                    isCalculatedField = x.IsCalculatedField,
                    isCaption = x.IsCaption,
                    isReference = x.IsReference,
                    isRequired = x.IsRequired,
                    isUnique = x.IsUnique,
                    isManyReference = x.ManyReference,
                    isManyReferenceEndPoint = x.ManyReferenceEndPoint,
                    published = x.Published,
                    Category = x.Category,
                    defaultValue = x.DefaultValue,
                    GuiEditor = x.GuiEditor,
                    isReadOnly = x.IsReadOnly,
                    endPointId = Guid.NewGuid(),
                    description = x.Description,
                    executionType = x.ExecutionType,
                    isAction = x.IsAction,
                    isWorkFlow = x.IsWorkFlow,
                    autoGenerateFieldEndPoint = x.AutoGenerateFieldEndPoint,
                    position = x.Order
                }).ToList().ForEach(x =>
                {
                    // Insert new fields
                    entities.dbFieldDefinitions.Add(x);
                });

            // Update
            existingFieldDefinitions.ForEach(x =>
            {
                // endPointId is left out of this list, so the stored value survives every update.
                x.dbDefinition.autoGenerateField = x.fieldDefinition.AutoGenerateField;
                x.dbDefinition.calculationQuery = x.fieldDefinition.CalculationQuery;
                x.dbDefinition.caption = x.fieldDefinition.Caption;
                x.dbDefinition.dataTypeId = x.fieldDefinition.DataTypeId;
                x.dbDefinition.destinationCaption = x.fieldDefinition.DestinationCaption;
                x.dbDefinition.disabled = x.fieldDefinition.Disabled;
                x.dbDefinition.entityTypeId = x.fieldDefinition.EntityTypeId;
                x.dbDefinition.isCalculatedField = x.fieldDefinition.IsCalculatedField;
                x.dbDefinition.isCaption = x.fieldDefinition.IsCaption;
                x.dbDefinition.isManyReference = x.fieldDefinition.ManyReference;
                x.dbDefinition.isManyReferenceEndPoint = x.fieldDefinition.ManyReferenceEndPoint;
                x.dbDefinition.isReference = x.fieldDefinition.IsReference;
                x.dbDefinition.isRequired = x.fieldDefinition.IsRequired;
                x.dbDefinition.isUnique = x.fieldDefinition.IsUnique;
                x.dbDefinition.published = x.fieldDefinition.Published;
                x.dbDefinition.Category = x.fieldDefinition.Category;
                x.dbDefinition.defaultValue = x.fieldDefinition.DefaultValue;
                x.dbDefinition.GuiEditor = x.fieldDefinition.GuiEditor;
                x.dbDefinition.isReadOnly = x.fieldDefinition.IsReadOnly;
                x.dbDefinition.description = x.fieldDefinition.Description;
                x.dbDefinition.executionType = x.fieldDefinition.ExecutionType;
                x.dbDefinition.isAction = x.fieldDefinition.IsAction;
                x.dbDefinition.isWorkFlow = x.fieldDefinition.IsWorkFlow;
                x.dbDefinition.autoGenerateFieldEndPoint = x.fieldDefinition.AutoGenerateFieldEndPoint;
                x.dbDefinition.position = x.fieldDefinition.Order;
            });


            Log("Saving changes", ALNEVIO.RSProduction.Framework.Infrastructure.LogItemType.Information);
            // Inserts and updates for both definition kinds commit together here.
            entities.SaveChanges();
            Log("success");

            return Definitions.Select(x => x.ChangeGuid).ToList();
        }

        /// <summary>
        /// Retries RetrieveAllData with no upper limit, every ten seconds. Each failure is logged
        /// as Error without the exception text.
        /// </summary>
        public List<BaseData> GetAllDataItems()
        {
            Log("Start retrieving data", ALNEVIO.RSProduction.Framework.Infrastructure.LogItemType.Information);
            List<BaseData> datas = new List<BaseData>();
            bool hasRetrieved = false;
            while (!hasRetrieved)
            {
                try
                {
                    datas = RetrieveAllData();
                    hasRetrieved = true;
                }
                catch
                {
                    Log("Failed on retrieving data. Check SQL-Availability or ConnectionString", ALNEVIO.RSProduction.Framework.Infrastructure.LogItemType.Error);
                    System.Threading.Thread.Sleep(10000);
                }
            }
            Log("Done retrieving data", ALNEVIO.RSProduction.Framework.Infrastructure.LogItemType.Information);
            return datas;
        }

        /// <summary>
        /// Loads the whole store. Instances are loaded with no filter. Both text tables are read in
        /// full, with ToList before Select so the projection runs in memory. Reference rows are
        /// grouped twice. Example: rows (E1,F,T1), (E1,F,T2) and (E2,F,T1) give forward values
        /// E1/F=[T1,T2] and E2/F=[T1], and reversed values T1/F=[E1,E2] and T2/F=[E1], with the
        /// reversed ones flagged IsReferenceEndpoint.
        /// </summary>
        private List<BaseData> RetrieveAllData()
        {
            dbRSSystemEntities entities = new dbRSSystemEntities(ConnectionString);

            List<BaseData> fieldData = entities.dbEntityInstances.Select(e =>
                new EntityData()
                {
                    Id = e.id,
                    EntityTypeId = e.entityTypeId,
                    PluginDefined = false,
                    Disabled = false,
                    Source = this.ComponentId
                }).ToList<BaseData>();

            List<FieldValue> values = entities.dbFieldValuesNVarChar512s.ToList().Select(x => new FieldValue()
            {
                fieldDefinitionId = x.fieldDefinitionId,
                EntityInstanceId = x.entityInstanceId,
                value = x.value
            }).ToList();

            values.AddRange(entities.dbFieldValuesNVarCharMaxs.ToList().Select(x => new FieldValue()
            {
                fieldDefinitionId = x.fieldDefinitionId,
                EntityInstanceId = x.entityInstanceId,
                value = x.value
            }));

            List<FieldValue> refs = entities.FieldValueReferences.ToList().GroupBy(e => new { e.entityInstanceId, e.fieldDefinitionId })
                .Select(g => new FieldValue()
                {
                    EntityInstanceId = g.FirstOrDefault().entityInstanceId,
                    fieldDefinitionId = g.FirstOrDefault().fieldDefinitionId,
                    value = g.Select(x => x.referenceInstanceId).ToList()
                }).ToList();
            values.AddRange(refs);

            // The reversed grouping lets each target instance see which sources point at it
            // through field F, keyed by the target's id.
            List<FieldValue> refsturned = entities.FieldValueReferences.ToList().GroupBy(e => new { e.referenceInstanceId, e.fieldDefinitionId })
                .Select(g => new FieldValue()
                {
                    EntityInstanceId = g.FirstOrDefault().referenceInstanceId,
                    fieldDefinitionId = g.FirstOrDefault().fieldDefinitionId,
                    value = g.Select(x => x.entityInstanceId).ToList(),
                    IsReferenceEndpoint = true
                }).ToList();
            values.AddRange(refsturned);

            // Every FieldValue, text or reference, becomes a FieldData. DataValue holds a string
            // for text rows and a List<Guid> for reference rows.
            fieldData.AddRange(values.Select(f => new FieldData()
            {
                EntityId = f.EntityInstanceId,
                FieldDefinitionId = f.fieldDefinitionId,
                DataValue = f.value,
                Source = this.ComponentId,
                PluginDefined = false,
                referenceEndPoint = f.IsReferenceEndpoint
            }).ToList<BaseData>());

            return fieldData;
        }

        /// <summary>
        /// Always returns an empty list, whatever ExistingModel holds. The only effect is to clear
        /// StartupCache and set it to null on the first call. Later calls find it null and skip
        /// that step.
        /// </summary>
        public List<BaseData> GetChangedDataItems(List<RSEntity> ExistingModel)
        {
            if (StartupCache != null)
            {
                StartupCache.Clear();
                StartupCache = null;
            }
            return new List<BaseData>();
        }

        /// <summary>
        /// Items are processed in chunks of 50,000, each with its own context and its own
        /// SaveChanges. For 120,000 items, counter 0, 1 and 2 give chunks of 50,000, 50,000 and
        /// 20,000, and counter 3 stops because 150,000 is not below 120,000. Chunks already saved
        /// stay committed if a later one throws. Empty data skips the loop and returns an empty
        /// list.
        /// </summary>
        public List<Guid> SaveDataItems(List<BaseData> data)
        {
            var chunkSize = 50000;

            for (var counter = 0; (counter * chunkSize) < data.Count; counter++)
            {
                var chunk = data.Skip(counter * chunkSize).Take(chunkSize).ToList();

                Log("Saving data to SQL-Server initiated, Entities = " + chunk.OfType<EntityData>().Count() + " Fields = " + chunk.OfType<FieldData>().Count(), ALNEVIO.RSProduction.Framework.Infrastructure.LogItemType.Information);

                // Disabled entities are left out here because they are deleted further down.
                // Duplicate Ids keep the first occurrence.
                List<Library.Data.EntityData> entitiesList = chunk.OfType<Library.Data.EntityData>().Where(x => !x.Disabled).GroupBy(x => x.Id).Select(x => x.FirstOrDefault()).ToList();

                // Reference fields are chosen by DataType. Their DataValue must be a List<Guid>
                // for SaveFieldValuesReference.
                List<Library.Data.FieldData> fieldValuesReference = chunk.OfType<Library.Data.FieldData>()
                    .Where(x => x.DataType == RSEntityTypes.RSReference)
                    .ToList();

                // Set unset text fields value to empty string
                chunk.OfType<Library.Data.FieldData>().Except(fieldValuesReference).Where(x => x.DataValue == null).ToList().ForEach(x =>
                {
                    // Mutates the caller's FieldData objects. A null text value becomes "", so the
                    // ToString length test below cannot throw, and 0 < 512 sends it to the short
                    // table.
                    x.DataValue = "";
                });

                // The cut-off is the length of DataValue.ToString(): 511 characters goes to the
                // short table and 512 goes to the long table.
                List<Library.Data.FieldData> fieldValuesShortString = chunk.OfType<Library.Data.FieldData>().Except(fieldValuesReference).Where(x => x.DataValue.ToString().Length < 512).ToList();

                // Everything that is neither a reference nor short, so each non-reference field
                // lands in exactly one of the two lists.
                List<Library.Data.FieldData> fieldValuesLongString = chunk.OfType<Library.Data.FieldData>().Except(fieldValuesReference).Except(fieldValuesShortString).ToList();

                using (dbRSSystemEntities entities = new dbRSSystemEntities(ConnectionString))
                {
                    // Lazy loading is off so the queried rows do not pull related data.
                    entities.Configuration.LazyLoadingEnabled = false;
                    // Change detection stays off while instances are added and references are
                    // staged, to avoid a full scan on each Add.
                    entities.Configuration.AutoDetectChangesEnabled = false;

                    var entityInstanceIds = entitiesList.Select(x => x.Id).ToList();
                    // Contains on the id list becomes an IN filter in the generated SQL, so only
                    // instances already stored are returned.
                    List<dbEntityInstance> dbExistingEntityInstances = entities.dbEntityInstances
                        .Where(dbInstance => entityInstanceIds.Contains(dbInstance.id)).ToList();
                    var existingEntityInstances = entitiesList.Join(
                        dbExistingEntityInstances,
                        entityInstance => entityInstance.Id,
                        db => db.id,
                        (entityInstance, db) => new
                        {
                            dbInstance = db,
                            entityInstance = entityInstance
                        }).ToList();

                    // Only instances with no stored row are inserted. Stored instances are not
                    // changed, even if the incoming EntityTypeId differs.
                    entitiesList.Except(existingEntityInstances.Select(x => x.entityInstance))
                        .Select(x => new dbEntityInstance()
                            {
                                id = x.Id,
                                entityTypeId = x.EntityTypeId
                            })
                        .ToList().ForEach(x =>
                            {
                                // Insert new fields
                                entities.dbEntityInstances.Add(x);
                            });

                    var entitiesToDelete = chunk.OfType<Library.Data.EntityData>().Where(x => x.Disabled);
                    // The deletes run and commit right away, before the SaveChanges below, so a
                    // failure in that SaveChanges does not bring deleted instances back.
                    DeleteEntities(entitiesToDelete.Select(x => x.Id).ToList(), entities);

                    // Cleared before staging, so duplicate checks cover only this chunk's links.
                    AddedReferences.Clear();
                    SaveFieldValuesReference(fieldValuesReference, entities);

                    // Turned on before the string savers, which toggle it themselves and need it
                    // enabled for the updates they make on attached rows.
                    entities.Configuration.AutoDetectChangesEnabled = true;

                    SaveShortStringValues(fieldValuesShortString, entities);

                    SaveLongStringValues(fieldValuesLongString, entities);


                    Log("Saving changes", ALNEVIO.RSProduction.Framework.Infrastructure.LogItemType.Information);

                    // Commits this chunk's instance inserts, reference inserts and removals, and
                    // text inserts, updates and removals in one call.
                    entities.SaveChanges();

                    // Cleared again only after success. If SaveChanges throws, the list keeps this
                    // chunk's links until the next call clears it at the start.
                    AddedReferences.Clear();
                    Log("Success", ALNEVIO.RSProduction.Framework.Infrastructure.LogItemType.Information);
                }
            }

            // Returns the ChangeGuid of every input item, including disabled entities and items of
            // other types.
            return data.Select(x => x.ChangeGuid).ToList();
        }

        /// <summary>
        /// Retries the filtered load with no upper limit, every ten seconds. On success it logs the
        /// elapsed seconds as a bare number.
        /// </summary>
        public List<BaseData> GetAllDataItemsOfEntityType(List<Guid> EntityTypeIDs, List<Guid> valueFieldDefinitionIDs, List<Guid> baseReferenceFieldDefinitionIDs, List<Guid> remoteReferenceFieldDefinitionIDs)
        {
            List<BaseData> datas = new List<BaseData>();
            bool hasRetrieved = false;
            while (!hasRetrieved)
            {
                try
                {
                    var start = DateTime.Now;
                    datas = RetrieveAllData(EntityTypeIDs, valueFieldDefinitionIDs, baseReferenceFieldDefinitionIDs, remoteReferenceFieldDefinitionIDs);
                    Log((DateTime.Now - start).TotalSeconds.ToString(), ALNEVIO.RSProduction.Framework.Infrastructure.LogItemType.Information);
                    hasRetrieved = true;
                }
                catch
                {
                    Log("Failed on retrieving data. Check SQL-Availability or ConnectionString", ALNEVIO.RSProduction.Framework.Infrastructure.LogItemType.Error);
                    System.Threading.Thread.Sleep(10000);
                }
            }
            return datas;
        }

        /// <summary>
        /// Loads a slice of the store. Instances come from the given entity types. Text values are
        /// matched by field definition id alone, not by the instances' types. Long values are read
        /// in pages. Forward references come from baseReferenceFieldDefinitionIDs and reversed
        /// references from remoteReferenceFieldDefinitionIDs. The context is disposed at the end of
        /// the using block, and every list is materialized before that.
        /// </summary>
        private List<BaseData> RetrieveAllData(List<Guid> EntityTypeIDs, List<Guid> valueFieldDefinitionIDs, List<Guid> baseReferenceFieldDefinitionIDs, List<Guid> remoteReferenceFieldDefinitionIDs)
        {
            Log($"=== Starting retrieval for these EntityTypes: {String.Join(", ", EntityTypeIDs)} ===", LogItemType.Debug);

            List<BaseData> fieldData = new List<BaseData>();
            using (dbRSSystemEntities entities = new dbRSSystemEntities(ConnectionString))
            {
                // Change tracking and lazy loading are off because the rows are only read and
                // converted.
                entities.Configuration.AutoDetectChangesEnabled = false;
                entities.Configuration.LazyLoadingEnabled = false;
                var start = DateTime.Now;

                // Entities
                var insts = entities.dbEntityInstances.Where(e => EntityTypeIDs.Contains(e.entityTypeId));

                fieldData = insts.Select(e =>
                    new EntityData()
                    {
                        Id = e.id,
                        EntityTypeId = e.entityTypeId,
                        PluginDefined = false,
                        Disabled = false,
                        Source = this.ComponentId
                    }).ToList<BaseData>();

                Log("Get entities =" + (DateTime.Now - start).TotalSeconds.ToString(), ALNEVIO.RSProduction.Framework.Infrastructure.LogItemType.Information);
                start = DateTime.Now;

                // Only the field id list filters this query, so values of fields listed there are
                // returned for instances of any entity type.
                var shorts = entities.dbFieldValuesNVarChar512s.Where(field => valueFieldDefinitionIDs.Contains(field.fieldDefinitionId));

                List<FieldValue> values = shorts.Select(x => new FieldValue()
                {
                    fieldDefinitionId = x.fieldDefinitionId,
                    EntityInstanceId = x.entityInstanceId,
                    value = x.value
                }).ToList();

                // The long table is read in pages of _longStringBatchSize. With 25,000 and 60,000
                // matching rows, the pages hold 25,000, 25,000 and 10,000, and the short last page
                // ends the loop after three queries. With exactly 50,000 rows, two full pages are
                // read and a third query returns nothing and breaks.
                int skip = 0, longStringTotalCount = 0;
                var skipIteration = _longStringBatchSize;
                List<FieldValue> valuesLonger;
                do
                {
                    // Ordering by entity and then field gives Skip a fixed order, so pages neither
                    // overlap nor leave gaps while the table is unchanged. AsNoTracking keeps the
                    // context from holding each page's rows.
                    var nvarcharmax = entities.dbFieldValuesNVarCharMaxs.Where(f => valueFieldDefinitionIDs.Contains(f.fieldDefinitionId))
                        .OrderBy(f => f.entityInstanceId)
                        .ThenBy(f => f.fieldDefinitionId).Skip(skip).Take(skipIteration).AsNoTracking();

                    valuesLonger = nvarcharmax.Select(x => new FieldValue()
                    {
                        fieldDefinitionId = x.fieldDefinitionId,
                        EntityInstanceId = x.entityInstanceId,
                        value = x.value
                    }).ToList();

                    // Stops right away when a page comes back empty, for example when the row
                    // count is an exact multiple of the batch size.
                    if (valuesLonger.Count == 0)
                    {
                        break;
                    }
                    values.AddRange(valuesLonger);
                    longStringTotalCount += valuesLonger.Count;

                    Log($"LongStr fields loaded so far: {longStringTotalCount}", LogItemType.Debug);

                    skip += skipIteration;
                }
                while (valuesLonger.Count >= skipIteration);

                // References
                var refs_og = entities.FieldValueReferences.Where(e => baseReferenceFieldDefinitionIDs.Contains(e.fieldDefinitionId));
                // Only the three needed columns are selected, and ToList runs the query before
                // GroupBy, so grouping happens in memory. Each group becomes one value per entity
                // and field holding all its target ids.
                var refs = refs_og.Select(e => new { e.fieldDefinitionId, e.entityInstanceId, e.referenceInstanceId }).ToList().GroupBy(e => new { e.entityInstanceId, e.fieldDefinitionId })
                .Select(g => new FieldValue()
                {
                    EntityInstanceId = g.FirstOrDefault().entityInstanceId,
                    fieldDefinitionId = g.FirstOrDefault().fieldDefinitionId,
                    value = g.Select(x => x.referenceInstanceId).ToList()
                }).ToList();

                Log("Get references =" + (DateTime.Now - start).TotalSeconds.ToString(), ALNEVIO.RSProduction.Framework.Infrastructure.LogItemType.Information);
                start = DateTime.Now;

                values.AddRange(refs);

                var refs_rem_og = entities.FieldValueReferences.Where(e => remoteReferenceFieldDefinitionIDs.Contains(e.fieldDefinitionId));
                // Grouped by target instead, so each referenced instance gets one endpoint value
                // per field, listing the instances that point at it.
                var refs_rem = refs_rem_og.Select(e => new { e.fieldDefinitionId, e.entityInstanceId, e.referenceInstanceId }).ToList().GroupBy(e => new { e.referenceInstanceId, e.fieldDefinitionId })
                    .Select(g => new FieldValue()
                    {
                        EntityInstanceId = g.FirstOrDefault().referenceInstanceId,
                        fieldDefinitionId = g.FirstOrDefault().fieldDefinitionId,
                        value = g.Select(x => x.entityInstanceId).ToList(),
                        IsReferenceEndpoint = true
                    }).ToList();
                values.AddRange(refs_rem);

                Log("Get references turned around =" + (DateTime.Now - start).TotalSeconds.ToString(), ALNEVIO.RSProduction.Framework.Infrastructure.LogItemType.Information);

                // Instances come first in the result, followed by text values, forward references
                // and then reversed references.
                fieldData.AddRange(values.Select(f => new FieldData()
                {
                    EntityId = f.EntityInstanceId,
                    FieldDefinitionId = f.fieldDefinitionId,
                    DataValue = f.value,
                    Source = this.ComponentId,
                    PluginDefined = false,
                    referenceEndPoint = f.IsReferenceEndpoint
                }).ToList<BaseData>());
            }
            return fieldData;
        }
        private List<BaseData> ChangedFields = new List<BaseData>();
        /// <summary>
        /// Links staged for insert in the current chunk. SaveDataItems clears it before and after
        /// each chunk, and SaveFieldValuesReference reads and extends it.
        /// </summary>
        private List<FieldValueReference> AddedReferences = new List<FieldValueReference>();
        private string dbUserName = "";
        private string dbPassword = "";
        private string dbSQLServerURL = "";
        private string dbDatabaseName = "";
        /// <summary>
        /// Page size for loading the long table. InitializeComponent always sets it to a positive
        /// number.
        /// </summary>
        private int _longStringBatchSize = LONG_STRING_DEFAULT_BATCH_SIZE;
        /// <summary>
        /// Starts as an empty list. GetChangedDataItems clears it and sets it to null.
        /// </summary>
        private List<BaseData> StartupCache = new List<BaseData>();

        /// <summary>
        /// Intermediate row that text and reference loading share before conversion to FieldData.
        /// value holds a string for text rows or a List&lt;Guid&gt; for references, and
        /// IsReferenceEndpoint is true only for the reversed groups.
        /// </summary>
        class FieldValue
        {
            public Guid fieldDefinitionId { get; set; }
            public Guid EntityInstanceId { get; set; }
            public object value { get; set; }
            public bool IsReferenceEndpoint { get; set; } = false;
        }
    }
}
