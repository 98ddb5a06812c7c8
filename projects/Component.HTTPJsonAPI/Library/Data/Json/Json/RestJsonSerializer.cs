/*
 * Serializes an object to a JSON string, sending enumerables to the array serializer and single
 * objects to the object serializer.
 */
using Library.DataProxy.Helpers;
using System.Collections;
using System.Text;

namespace Library.Data.Json.Json
{
    public class RestJsonSerializer : RSJsonBaseSerializer
    {
        public override string Serialize(object item)
        {
            StringBuilder jsonStr = new StringBuilder();

            // The enumerable check runs first, so a collection of webhook results still takes the
            // array path with the flag false.
            if (item is IEnumerable)
            {
                jsonStr.Append(SerializeObjectArray((IEnumerable)item, false));
            }
            else
            {
                if (item is Library.Data.Api.Http.WebhookController.WebhookResult)
                    jsonStr.Append(SerializeObject(item, false));
                else
                    jsonStr.Append(SerializeObject(item, true));
            }

            return jsonStr.ToString();
        }
    }
}
