using System;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.Helpers
{
    /// <summary>
    /// Text on IRSProxyItems are stored as an unique identifier, this class finds the proxy item the id belongs to and returns that.
    /// </summary>
    internal class ProxyItemJsonConverter : JsonConverter
    {
        /// <summary>
        /// Used to look up stored ids in the loaded model.
        /// </summary>
        private readonly IEnvironment environment;

        public ProxyItemJsonConverter(IEnvironment env)
        {
            environment = env;
        }

        public override bool CanConvert(Type objectType)
        {
            // String and object are also accepted, so untyped members that hold an id still reach
            // ReadJson.
            return objectType == typeof(string) || objectType == typeof(object) || typeof(IRSProxyItem).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Load id
            Guid guid;
            // Only a string token that parses as a Guid is looked up. Other tokens, and ids the
            // model does not know, fall through.
            if (objectType != typeof(string) && reader.Value != null && reader.ValueType == typeof(string) && Guid.TryParse(reader.Value as string, out guid))
            {
                IRSProxyItem item = environment.Model.GetItem(guid);
                if (item != null)
                {
                    return item;
                }
            }


            // Fallback reads the current token as plain JSON of the requested type; an interface
            // type cannot be created, so it is left null.
            JToken token = JToken.Load(reader);
            return objectType.IsInterface ? null : token.ToObject(objectType);
        }

        public override bool CanWrite
        {
            get { return true; }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            JToken token;
            if (value is IRSProxyItem)
            {
                // A proxy item is written only as its ID string, the form ReadJson resolves again.
                token = JToken.FromObject((value as IRSProxyItem).ID.ToString());
            }
            else
            {
                token = JToken.FromObject(value);
            }

            if (token != null) 
                token.WriteTo(writer);
        }
    }
}
