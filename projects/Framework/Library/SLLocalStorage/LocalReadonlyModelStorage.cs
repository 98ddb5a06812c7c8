/*
 * Reads a stored model from one zip archive and never writes to it. The entries named
 * "definitions", "users" and "meta" are reserved, and every other entry holds entity XML.
 * LoadDefinitions first tries to load the users and the metadata, ignoring any failure in either,
 * and then parses the definitions. LoadEntities parses all remaining entries, and Authenticate
 * checks credentials against the cached user list. Every load reopens the archive, and all change,
 * settings and save members only return new empty objects or do nothing.
 */
using DataRepositoryShared.Syncronization;
using DataRepositoryShared.Data;
using Library.DataRepositoryShared.Xml;
using Microsoft.Practices.Unity;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System;
using System.IO.Compression;
using System.IO;
using System.Xml.Linq;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.Xml.Serialization;


namespace Library.SLLocalStorage
{
    public class LocalReadonlyModelStorage : ILocalStorage, IReadOnlyLocalStorage, IDisposable
    {
        LocalDbMetaData _metaData = null;
        /// <summary>
        /// Counts the whole calendar days from the metadata creation date to today when the
        /// metadata asks for compensation; for example, a model created yesterday gives 1. Until
        /// LoadMeta has filled _metaData, the result is 0.
        /// </summary>
        public double DaysToCompensate
        {
            get
            {
                if (_metaData != null && _metaData.CompensateTime)
                    return (DateTime.Now.Date - _metaData.CreateDate.Date).TotalDays;
                else
                    return 0;
            }
        }
        string _path = "";
        /// <summary>
        /// Only the archive path is kept, so a missing or unreadable file shows up at the first
        /// load, not here.
        /// </summary>
        public LocalReadonlyModelStorage(ALNEVIO.RSProduction.Framework.Infrastructure.ILog log, IUnityContainer container, string path)
        {
            try
            {                

                _path = path;

            }
            catch
            {
            }
        }

        /// <summary>
        /// Fills _metaData by running XmlSerializer over the "meta" entry; if the archive has no
        /// such entry, _metaData stays as it was.
        /// </summary>
        private void LoadMeta()
        {

            using (var zip = ZipFile.Open(_path, ZipArchiveMode.Read))
            {

                var e = zip.GetEntry("meta");

                if (e == null)
                    return;

                using (var s = e.Open())
                {
                    System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(typeof(LocalDbMetaData));
                    _metaData = xs.Deserialize(s) as LocalDbMetaData;
                          
                }

            }

            
        }

        /// <summary>
        /// Replaces the cached user list with the entities in the "users" entry; without that entry
        /// the previous list is kept.
        /// </summary>
        private void LoadUsers()
        {
            using (var zip = ZipFile.Open(_path, ZipArchiveMode.Read))
            {
                var e = zip.GetEntry("users");
                if (e == null)
                    return;

                using (var s = e.Open())
                {
                    _users = new List<RSEntity>(Deserialize(ReadStream(s)));
                }

            }

        }

        /// <summary>
        /// Treats each entry other than the three reserved names as an XML document and appends its
        /// entities, so entries are added in archive order.
        /// </summary>
        public List<RSEntity> LoadEntities()
        {

            using (var zip = ZipFile.Open(_path, ZipArchiveMode.Read))
            {

                Library.DataRepositoryShared.Xml.XmlSerializer xs = new Library.DataRepositoryShared.Xml.XmlSerializer();

                var result = new List<RSEntity>();

                foreach (var e in zip.Entries)
                {

                    if (e.Name == "definitions" || e.Name == "users" || e.Name == "meta")
                        continue;

                    using (var s = e.Open())
                    {
                       string data = ReadStream(s);

                       result.AddRange(Deserialize(data));
                        
                    }

                }

                return result;

            }

        }

        /// <summary>
        /// Parses the whole text first, so invalid XML throws here. It then builds one RSEntity per
        /// RSE element at any depth, in parallel, and the bag that collects them does not keep
        /// document order.
        /// </summary>
        IEnumerable<RSEntity> Deserialize(string data)
        {

            var entities = new ConcurrentBag<RSEntity>();

            var stringreader = new StringReader(data);
            XElement root = XElement.Load(stringreader);

            var entitieElements = root.Descendants("RSE");

            Parallel.ForEach(entitieElements, x => entities.Add(new RSEntity(x.ToString(), 2)));

            return entities;
        }

        /// <summary>
        /// Reads the entire stream as text; the caller's using block disposes the stream.
        /// </summary>
        string ReadStream(Stream s)
        {
            StreamReader r = new StreamReader(s);
            return r.ReadToEnd();
        }

        /// <summary>
        /// Failures while loading users or metadata are swallowed so that the definitions can still
        /// load, but the "definitions" entry itself must exist.
        /// </summary>
        public List<RSMetaEntity> LoadDefinitions()
        {
            try
            {
                LoadUsers();
            }
            catch
            {
            }

            try
            {
                LoadMeta();
            }
            catch
            {
            }

            using (var zip = ZipFile.Open(_path, ZipArchiveMode.Read))
            {

                List<RSMetaEntity> result = new List<RSMetaEntity>();

                var e = zip.GetEntry("definitions");
                using (var s = e.Open())
                {
                    String data =  ReadStream(s);

                    Library.DataRepositoryShared.Xml.XmlSerializer xs = new Library.DataRepositoryShared.Xml.XmlSerializer();

                    result = xs.DefinitionsFromXml(data);
                }

                return result;

            }
        }

        /// <summary>
        /// Returns the Base64 SHA-512 hash of a string built from a fixed prefix, the input, and
        /// twice the first character's code. For example, "ab" starts with 'a' (97), so "194" is
        /// appended.
        /// </summary>
        string xcrypt(string xText)
        {
            var SHA = new System.Security.Cryptography.SHA512Managed();
            if (xText.Length < 2) return "1";
            int a = xText[0] * 2;
            var xKey = "SALT_PLACEHOLDER" + xText + a.ToString();
            return Convert.ToBase64String(SHA.ComputeHash(Encoding.UTF8.GetBytes(xKey)));
        }
        List<RSEntity> _users = new List<RSEntity>();
        /// <summary>
        /// Loads the users lazily when the cache is empty. It picks the first user whose user-name
        /// field equals UserName exactly, compares the password field with the hashed form or the
        /// given value, and returns that user's Id, or Guid.Empty when nothing matches.
        /// </summary>
        public Guid Authenticate(string UserName, string Password)
        {
            if (_users.Count == 0)
                LoadUsers();

            Guid userNameField = new Guid("5f11ee8e-d89e-4f11-a774-8a1347e05f87");
            Guid passwordField = new Guid("9f919bd5-c54d-409d-84fb-bce1b290d723");

            var user = _users.FirstOrDefault(x => x.FieldData[userNameField].DataValue != null && x.FieldData[userNameField].DataValue.ToString() == UserName);

            var p = xcrypt(Password);

            if (user != null && user.FieldData[passwordField].DataValue != null && (user.FieldData[passwordField].DataValue.ToString() == p || user.FieldData[passwordField].DataValue.ToString() == Password))
            {
                return user.Id;
            }

            return Guid.Empty;

        }

        /// <summary>
        /// Read-only storage keeps no pending changes, so each call returns a new empty list.
        /// </summary>
        public List<ChangeBase> LoadNotSaveChanges()
        {
            return new List<ChangeBase>();
        }

        public SyncronizationSettings LoadSettings()
        {
            return new SyncronizationSettings();
        }

        public void SaveSettings(SyncronizationSettings Settings)
        {
        }

        public void SaveNotSentChanges(List<ChangeBase> Changes)
        {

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
