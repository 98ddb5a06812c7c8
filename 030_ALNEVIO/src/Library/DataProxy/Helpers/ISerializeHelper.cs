using System;

namespace Library.DataProxy.Helpers
{
    /// <summary>
    /// Turns field values into stored strings and back, keyed by RS type id; implemented by the
    /// SerializeHelper classes.
    /// </summary>
    public interface ISerializeHelper
    {
        object DeserializeObject(Guid rsType, string value);
        string SerializeObject(object value);
        string SerializeNonRSPObject(object obj);
        T DeserializeNonRSPObject<T>(string serialized);
    }
}
