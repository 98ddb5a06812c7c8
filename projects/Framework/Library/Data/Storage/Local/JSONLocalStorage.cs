/*
 * Persists synchronization settings and the list of pending changes as files under a base
 * directory, using ServiceStack's TypeSerializer. Every file access runs inside a lock on _lock,
 * and each call opens its file again, truncating it before a write. Changes are wrapped in
 * JSONChangeBase when saved and unwrapped with ConvertToChangeBase when loaded. When
 * _saveOnlySaved is true, which is the constructor's default, change saving and loading are
 * skipped. The entity and definition members do nothing or return empty lists. Failures are logged
 * and become null or empty results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ServiceStack.Text;

namespace Library.Data.Storage.Local
{
    public class JSONLocalStorage : ILocalStorage
    {
        private string _basePath = "";
        private string _settingsFileName = "ServerSettings.json";
        private string _changesFileName = "CurrentChanges.json";

        /// <summary>
        /// A string literal is interned, so every instance locks on the same object and file access
        /// is serialized across instances.
        /// </summary>
        private readonly string _lock = "_lock_";

        /// <summary>
        /// A nested type distinct from the namespace-level XML ChangeCollection, because it holds
        /// JSONChangeBase items that store entities as strings.
        /// </summary>
        public class  ChangeCollection
        {
            public List<JSONChangeBase> Changes { get; set; }
        }
       
        /// <summary>
        /// The default SaveOnlySaved of true turns SaveNotSentChanges and LoadNotSaveChanges into
        /// no-ops.
        /// </summary>
        public JSONLocalStorage(ILog log, string basePath, bool SaveOnlySaved = true)
        {
            // The directory is created up front so that the later FileStream opens have a folder
            // to work in.
            _basePath = basePath;
            if (!Directory.Exists(_basePath))
                Directory.CreateDirectory(_basePath);
            _log = log;
            _saveOnlySaved = SaveOnlySaved;
        }

        /// <summary>
        /// The call counters are read and incremented only inside the lock.
        /// </summary>
        long _numberOfCallsToSaveChanges = 0;
        ILog _log;
        bool _saveOnlySaved = false;
        long _numberOfCallsToLoadSavedChanges = 0;

        public SyncronizationSettings LoadSettings()
        {
            try
            {
                
                lock (_lock)
                {
                    

                    using (var fsRead = OpenReadFileStream(_settingsFileName))
                    {
                        
                        // Returning from inside the using and the lock disposes the stream and
                        // releases the lock.
                        return TypeSerializer.DeserializeFromStream<SyncronizationSettings>(fsRead);
                        
                    }
                }
            }
            catch (Exception exception)
            {
                _log.UnhandledException(exception, "LoadSettings");
            }
            // Reached only after a logged failure, so callers get null instead of an exception.
            return null;
        }

        public void SaveSettings(SyncronizationSettings settings)
        {
            try
            {
                lock (_lock)
                {
                   
                    using (var fsWrite = OpenWriteFileStream(_settingsFileName))
                    {
                        TypeSerializer.SerializeToStream(settings ,fsWrite);
                    }
                }
            }
            catch (Exception exception)
            {
                _log.UnhandledException(exception, "SaveSettings");
            }
        }

        public void SaveNotSentChanges(List<ChangeBase> changes)
        {

            // A null list or the _saveOnlySaved mode leaves the existing file untouched.
            if (changes == null || _saveOnlySaved)
                return;
            
            try
            {
                lock (_lock)
                {

                    var start = DateTime.Now;
                    using (var fsWrite = OpenWriteFileStream(_changesFileName))
                    {


                        TypeSerializer.SerializeToStream(new ChangeCollection()
                        {
                            Changes = changes.Where(x => x.Saved || !_saveOnlySaved).Select(x => new JSONChangeBase(x)).ToList()
                        }, fsWrite);
                    }


                    // The counter is checked before it is incremented, so logging happens on calls
                    // 0, 1000, 2000 and so on, each reporting how many calls came before.
                    if (_numberOfCallsToSaveChanges % 1000 == 0)
                    {
                        _log.Information($"SaveNotSentChanges called: {_numberOfCallsToSaveChanges} times, saved: {changes.Count} changes in {(DateTime.Now - start).TotalMilliseconds} ms", "SaveNotSentChanges");
                    }
                    _numberOfCallsToSaveChanges++;
                }
            }
            catch (Exception exception)
            {
                _log.UnhandledException(exception, "SaveNotSentChanges");
            }
        }

        public List<ChangeBase> LoadNotSaveChanges()
        {
            // In _saveOnlySaved mode nothing is read, matching the skipped save.
            if (_saveOnlySaved)
                return new List<ChangeBase>();
            
            try
            {
                
                lock (_lock)
                {
                    var start = DateTime.Now;

                    using (var fsRead = OpenReadFileStream(_changesFileName))
                    {


                        var result = TypeSerializer.DeserializeFromStream<ChangeCollection>(fsRead);
                        // A null result or a missing Changes list yields an empty list rather than
                        // null, and this path skips the counter increment.
                        if (result == null || result.Changes == null)
                        {
                            return  new List<ChangeBase>();
                        }
                        
                        // The same every-1000th-call logging as the save path, counted only on
                        // loads that reach this point.
                        if (_numberOfCallsToLoadSavedChanges % 1000 == 0)
                        {
                            _log.Information($"LoadNotSaveChanges called: {_numberOfCallsToLoadSavedChanges} times, loaded: {result.Changes.Count} changes in {(DateTime.Now - start).TotalMilliseconds} ms", "LoadNotSaveChanges");
                        }
                        _numberOfCallsToLoadSavedChanges++;
                        // Each stored wrapper is turned back into a ChangeBase, with its entity
                        // parsed from the string.
                        return result.Changes.Select(x => x.ConvertToChangeBase()).ToList();


                    }
                }
            }
            catch (Exception exception)
            {

                _log.UnhandledException(exception, "LoadNotSaveChanges");
            }
            // Reached only after a logged failure.
            return new List<ChangeBase>();
        }

        private FileStream OpenReadFileStream(string path)
        {
            // OpenOrCreate creates a missing file empty instead of throwing, so a first read finds
            // no data.
            return new FileStream(Path.Combine(_basePath, path), FileMode.OpenOrCreate, FileAccess.Read);
        }

        private FileStream OpenWriteFileStream(string path)
        {
            var fname = Path.Combine(_basePath, path);
            // Truncate needs an existing file and CreateNew needs an absent one, so the existence
            // check picks the mode that empties or starts the file.
            if (File.Exists(fname))
                return new FileStream(fname, FileMode.Truncate, FileAccess.Write);
            else
                return new FileStream(fname, FileMode.CreateNew, FileAccess.Write);
        }

        public List<RSEntity> LoadEntities()
        {
            /* this file based implementation does not support this feature*/
            return new List<RSEntity>();
        }

        public List<RSMetaEntity> LoadDefinitions()
        {
            /* this file based implementation does not support this feature*/
            return new List<RSMetaEntity>();
        }

        public void SaveNewEntities(List<RSEntity> Entities)
        {
            /* this file based implementation does not support this feature*/
        }

        public void SaveChangedEntities(List<RSEntity> Entities)
        {
            /* this file based implementation does not support this feature*/
        }

        public void SaveDefinitions(List<RSMetaEntity> Definitions)
        {
            /* this file based implementation does not support this feature*/
        }

        public void Remove(object DataItem)
        {
            /* this file based implementation does not support this feature*/
        }

        public void ClearDefinitionModel()
        {
            /* this file based implementation does not support this feature*/
        }

        public void ClearDataModel()
        {
            /* this file based implementation does not support this feature*/
        }
    }
}
