/*
 * Turns an object into JSON through the base serializer: anything implementing IEnumerable,
 * strings included, goes through SerializeObjectArray, and everything else goes through
 * SerializeObject.
 */
using Library.DataProxy.Helpers;
using System.Collections;
using System.Text;

namespace ALNEVIO.RSProduction.Butler.Common
{
    public class ButlerJsonSerializer : RSJsonBaseSerializer
    {
        public override string Serialize(object item)
        {
            StringBuilder json = new StringBuilder();

            if (!(item is IEnumerable))
            {
                json.Append(SerializeObject(item, true));
            }
            else
            {
                json.Append(SerializeObjectArray((IEnumerable)item, false));
            }
            return json.ToString();
        }
    }
}
