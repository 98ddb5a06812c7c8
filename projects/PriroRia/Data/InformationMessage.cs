using Newtonsoft.Json;

namespace PriroRia.Data
{
    /// <summary>
    /// Message that can be serialized to JSon
    /// </summary>
    public class InformationMessage
    {
        /// <summary>
        /// Free text carried as the only field of the serialized message.
        /// </summary>
        public string Message { get; set; }
    }
}
