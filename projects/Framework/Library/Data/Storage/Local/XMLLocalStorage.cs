/*
 * Persists synchronization settings and pending changes as XML files in the application's base
 * directory. Settings go through XmlSerializer under fileLock. Changes go through
 * DataContractSerializer inside a ChangeCollection under the separate locker object, so a settings
 * call and a changes call can run at the same time. Failures are reported through
 * ServerMessage.SendMessage with the exception message and become null or an empty list. The
 * entity and definition members do nothing or return empty lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Utils;

namespace Library.Data.Storage.Local
{
    /// <summary>
    /// XmlInclude names the types XmlSerializer should accept inside this collection.
    /// </summary>
    [XmlInclude(typeof(RSEntity))]
    [XmlInclude(typeof(RSField))]
    [XmlInclude(typeof(IDictionary<Guid, RSField>))]
    public class ChangeCollection
    {
        public List<ChangeBase> Changes { get; set; }
    }

    public class XMLLocalStorage : ILocalStorage
    {
        /// <summary>
        /// The path is built with a backslash separator appended to the base directory.
        /// </summary>
        private string path = AppDomain.CurrentDomain.BaseDirectory + "\\";
        private string SettingsFileName = "ServerSettings.xml";
        private string ChangesFileName = "CurrentChanges.xml";

        /// <summary>
        /// Two different string literals give two independent locks: settings files use this one
        /// and change files use locker.
        /// </summary>
        private string fileLock = "lock";
        private string locker = "test";

        public SyncronizationSettings LoadSettings()
        {
            try
            {
                var Settings = new SyncronizationSettings();
                lock (fileLock)
                {
                    var readSerializer = new XmlSerializer(typeof(SyncronizationSettings));
                    // A missing settings file throws here, and the catch turns that into a null
                    // result.
                    var fsRead = new StreamReader(path + SettingsFileName);
                    Settings = (SyncronizationSettings)readSerializer.Deserialize(fsRead);
                    fsRead.Close();
                }
                return Settings;
            }
            catch (Exception ex)
            {
                // Only the message text is forwarded, and the method then returns null.
                ServerMessage.SendMessage(nameof(XMLLocalStorage), ex.Message);
            }

            return null;
        }

        /// <summary>
        /// The caller's settings are written as they are.
        /// </summary>
        public void SaveSettings(SyncronizationSettings Settings)
        {
            try
            {
                lock (fileLock)
                {
                    var writeSerializer = new XmlSerializer(typeof(SyncronizationSettings));
                    // The StreamWriter overwrites any earlier settings file.
                    var fsWrite = new StreamWriter(path + SettingsFileName);
                    writeSerializer.Serialize(fsWrite, Settings);
                    fsWrite.Close();
                }
            }
            catch (Exception ex)
            {
                ServerMessage.SendMessage(nameof(XMLLocalStorage), ex.Message);
            }
        }

        public void SaveNotSentChanges(List<ChangeBase> Changes)
        {
            try
            {
                lock (locker)
                {
                    // FileMode.Create replaces any earlier contents, so each save stores only the
                    // list passed in.
                    var fileStream = new FileStream(path + ChangesFileName, FileMode.Create);

                    var myDataContractSerializer = new DataContractSerializer(typeof(ChangeCollection));

                    // The list is written as given, with no filtering and no null check.
                    myDataContractSerializer.WriteObject(fileStream, new ChangeCollection { Changes = Changes });
                    fileStream.Flush();
                    fileStream.Close();
                }
            }
            catch (Exception ex)
            {
                ServerMessage.SendMessage(nameof(XMLLocalStorage), ex.Message);
            }
        }

        public List<ChangeBase> LoadNotSaveChanges()
        {
            try
            {
                lock (locker)
                {
                    // OpenOrCreate makes an empty file when none exists, and ReadObject then fails
                    // on it, so the catch returns an empty list.
                    using (var fileStream = new FileStream(path + ChangesFileName, FileMode.OpenOrCreate))
                    {
                        var Deserializer = new DataContractSerializer(typeof(ChangeCollection));
                        var oLoaded = (ChangeCollection)Deserializer.ReadObject(fileStream);

                        fileStream.Flush();
                        fileStream.Close();
                        // Returns whatever list was stored, which can be null if a null list was
                        // saved.
                        return oLoaded.Changes;
                    }
                }
            }
            catch (Exception ex)
            {
                ServerMessage.SendMessage(nameof(XMLLocalStorage), ex.Message);
            }

            // Reached only after a failure has been reported, so callers get an empty list rather
            // than an exception.
            return new List<ChangeBase>();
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
