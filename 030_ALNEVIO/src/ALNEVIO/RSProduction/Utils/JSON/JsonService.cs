using System.Dynamic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ALNEVIO.RSProduction.Utils.JSON
{
    /// <summary>
    /// JSON text to and from objects: tag lists stored on OPC server records and the payloads of
    /// MQTT messages.
    /// </summary>
    public static class JsonService
    {
        public static string SerializeToJSON(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        /// <summary>
        /// Reads a JSON object into a JObject, as report filters keep their JSON settings.
        /// </summary>
        public static Newtonsoft.Json.Linq.JObject ParseJSON(string json)
        {
            return Newtonsoft.Json.Linq.JObject.Parse(json);
        }

        public static T ParseTo<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// Reads a JSON object into an ExpandoObject, so its fields can be read through dynamic.
        /// </summary>
        public static dynamic ParseToExpando(string json)
        {
            return JsonConvert.DeserializeObject<ExpandoObject>(json, new ExpandoObjectConverter());
        }
    }
}
