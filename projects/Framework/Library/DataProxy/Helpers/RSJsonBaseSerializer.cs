/*
 * Builds JSON text by reflection. Serialize picks array or object form, and SerializeObject writes
 * each public property marked with DataMember through SerializeValue. SerializeValue formats
 * strings, dates, booleans and numbers itself and hands nested objects and collections back to
 * SerializeObject or SerializeObjectArray. The flattenRSProxy flag decides whether an IRSProxyItem
 * is written as its ID alone or in full. A type with no DataMember properties is passed whole to
 * JsonService.SerializeToJSON.
 */
using DataRepositoryShared;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Messages;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Utils.JSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Serialization;
using System.Security;
using System.Text;
using ALNEVIO.RSProduction.Utils.JSON;

namespace Library.DataProxy.Helpers
{
    public class RSJsonBaseSerializer
    {
        public virtual string Serialize(object item)
        {
            var resultStr = new StringBuilder();

            // A string is also IEnumerable, so a string passed here is written as an array with
            // one entry per character.
            if (item is IEnumerable)
            {
                resultStr.Append(SerializeObjectArray((IEnumerable)item));
            }
            else
            {
                resultStr.Append(SerializeObject(item));
            }

            return resultStr.ToString();
        }

        /// <summary>
        /// On .NET Framework this attribute lets the catch below receive an
        /// AccessViolationException.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public string SerializeObject(object item, bool flattenRSProxy = true)
        {
            try
            {
                var resultStr = new StringBuilder();

                PropertyInfo[] properties = item.GetType().GetProperties().Where(p => Attribute.IsDefined(p, typeof(DataMemberAttribute))).ToArray();

                if (properties.Length > 0)
                {
                    resultStr.Append("{\n");
                    // The counter only advances when a property serializes, so a property whose
                    // getter or value throws is dropped, and Take(counter) leaves out the unused
                    // slots. With Name="A" and Count=3 the result is {\n"Name":"A",\n"Count":3}.
                    var tmpArr = new string[properties.Length];

                    int counter = 0;
                    foreach (PropertyInfo property in properties)
                    {
                        try
                        {
                            tmpArr[counter] = string.Format("\"{0}\":{1}", property.Name, SerializeValue(property.GetValue(item), flattenRSProxy));
                            counter++;
                        }
                        catch (AccessViolationException ex)
                        {
                            throw ex;
                        }
                        catch (Exception)
                        {
                        }
                    }

                    resultStr.Append(string.Join(",\n", tmpArr.Take(counter)));
                    resultStr.Append("}");
                }
                else
                {
                    resultStr.Append(JsonService.SerializeToJSON(item));
                }

                return resultStr.ToString();

            }
            catch (AccessViolationException ex)
            {
                new Log().Error(string.Format("Crash occured with item: {0}, GUID: {1} \n {2}", item.GetType().Name, item.GetType().GUID, ex), "SerializeObject");

                // The log entry records the type name and GUID, then the process ends with exit
                // code 1, so the return that follows is never reached.
                System.Environment.Exit(1);
                return null;
            }
           
        }

        private string SerializeValue(object value, bool flattenRSProxy = true)
        {
            if (value == null)
            {
                return "null";
            }

            if (value is string)
            {
                return EscapeString((string) value);
            }
            
            if (value is DateTime)
            {
                DateTime dt = (DateTime) value;
                // ToUniversalTime treats a DateTime of Unspecified kind as local time, so such a
                // value is shifted before the Z suffix is written.
                return "\"" + dt.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ") + "\"";
            }
            
            if (value is bool)
            {
                // bool.ToString gives "True" or "False", and lowercasing turns these into JSON
                // literals.
                return value.ToString().ToLower();
            }

            if (IsNumeric(value))
            {
                try
                {
                    // Dynamic dispatch calls the numeric type's own ToString(IFormatProvider), so
                    // 1.5 is written as 1.5 under any culture. The comma replacement below is used
                    // only when that call throws.
                    return ((dynamic)value).ToString(CultureInfo.InvariantCulture);
                }
                catch
                { }

                return value.ToString().Replace(',', '.');
            }

            // This is checked before IRSProxyItem, so an item of this type is never reduced to its
            // ID.
            if (value is RSOEEDataItem)
            {
                return Serialize(value);
            }

            if (value is IRSProxyItem)
            {
                if (flattenRSProxy)
                    return SerializeValue(((IRSProxyItem)value).ID, true);

                // Properties of the unflattened item still use the default flattenRSProxy of true,
                // so proxies nested inside it are written as IDs.
                return SerializeObject(value);
            }
            
            if (value is IEnumerable)
            {   
                return SerializeObjectArray((IEnumerable)value, flattenRSProxy);
            }

            return SerializeObject(value);
        }

        /// <summary>
        /// Serialize calls this without the flag, so top-level elements are written in full. With
        /// the flag set, proxies with IDs 5 and 7 give [5,7]. Other elements always go through
        /// SerializeObject, so an int element falls through to JsonService.
        /// </summary>
        protected string SerializeObjectArray(IEnumerable enumerable, bool flattenIRSProxy = false)
        {
            var list = new List<string>();

            foreach (var item in enumerable)
            {
                if (flattenIRSProxy && item is IRSProxyItem)
                {
                    list.Add(SerializeValue(((IRSProxyItem)item).ID));
                }
                else
                {
                    list.Add(SerializeObject(item));
                }
           
            }

            return string.Format("[{0}]", string.Join(",", list.ToArray()));
        }
            

        private string EscapeString(string str)
        {
            if (string.IsNullOrEmpty(str))
                return "\"\"";

            char c;
            int i;
            int len = str.Length;

            // The extra capacity covers the two quotes and a few escapes. The builder grows if
            // more are needed.
            var sb = new StringBuilder(len + 4);
            sb.Append('"');

            for (i = 0; i < len; i += 1)
            {
                c = str[i];
                switch (c)
                {
                    case '\\':
                    case '"':
                        sb.Append('\\');
                        sb.Append(c);
                        break;
                    // For example, a"b/c becomes "a\"b\/c".
                    case '/':
                        sb.Append('\\');
                        sb.Append(c);
                        break;
                    case '\b':
                        sb.Append("\\b");
                        break;
                    case '\t':
                        sb.Append("\\t");
                        break;
                    case '\n':
                        sb.Append("\\n");
                        break;
                    case '\f':
                        sb.Append("\\f");
                        break;
                    case '\r':
                        sb.Append("\\r");
                        break;
                    default:
                        sb.Append(c);
                        break;
                }
            }

            sb.Append('"');
            return sb.ToString();
        }

        private bool IsNumeric(object value)
        {
            // char is not in this list, so a char value goes through SerializeObject instead.
            return value is sbyte
                   || value is byte
                   || value is short
                   || value is ushort
                   || value is int
                   || value is uint
                   || value is long
                   || value is ulong
                   || value is float
                   || value is double
                   || value is decimal;
        }
    }
}
