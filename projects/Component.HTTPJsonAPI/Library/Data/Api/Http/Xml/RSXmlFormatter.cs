/*
 * Renders proxy items and sequences of them as plain XML-style text for application/xml responses.
 * RSXmlSerializer walks public properties by reflection: an object becomes an <obj> element with
 * one child per readable property, and a sequence becomes an <array> element with space-separated
 * entries. Proxy items nested inside properties shrink to their ID. RSXmlFormatter is write-only
 * and passes each result straight to the serializer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace Library.Data.Api.Http.Xml
{
    public class RSXmlSerializer
    {
        public string Serialize(object item)
        {
            StringBuilder builder = new StringBuilder();

            if (item is IEnumerable)
            {
                builder.Append(SerializeObjectArray((IEnumerable)item));
            }
            else
            {
                builder.Append(SerializeObject(item));
            }

            return builder.ToString();
        }

        public string SerializeObject(object item)
        {
            StringBuilder builder = new StringBuilder();

            builder.Append("<obj>\n");

            PropertyInfo[] properties = item.GetType().GetProperties();

            string[] values = new string[properties.Length];

            int i = 0;

            // A property whose getter throws is skipped, as is an indexer that GetValue cannot
            // read without arguments; i counts only the filled slots, so Take(i) drops the unused
            // tail.
            foreach (PropertyInfo p in properties)
            {
                try
                {
                    values[i] = string.Format("<{0}>{1}</{0}>", p.Name, SerializeValue(p.GetValue(item)));
                    i++;
                }
                catch (Exception) { }
            }

            // For example, Name "A" and Count 3 give
            // "<obj>\n<Name>A</Name>\t\n<Count>3</Count></obj>".
            builder.Append(String.Join("\t\n", values.Take(i)));

            builder.Append("</obj>");

            return builder.ToString();
        }

        private string SerializeValue(object value)
        {
            if (value == null)
                return "";
            // string is tested before IEnumerable because a string is enumerable and would
            // otherwise become an array of characters.
            if (value is string)
            {
                return (string)value;
            }
            else if (value is bool)
            {
                return ((bool)value).ToString().ToLower();
            }
            else if(IsNumeric(value))
            {
                // Replaces a comma decimal separator, so 1.5 formatted under a comma culture still
                // renders as "1.5".
                return value.ToString().Replace(',', '.');
            } else if (value is RSOEEDataItem)
            {
                // RSOEEDataItem is checked before IRSProxyItem, so such values are written in full
                // rather than reduced to an ID.
                return Serialize(value);
            }
            else if (value is IRSProxyItem)
            {
                // The ID goes through the same rules, so a numeric ID appears as plain digits.
                return SerializeValue(((IRSProxyItem)value).ID);
            }
            else if (value is IEnumerable)
            {
                // Nested sequences reduce proxy items to their IDs, while a top-level sequence
                // (flatten false) writes each item as a full <obj>.
                return SerializeObjectArray((IEnumerable)value, true); 
            }

            return value.ToString();
        }

        private string SerializeObjectArray(IEnumerable enumerable, bool flattenIRSProxy = false) 
        {
            List<string> entries = new List<string>();
            foreach (object o in enumerable)
            {
                if (flattenIRSProxy && o is IRSProxyItem)
                {
                    entries.Add(SerializeValue(((IRSProxyItem)o).ID));
                }
                else if (o is string || o is bool || IsNumeric(o))
                {
                    entries.Add(SerializeValue(o));
                }
                else
                {
                    entries.Add(SerializeObject(o));
                }         
            }

            // For example, the values 1, 2 and 3 give "<array>1 2 3</array>".
            return string.Format("<array>{0}</array>", string.Join(" ", entries.ToArray()));
        }

        private bool IsNumeric(object value)
        {
            // char is not in the list, so a char element in a sequence goes to SerializeObject.
            return value is sbyte || value is byte || value is short || value is ushort
                || value is int || value is uint || value is long || value is ulong
                || value is float || value is double || value is decimal;
        }
    }
    public class RSXmlFormatter : MediaTypeFormatter
    {
        private RSXmlSerializer _serializer;
        public RSXmlFormatter ()
            : base()
        {
            SupportedMediaTypes.Add(new MediaTypeHeaderValue("application/xml"));
            _serializer = new RSXmlSerializer();
        }

        public override Task WriteToStreamAsync(
            Type type, object value, System.IO.Stream writeStream,
            HttpContent content, TransportContext transportContext)
        {

            if (value == null)
                return Task.FromResult<object>(null);

            return Task.Run (() => 
            {
                using (StreamWriter writer = new StreamWriter(writeStream, new UTF8Encoding(false), 1024, true))
                {
                    string xml = _serializer.Serialize(value);
                    writer.Write(xml);
                    // Flushes before disposal; disposing the writer leaves the response stream open.
                    writer.Flush();

                }
            });
        }

        public override bool CanReadType(Type type)
        {
            // Output only: request bodies never reach this formatter.
            return false;
        }

        public override bool CanWriteType(Type type)
        {
            // Types must match exactly, as in the JSON formatter; webhook results are not accepted
            // here.
            return (
                type.Equals(typeof(IRSProxyItem)) || 
          
                type.Equals(typeof(IEnumerable<>).MakeGenericType(typeof(IRSProxyItem))));
        }
    }
}
