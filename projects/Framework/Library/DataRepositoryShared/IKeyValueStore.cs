/*
 * String-to-string store with an indexer plus explicit get, set, remove and contains calls.
 */
namespace Library.DataRepositoryShared {
    public interface IKeyValueStore {
        string this[string key] { get; set; }
        string GetValue(string key);
        void SetValue(string key, string value);

        bool RemoveValue(string key);
        bool ContainsKey(string key);
    }
}
