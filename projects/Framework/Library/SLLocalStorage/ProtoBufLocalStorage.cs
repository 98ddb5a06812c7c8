/*
 * Keeps the list of changes not yet sent in one protobuf file per installation and module, and
 * reads it back. ProtobufChangeBase is the serializable form of ChangeBase: it carries the new
 * entity as XML and splits the untyped value into a string or a Guid list. Saving and loading
 * share one lock, and every save rewrites the whole file. Counters limit how often timing lines
 * are logged. Settings, entities and definitions are not stored by this class.
 */
using DataRepositoryShared.Syncronization;
using DataRepositoryShared.Data;

using Microsoft.Practices.Unity;
using System.Collections.Generic;
using System.Linq;
using System;
using System.IO.Compression;
using System.IO;
using System.Collections.Concurrent;
using System.Xml.Serialization;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using Library.DataProxy.Helpers;
using ALNEVIO.RSProduction.Utils;


namespace Library.SLLocalStorage
{
    /// <summary>
    /// The protobuf member numbers define the file format, so changing or reusing a number makes
    /// existing change files read wrongly. ListValue uses 23 even though it sits next to 8.
    /// </summary>
    [ProtoBuf.ProtoContract]
    public class ProtobufChangeBase
    {
        public ProtobufChangeBase() { }
        /// <summary>
        /// After the properties are copied, Value must be null, a string or a List&lt;Guid&gt;; any
        /// other type fails the string cast with an InvalidCastException. A Guid list goes to
        /// ListValue and clears StringValue, and any other value does the reverse.
        /// </summary>
        public ProtobufChangeBase(ChangeBase changeBase)
        {

            TypeHelper.CopyProperties(changeBase, this);

            if (changeBase.NewEntity != null)
            {
                NewEntityString = changeBase.NewEntity.ToXml(1);
            }

            if (changeBase.Value != null && changeBase.Value is List<Guid>)
            {
                StringValue = null;
                ListValue = changeBase.Value as List<Guid>;
            }
            else
            {
                if (changeBase.Value != null)
                    StringValue = (string)changeBase.Value;

                ListValue = null;
            }


            
        }

        /// <summary>
        /// Reverses the constructor: ListValue wins when present, otherwise Value becomes
        /// StringValue, which may be null. An empty NewEntityString leaves NewEntity unset.
        /// </summary>
        public ChangeBase ConvertToChangeBase()
        {
            var x = new ChangeBase();
            TypeHelper.CopyProperties(this, x);

            if (!String.IsNullOrEmpty(NewEntityString))
            {
                x.NewEntity = new RSEntity(NewEntityString, 1);
            }

            if (ListValue != null)
            {
                x.Value = ListValue;
            }
            else
            {
                x.Value = StringValue;
            }

            return x;
        }

        [ProtoBuf.ProtoMember(1)]
        public Guid SourceClientID { get; set; }


        [ProtoBuf.ProtoMember(2)]
        public Guid Id { get; set; }
        [ProtoBuf.ProtoMember(3)]
        public Guid FieldID { get; set; }
        [ProtoBuf.ProtoMember(4)]
        public Guid EntityInstanceID { get; set; }
        [ProtoBuf.ProtoMember(5)]
        public Guid EntityTypeID { get; set; }
        [ProtoBuf.ProtoMember(6)]
        public Guid Source { get; set; }
        [ProtoBuf.ProtoMember(7)]
        public DateTime ChangeDate { get; set; }
        [ProtoBuf.ProtoMember(8)]
        public string StringValue { get; set; }
        [ProtoBuf.ProtoMember(23)]
        public List<Guid> ListValue { get; set; }
        [ProtoBuf.ProtoMember(9)]
        public List<System.Guid> NotSyncedClients { get; set; }
        [ProtoBuf.ProtoMember(10)]
        public bool EndPointChange { get; set; }
        [ProtoBuf.ProtoMember(11)]
        public ReferenceChangeMode Mode { get; set; }
        [ProtoBuf.ProtoMember(12)]
        public Guid ReferenceID { get; set; }
        [ProtoBuf.ProtoMember(13)]
        public bool Pending { get; set; }
        [ProtoBuf.ProtoMember(14)]
        public DateTime SavedToModelDate { get; set; }
        [ProtoBuf.ProtoMember(15)]
        public bool SentToServer { get; set; }
        [ProtoBuf.ProtoMember(16)]
        public DateTime SentToServerDate { get; set; }
        [ProtoBuf.ProtoMember(17)]
        public bool SaveError { get; set; }
        [ProtoBuf.ProtoMember(18)]
        public DateTime LastSaveAttempt { get; set; }
        [ProtoBuf.ProtoMember(19)]
        public string ErrorMessage { get; set; }
        [ProtoBuf.ProtoMember(20)]
        public bool Saved { get; set; }
        [ProtoBuf.ProtoMember(21)]
        public DateTime SavedDate { get; set; }

        [ProtoBuf.ProtoMember(22)]
        public string NewEntityString { get; set; }
    }

    public class ProtoBufLocalStorage : ILocalStorage, IDisposable
    {

        Library.DataProxy.Helpers.ISerializeHelper _serializer;
        ILog _log;
        IDispatcherHelper _dispatcher;

        /// <summary>
        /// Serializes saving and loading within this process, so a load never reads a file that a
        /// save is halfway through writing.
        /// </summary>
        readonly string _lock = "_lock_";

        string _basePath = "";
        /// <summary>
        /// Both counters change only under _lock and decide which calls write a timing line to the
        /// log.
        /// </summary>
        long _numberOfCallsToSaveChanges = 0;
        long _numberOfCallsToLoadSavedChanges = 0;

        string _settingsFileName = "";
        string _changesFileName = "";

        IUnityContainer _container = null;

        /// <summary>
        /// Creates the base directory if it is missing, and fixes both file names once from the
        /// module and installation ids.
        /// </summary>
        public ProtoBufLocalStorage(ILog log, IUnityContainer container,  string basePath, string moduleId, long installationId)
        {

            _basePath = basePath;
            _container = container;
            _log = log;

            _dispatcher = container.Resolve<IDispatcherHelper>();
            _serializer = container.Resolve<ISerializeHelper>();

            if (!Directory.Exists(_basePath))
                Directory.CreateDirectory(_basePath);

            _settingsFileName = CreateFilename("Server-Settings", moduleId, installationId);
            _changesFileName = CreateFilename("Current-Changes", moduleId, installationId);

        }

        /// <summary>
        /// For example, ("Current-Changes", "M1", 7) gives "Current-Changes-7-M1.protobuf" under
        /// the base path, with the installation id before the module id.
        /// </summary>
        string CreateFilename(string filename, string moduleId, long installationId)
        {
            return Path.Combine(_basePath, string.Format("{0}-{1}-{2}.protobuf", filename, installationId, moduleId));
        }

        /// <summary>
        /// A root message is needed to serialize the list, because the change list is its only
        /// member.
        /// </summary>
        [ProtoBuf.ProtoContract]
        public class ChangeCollection
        {
            [ProtoBuf.ProtoMember(1)]
            public List<ProtobufChangeBase> Changes { get; set; }
        }

        /// <summary>
        /// A null list returns without touching the file. An empty list still overwrites the file
        /// with an empty collection. The counter is tested before it is incremented, so calls 0,
        /// 100, 200 and so on are logged.
        /// </summary>
        public void SaveNotSentChanges(List<ChangeBase> changes)
        {

            if (changes == null)
                return;

            try
            {
                lock (_lock)
                {
                    var dt = DateTime.Now;

                    using (var fso = OpenWriteFileStream(_changesFileName))
                    {

                        ProtoBuf.Serializer.Serialize(fso, new ChangeCollection { Changes = changes.Select(x => new ProtobufChangeBase(x)).ToList() });   
                    }

                    if (_numberOfCallsToSaveChanges % 100 == 0)
                    {
                        _log.Information(string.Format("SaveNotSentChanges called: {0} times, saved: {1} changes in {2} ms", _numberOfCallsToSaveChanges, changes.Count, (DateTime.Now - dt).TotalMilliseconds), "SaveNotSentChanges");
                    }

                    _numberOfCallsToSaveChanges++;
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Tries the read at most twice, stops after the first success, and logs each failed
        /// attempt. A null result or a collection with no list gives an empty list. Calls 0, 50,
        /// 100 and so on are logged, and any conversion failure is logged and also gives an empty
        /// list.
        /// </summary>
        public List<ChangeBase> LoadNotSaveChanges()
        {
            try
            {
                lock (_lock)
                {

                    var dt = DateTime.Now;

                    ChangeCollection cs = null;


                    for (int i = 0; i < 2; i++)
                    {
                        try
                        {
                            using (var fsi = OpenReadFileStream(_changesFileName))
                            {
                                cs = ProtoBuf.Serializer.Deserialize<ChangeCollection>(fsi);  
                            }
                            break;
                        }
                        catch (Exception ex)
                        {
                            _log.UnhandledException(ex, "LoadNotSaveChanges");
                        }


                    }

                    if (cs == null || cs.Changes == null)
                        return new List<ChangeBase>();

                    if (_numberOfCallsToLoadSavedChanges % 50 == 0)
                    {
                        _log.Information(string.Format("LoadNotSaveChanges called: {0} times, loaded: {1} changes in {2} ms", _numberOfCallsToLoadSavedChanges, cs.Changes.Count, (DateTime.Now - dt).TotalMilliseconds), "LoadNotSaveChanges");
                    }

                    _numberOfCallsToLoadSavedChanges++;

                    return cs.Changes.Select(x => x.ConvertToChangeBase()).ToList();

                }
            }
            catch (Exception ex)
            {
                _log.UnhandledException(ex, "LoadNotSaveChanges");
            }

            return new List<ChangeBase>();
        }

        
        /// <summary>
        /// OpenOrCreate creates an empty file when none exists, so the first load reads nothing
        /// instead of failing on a missing file.
        /// </summary>
        FileStream OpenReadFileStream(string path)
        {
            
            return new FileStream(Path.Combine(_basePath, path), FileMode.OpenOrCreate, FileAccess.Read);
            
        }

        /// <summary>
        /// Truncates an existing file or creates a new one, so the file only ever holds the latest
        /// saved list.
        /// </summary>
        FileStream OpenWriteFileStream(string path)
        {
            var fullName = Path.Combine(_basePath, path);

            if (File.Exists(fullName))
                return new FileStream(fullName, FileMode.Truncate, FileAccess.Write);
            else
                return new FileStream(fullName, FileMode.CreateNew, FileAccess.Write);
        }


        /// <summary>
        /// This storage only persists pending changes, so settings, entity and definition loads
        /// return new empty objects, and every save, remove and clear does nothing.
        /// </summary>
        public SyncronizationSettings LoadSettings()
        {
            return new SyncronizationSettings();
        }

        public void SaveSettings(SyncronizationSettings settings)
        {
        }

        public List<RSEntity> LoadEntities()
        {
            return new List<RSEntity>();
        }

        public List<RSMetaEntity> LoadDefinitions()
        {
            return new List<RSMetaEntity>();
        }

        public void SaveNewEntities(List<RSEntity> Entities)
        {
        }

        public void SaveChangedEntities(List<RSEntity> Entities)
        {
        }

        public void SaveDefinitions(List<RSMetaEntity> Definitions)
        {
        }


        public void Remove(object DataItem)
        {
        }

        public void ClearDefinitionModel()
        {
        }

        public void ClearDataModel()
        {

        }

        public void Dispose()
        {
        }
    }
}
