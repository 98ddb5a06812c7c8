/*
 * The constructor reads every Item element's Key and Value attributes into a dictionary once, and
 * reads come from memory. SetValue and RemoveValue rewrite the whole file while holding the same
 * lock.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Library.DataRepositoryShared {
    /// <summary>
    /// A key-value store kept in one XML file: read when the store is opened, written again on
    /// every change. A key that is not stored reads as null.
    /// </summary>
    public class BasicKeyValueStore : IKeyValueStore {
        readonly string fileName;
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public BasicKeyValueStore(string fileName) {
            this.fileName = fileName;
            if (File.Exists(fileName)) {
                // A later duplicate key overwrites an earlier one. An Item without a Key attribute
                // gives a null key, which the dictionary rejects with an exception.
                foreach (var item in XDocument.Load(fileName).Root.Elements("Item")) {
                    values[(string)item.Attribute("Key")] = (string)item.Attribute("Value");
                }
            }
        }

        /// <summary>
        /// Reading a missing key through the indexer gives null, not an exception.
        /// </summary>
        public string this[string key] {
            get { return GetValue(key); }
            set { SetValue(key, value); }
        }

        public string GetValue(string key) {
            lock (values) {
                string value;
                return values.TryGetValue(key, out value) ? value : null;
            }
        }

        public void SetValue(string key, string value) {
            lock (values) {
                // Storing null keeps the key; Save then writes it without a Value attribute, so it
                // reloads as null, which only ContainsKey tells apart from absent.
                values[key] = value;
                Save();
            }
        }

        public bool RemoveValue(string key) {
            lock (values) {
                // Removing a key that is not stored returns false and leaves the file untouched.
                if (!values.Remove(key))
                    return false;
                Save();
                return true;
            }
        }

        public bool ContainsKey(string key) {
            lock (values) {
                return values.ContainsKey(key);
            }
        }

        void Save() {
            // Runs only while the values lock is held, so the enumeration sees no concurrent
            // change. A failed write throws after the dictionary has already changed.
            new XDocument(new XElement("Variables", values.Select(v => new XElement("Item", new XAttribute("Key", v.Key), v.Value == null ? null : new XAttribute("Value", v.Value)))))
                .Save(fileName);
        }
    }
}
