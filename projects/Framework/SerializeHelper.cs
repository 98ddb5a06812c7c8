/*
 * Converts between the strings used for storage and typed values, where the type is picked by an
 * entity-type Guid. DeserializeObject branches on that Guid and falls back to a default (0, false,
 * Guid.Empty, an empty string, opaque black) when input is empty or unparsable. SerializeObject
 * works the other way by runtime type, writing numbers in the invariant culture that the parse
 * branches also use. A separate pair of methods stores arbitrary objects as UTF-8 XML through
 * DataContractSerializer.
 */
using System;
using Library.DataProxy.Helpers;
using System.Windows.Media;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;
using System.Globalization;
using System.Text;
using Library.DataProxy.Model;
using System.IO;
using System.Runtime.Serialization;
using ALNEVIO.RSProduction.Data.Client.Model;

namespace ALNEVIO.RSProduction.Framework
{
    public class SerializeHelper : ISerializeHelper
    {
        /// <summary>
        /// Turns null into an empty string, so the string-valued types built below never carry a
        /// null Value.
        /// </summary>
        string MakeEmptyIfNull(string value)
        {
            if (value == null)
                return string.Empty;
            else
                return value;
        }

        /// <summary>
        /// An unrecognised Guid returns null and increments the static error counter. Parse
        /// failures inside a recognised type do not count as errors.
        /// </summary>
        public object DeserializeObject(System.Guid rsType, string value)
        {
            if (rsType == RSEntityTypes.RSDateTime)
            {
                DateTime? val;
                // Empty or non-numeric input gives a null DateTime? rather than a default date. A
                // digit string, such as the one SerializeObject writes from DateTime.ToBinary, is
                // passed to RSDateTime to rebuild the date.
                if (string.IsNullOrEmpty(value))
                {
                    val = null;
                }
                else
                {
                    Int64 uReturn;
                    if (Int64.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out uReturn) == true)
                    {
                        val = RSDateTime.DeserializeBinaryUTCDateTime(uReturn);
                    }
                    else
                    {
                        val = null;
                    }
                }

                return val;
            }
            else if (rsType == RSEntityTypes.RSString)
            {
                return MakeEmptyIfNull(value);
            }
            else if (rsType == RSEntityTypes.RSDouble)
            {
                double val = 0;
                if (!string.IsNullOrEmpty(value))
                    double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out val);
                return val;
            }
            else if (rsType == RSEntityTypes.RSBool)
            {
                bool val = false;
                if (!string.IsNullOrEmpty(value))
                    bool.TryParse(value, out val);
                return val;
            }
            else if (rsType == RSEntityTypes.RSLong)
            {
                long val = 0;
                if (!string.IsNullOrEmpty(value))
                    long.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out val);
                return val;
            }
            else if (rsType == RSEntityTypes.RSInt)
            {
                int val = 0;
                if (!string.IsNullOrEmpty(value))
                    int.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out val);
                return val;
            }
            else if (rsType == RSEntityTypes.RSGuid)
            {
                Guid val = Guid.Empty;
                if (!string.IsNullOrEmpty(value))
                {
                    // An unparsable value leaves val as Guid.Empty.
                    Guid.TryParse(value, out val);
                }
                return val;
            }
            else if (rsType == RSEntityTypes.RSLocalizedString)
            {
                return new RSLocalizedString() { Value=MakeEmptyIfNull(value) };
            }
            else if (rsType == RSEntityTypes.RSColor)
            {
                // A string longer than 7 characters is read as #AARRGGBB, so "#80FF0000" gives
                // alpha 0x80 and red 0xFF. Otherwise it is read as #RRGGBB with alpha forced to
                // 0xFF. Non-hex digits or a string shorter than 7 characters throw instead of
                // falling back.
                if (value != null && value.StartsWith("#"))
                {
                    if (value.ToString().Length > 7)
                        return Color.FromArgb(Convert.ToByte(value.Substring(1, 2), 16), Convert.ToByte(value.Substring(3, 2), 16), Convert.ToByte(value.Substring(5, 2), 16), Convert.ToByte(value.Substring(7, 2), 16));
                    else
                        return Color.FromArgb(Convert.ToByte("FF", 16), Convert.ToByte(value.Substring(1, 2), 16), Convert.ToByte(value.Substring(3, 2), 16), Convert.ToByte(value.Substring(5, 2), 16));

                }
                else
                    return Color.FromArgb(Convert.ToByte(255), Convert.ToByte(0), Convert.ToByte(0), Convert.ToByte(0));
            }
       
            else if (rsType == RSEntityTypes.RSHTMLString)
            {
                RSHTMLString ret = new RSHTMLString();
                ret.Value = MakeEmptyIfNull(value);
                return ret;
            }
            else if (rsType == RSEntityTypes.RSXAMLString)
            {
                RSXAMLString ret = new RSXAMLString();
                ret.Value = MakeEmptyIfNull(value);
                return ret;
            }
            else if (rsType == RSEntityTypes.RSPythonString)
            {
                RSPythonString ret = new RSPythonString();
                ret.Value = MakeEmptyIfNull(value);
                return ret;
            }
            else if (rsType == RSEntityTypes.RSPathString)
            {
                RSPathString ret = new RSPathString();
                ret.Value = MakeEmptyIfNull(value);
                return ret;
            }
            else if (rsType == RSEntityTypes.RSWorkflowXmlString)
            {
                RSWorkflowXmlString ret = new RSWorkflowXmlString();
                ret.Value = MakeEmptyIfNull(value);
                return ret;
            }
            else if (rsType == RSEntityTypes.RSHtmlLink)
            {
                RSHtmlWebLinkString ret = new RSHtmlWebLinkString();
                ret.Value = MakeEmptyIfNull(value);
                return ret;
            }
            else if (rsType == RSEntityTypes.RSAddress)
            {
                long iId = -1;
                Guid gEntityType = Guid.Empty;
                // Empty input is replaced with Guid.Empty and id -1, in the same "type:id" shape
                // that SerializeObject writes for addresses.
                if (string.IsNullOrEmpty(value))
                {
                    value =  gEntityType.ToString() + ":" + iId.ToString();
                }
                return new RSAddress(value);
            }
            else if (rsType == RSEntityTypes.RSObject)
            {
                // The raw string is returned unchanged, with null kept as null.
                return value;
            }
            else
            {
                _serializationErrors++;
                return null;
            }
        }

        /// <summary>
        /// Shared by all instances. It is only ever incremented, never reset, and counts unknown
        /// type Guids seen by DeserializeObject.
        /// </summary>
        private static Int64 _serializationErrors = 0;
        public static Int64 SerializationErrors
        {
            get
            {
                return _serializationErrors;
            }
        }

        public string SerializeObject(object value)
        {
            // Null becomes an empty string, which DeserializeObject reads back as the default for
            // the target type.
            if (value == null)
            {
                return string.Empty;
            }
            else if (value is DateTime)
            {
                // Converting to UTC first keeps the stored integer independent of the machine's
                // time zone; ToBinary also records the Kind.
                DateTime val = (DateTime)value;
                val=val.ToUniversalTime();
                return val.ToBinary().ToString(CultureInfo.InvariantCulture);
            }
            else if (value is string)
                return ((string)value).Replace("¤", "");
            else if (value is bool)
                return ((bool)value).ToString(CultureInfo.InvariantCulture);
            else if (value is Int64)
                return ((Int64)value).ToString(CultureInfo.InvariantCulture);
            else if (value is Int32)
                return ((Int32)value).ToString(CultureInfo.InvariantCulture);
            else if (value is double)
                return ((double)value).ToString(CultureInfo.InvariantCulture);
            else if (value is RSStringValueBase)
                return ((RSStringValueBase)value).Value.Replace("¤", "");
            else if (value is RSAddress)
            {
                // Written as "EntityType:ID", the same form DeserializeObject passes back to the
                // RSAddress constructor.
                RSAddress addr = value as RSAddress;
                return addr.EntityType.ToString() + ":" + addr.ID.ToString();
            }
            else if (value is IRSProxyItem)
            {
                // Proxy items are not stored by value and always serialize to an empty string.
                return string.Empty;
            }
            else if (value is RSLocalizedString)
            {
                return ((RSLocalizedString)value).Value.Replace("¤", "");
            }

            // Any other type falls back to ToString and, like the string branches, has every '¤'
            // removed.
            return value.ToString().Replace("¤", "");
        }

        public string SerializeNonRSPObject(object obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");

            // The serializer is built from the runtime type, so reading the text back needs
            // DeserializeNonRSPObject with a type whose data contract matches it.
            var serializer = new DataContractSerializer(obj.GetType());

            using (MemoryStream memoryStream = new MemoryStream())
            {

                serializer.WriteObject(memoryStream, obj);
                // GetBuffer returns the whole internal buffer, which can be longer than the data
                // written. Position after writing marks the written length, so only those bytes
                // are decoded.
                return Encoding.UTF8.GetString(memoryStream.GetBuffer(), 0, (int)memoryStream.Position);
            }
        }

        public T DeserializeNonRSPObject<T>(string serialized)
        {
            if (serialized == null)
                throw new ArgumentNullException("serialized");

            var deserializer = new DataContractSerializer(typeof(T));

            using (var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(serialized)))
            {
                // Malformed XML, or XML that does not match the contract of T, makes ReadObject
                // throw.
                return (T)deserializer.ReadObject(memoryStream);
            }
        }
    }
}
