using System;

namespace Library.DataProxy.Helpers
{
    /// <summary>
    /// Turns field values into their stored string form and back.
    /// </summary>
    public interface ISerializeHelper
    {
        object DeserializeObject(Guid rsType, string value);
        string SerializeObject(object value);
        string SerializeNonRSPObject(object obj);
        T DeserializeNonRSPObject<T>(string serialized);
    }
}
