#region Refactoring Notes
#region Dependencies

using System;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Collections;
using System.IO;

using Microsoft.Practices.Unity;

using ALNEVIO.RSProduction.Framework.Infrastructure;

using DataRepositoryShared.Syncronization;
using DataRepositoryShared.Data;
using Library.DataRepositoryShared.Syncronization;

#endregion
#endregion
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Data.SqlClient;
using System.Linq;
using System.Collections;
using System.Collections.Concurrent;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;
using Library.DataRepositoryShared.Syncronization;
using System.Timers;
using System.Windows.Forms;
using Library.Data.Classes.Data;
using Library.Data.Classes.System;
using Library.Data.Interfaces;

#region Main namespace
namespace Library.Data {
    /// <summary>
    /// This is the common DataRepository on the servers. It is intended to be used
    /// through the DataProxy.
    /// </summary>
    public partial class Datarepository : IDataRepository {

        /// <summary>
        /// Synchronizes data with a client. Currently returns an empty sync item.
        /// </summary>
        /// <param name="serverModelGuid">The Model (or schema) ID.</param>
        /// <param name="lastChangeNumber">Last change number.</param>
        /// <param name="newItems">List of new items.</param>
        /// <param name="changes">List of changes.</param>
        /// <returns>Changed data item.</returns>
        public SyncDataItem SyncData (Guid serverModelGuid, long lastChangeNumber, List<RSEntity> newItems, List<ChangeData> changes) {
            try {
                return new SyncDataItem();
            } catch(Exception e) {
                throw e;
            }
        }

        /// <summary>
        /// Creates a log entry for the changes, that are of interest from a
        /// troubleshooting perspective.
        /// </summary>
        /// <param name="change">Change to send to log.</param>
        /// <param name="definition">Definition, ex. "Person", "MainPhoneNumber"</param>
        /// <param name="isExplicitDelete">True or False.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void AuditLog(ChangeBase change, RSMetaEntity definition = null, bool isExplicitDelete = false) {
            try {
                // Blacklisted entity types produce no audit entry at all, including explicit
                // deletes.
                if(auditLogBlackList.Contains(change.EntityTypeID)) {
                    return;
                }

                // The origin is taken from the change itself and does not depend on whether the
                // client below can be found.
                var serverChange = IsServerChange(change);
                var instanceName = "<deleted>";
                dynamic entityInstance;
                // A failed lookup is ignored on purpose, so the entry is still written with the
                // caption left as "<deleted>". The same text appears when the lookup returns null.
                try {
                    entityInstance = ((IServerClient)_systemManager.ServerClient).GetDataModel().GetItem(change.EntityTypeID).Model.GetItem(change.EntityInstanceID);
                    if(entityInstance != null) {
                        instanceName = entityInstance.Caption;
                    }
                } catch {
                }
                // The client may be unknown. Each client-derived value then falls back to
                // "<unknown>" through the null-conditional chain instead of aborting the entry.
                var client = GetClient(change.SourceClientID);

                var changeLog = "\nOrigin=" + (serverChange ? "Server" : "Client")
                                  + string.Format("\nClientUserName={0}", client?.StartupStatistic?.User?.UserName ?? "<unknown>")
                                  + string.Format("\nClientID={0}", client?.ID ?? "<unknown>")
                                  + string.Format("\nClientComputerName={0}", client?.ComputerName ?? "<unknown>")
                                  + string.Format("\nSourceClientID={0}", change.SourceClientID)
                                  + string.Format("\nEntityTypeID={0}", change.EntityTypeID)
                                  + string.Format("\nEntityInstanceID={0}", change.EntityInstanceID)
                                  + "\nEntityCaption=" + instanceName;
                // Explicit deletes are written before the definition and field checks, so they are
                // logged even when no definition is passed or the field is unknown.
                if(isExplicitDelete) {      // This one is when something is actively deleted.
                    changeLog += "\nAction=Delete";
                    _log.Information(changeLog + "\n", "auditLogs");
                    return;
                }
                // We don't have a definition - cannot log anything, so leave.
                if(definition == null) {
                    return;
                }
                // If field does not exist in the definition, then stop here
                if(!definition.Columns.ContainsKey(change.FieldID)) {
                    return;
                }

                // This is an update. Find out which field and log the changes.
                var field = definition.Columns[change.FieldID];
                // Reference fields are not logged individually, as their value is a guid resulting in
                // a log that is quite unreadable. Instead, the name of the referenced object is used
                // to denote the actual change.
                if(field.IsReference && !field.IsBaseReference) {
                    return;
                }
                // These field lines are added only after the reference checks, so skipped plain
                // references leave no partial entry.
                changeLog += string.Format("\nFieldID={0}", change.FieldID);
                changeLog += "\nBaseTypeCaption=" + definition.Caption;
                changeLog += "\nFieldName=" + field.Caption;
                // change in samme reference, werid
                if(field.IsReference && field.IsBaseReference) {
                    changeLog += "\nAction=ReferenceCoupling";
                    if(change.Mode == ReferenceChangeMode.Create) { // connect two entities
                        var Referencecaption = ResolveCaption(field.DataType, change.ReferenceID);
                        changeLog += "\nAddedReference=" + Referencecaption + " | " + change.ReferenceID;
                    } else if(change.Mode == ReferenceChangeMode.Remove) { // disconnect two entities
                        var Referencecaption = ResolveCaption(field.DataType, change.ReferenceID);
                        changeLog += "\nRemovedReference=" + Referencecaption + " | " + change.ReferenceID;
                    } else if(change.Source == Guid.Empty) {
                        // Value must be a List<Guid>. Any other type, or an empty list, adds no
                        // reference lines.
                        var newReferences = change.Value as List<Guid>;
                        if(newReferences != null && newReferences.Any()) {    //creation of entity.
                            foreach(var r in newReferences) {
                                var id = ResolveCaption(field.DataType, r);
                                changeLog += "\nAddedReference=" + id + " | " + r;
                            }
                        }
                    }
                // work in reference list
                } else {
                    // Reference lines are added only when both Value and OldValue are List<Guid>.
                    // For example, old {A,B} and new {B,C} give Added C and Removed A. When
                    // nothing differs, no ReferenceListUpdate action is written.
                    var newReferenceList = change.Value as List<Guid>;
                    if(newReferenceList != null) {
                        var oldReferenceList = change.OldValue as List<Guid>;
                        if(oldReferenceList != null) {
                            // Except yields distinct elements, so duplicate Guids in either list
                            // are reported once.
                            var addedReferences = newReferenceList.Except(oldReferenceList).ToList();
                            var removedReferences = oldReferenceList.Except(newReferenceList).ToList();
                            if(addedReferences.Any() || removedReferences.Any()) {
                                changeLog += "\nAction=ReferenceListUpdate";
                                foreach(var added in addedReferences) {
                                    var id = ResolveCaption(field.DataType, added);
                                    changeLog += "\nAddedReference=" + id + " | " + added;
                                }
                                foreach(var removed in removedReferences) {
                                    var id = ResolveCaption(field.DataType, removed);
                                    changeLog += "\nRemovedReference=" + id + "| " + removed;
                                }
                            }
                        }
                    }
                    // NewValue is written for every field that reaches this branch, including
                    // ordinary fields. Guid sequences are joined with commas, and other values use
                    // their ToString form; a null value gives an empty string.
                    var list = change.Value as IEnumerable<Guid>;
                    if(list != null) {
                        changeLog += "\nNewValue=" + string.Join(",", list);
                    } else {
                        changeLog += string.Format("\nNewValue={0}", change.Value);
                    }
                    // An empty Source marks the change as a creation, and any other Source marks
                    // it as an update.
                    if(change.Source == Guid.Empty) {
                        changeLog += "\nAction=Create";
                    } else {
                        changeLog += "\nAction=Update";
                    }

                }
                // Every completed entry goes to the "auditLogs" category, the same one used for
                // explicit deletes above.
                _log.Information(changeLog + "\n", "auditLogs");
            } catch(Exception e) {
                _log.Error("Exception when logging to AuditLog. " + e.Message, "AuditLog");
            }
        }

        /// <summary>
        /// Skipnumber is the number of records loaded that was to be skipped. 
        /// </summary>
        /// <remarks></remarks>
        /// <param name="skipNumber">Skip total loaded.</param>
        /// <returns>Initial load item.</returns>
        public InitialLoadItem Load(int skipNumber) {
            return new InitialLoadItem();
        }

        #region Fields
        private List<IDataManager> _dataManagers = new List<IDataManager>();
        private List<IPluginManager> _pluginManagers = new List<IPluginManager>();
        private DateTime _serverStartupDate = DateTime.Now;
        private Guid _serverModelGuid = Guid.NewGuid();
        private bool _firstUpdateRun = true;
        private HashSet<Guid> auditLogBlackList = new HashSet<Guid>();
        private readonly ThreadsafeGenericGuidDictionary<object> _clientList = new ThreadsafeGenericGuidDictionary<object>();
        private RSEntitySynchronizedList _rsentitiesToSaveList = new RSEntitySynchronizedList();
        private RSFieldSynchronizedList _rsfieldsToSaveList = new RSFieldSynchronizedList();
        private List<FieldData> _initialLoadFieldData = new List<FieldData>();
        // When changes are processed or created, they are first added in this queue, so that they
        // may be processed on a separate thread.
        private ThreadsafeChangeBaseList _newRecievedChanges = new ThreadsafeChangeBaseList();

        public int FieldsToSaveInSaveThread = 500;
        public int SaveThreadSleepTime = 1000;
        public int PrepareSaveThreadSleepTime = 1000;

        private struct ReferencePair {
            public Guid InstanceID { get; set; }
            public Guid ReferenceID { get; set; }
        }
        private Dictionary<Guid, List<ReferencePair>> ReplacedReferences = new Dictionary<Guid, List<ReferencePair>>();


        public ThreadsafeGenericList<ChangeDiagnosticItem> ChangeDiagnostics = new ThreadsafeGenericList<ChangeDiagnosticItem>();
        #endregion
    }
}
#endregion Main namespace
