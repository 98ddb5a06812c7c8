namespace Library.DataProxy.Helpers
{
    /// <summary>
    /// Named secrets kept encrypted in the data model.
    /// </summary>
    public interface IEncryptedKeyVault
    {
        void Set(string key, string value);
        string Get(string key);
        void Remove(string key);
    }
}
