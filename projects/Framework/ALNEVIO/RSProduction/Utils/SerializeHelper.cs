/*
 * Converts repository values between their stored string form and typed .NET objects, choosing the
 * conversion from a type Guid on the way in and from the runtime type of the value on the way out.
 * DeserializeObject and SerializeObject are meant to round-trip: dates are written as the binary
 * form of their UTC value and read back as local time, and addresses use a "type:id" text form in
 * both directions. Type Guids that DeserializeObject does not handle return null and increment a
 * static counter that SerializationErrors exposes. The two NonRSP methods handle arbitrary objects
 * as UTF-8 data-contract XML instead.
 */
namespace ALNEVIO.RSProduction.Utils
{
    using DataRepositoryShared;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Text;
    using System.Windows.Media;
    using Library.DataProxy.Helpers;

    using System.Windows;
    using ALNEVIO.RSProduction.Framework.Data.Model;
    using Library.Specific.WPF.Implementation;
    using Library.DataProxy.Model;

    public class SerializeHelper : ISerializeHelper  //WPF Specific!
    {
        /// <summary>
        /// Shared by every instance and only ever incremented; it counts DeserializeObject calls
        /// whose type Guid matched no branch.
        /// </summary>
        private static long _serializationErrors;
        /// <summary>
        /// The string-like branches of DeserializeObject use this so they never hand back a null
        /// Value.
        /// </summary>
        private string MakeEmptyIfNull(string value) => value == null ? string.Empty : value;

        /// <summary>
        /// Deserializes the object.
        /// </summary>
        /// <param name="rsType">Type of the rs.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public object DeserializeObject(Guid rsType, string value)
        {
            // The branches compare rsType against each RSEntityTypes Guid in turn, and each one
            // returns a boxed value. Empty or unparseable input gives that type's default rather
            // than an exception, so a failed parse cannot be told apart from a stored zero, false
            // or empty Guid.
            if (rsType == RSEntityTypes.RSDateTime)
            {
                DateTime? result = null;

                long dateTimeLong;
                if (!string.IsNullOrEmpty(value))
                {
                    // The text is the Int64 that SerializeObject writes from DateTime.ToBinary on
                    // a UTC value, so FromBinary restores it and ToLocalTime moves it back into
                    // this machine's zone. If the text is empty or not a number, result stays
                    // null.
                    if (long.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out dateTimeLong))
                    {
                        result = DateTime.FromBinary(dateTimeLong).ToLocalTime();
                    }
                }

                return result;
            }
            else if (rsType == RSEntityTypes.RSString)
            {
                return MakeEmptyIfNull(value);
            }
            else if (rsType == RSEntityTypes.RSDouble)
            {
                var result = default(double);

                if (!string.IsNullOrEmpty(value))
                {
                    // TryParse leaves result at 0 when it fails, so "abc" deserializes to 0.0. The
                    // invariant culture means only '.' is accepted as the decimal point.
                    double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
                }

                return result;
            }
            else if (rsType == RSEntityTypes.RSBool)
            {
                var result = default(bool);

                if (!string.IsNullOrEmpty(value))
                {
                    // bool.TryParse only accepts "True" or "False", in any case and with
                    // surrounding spaces, which matches what SerializeObject writes; any other
                    // text gives false.
                    bool.TryParse(value, out result);
                }

                return result;
            }
            else if (rsType == RSEntityTypes.RSLong)
            {
                var result = default(long);

                if (!string.IsNullOrEmpty(value))
                {
                    // NumberStyles.Number also accepts invariant group separators, so "1,234"
                    // parses to 1234.
                    long.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out result);
                }

                return result;
            }
            else if (rsType == RSEntityTypes.RSInt)
            {
                var result = default(int);

                if (!string.IsNullOrEmpty(value))
                {
                    int.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out result);
                }

                return result;
            }
            else if (rsType == RSEntityTypes.RSGuid)
            {
                var result = default(Guid);

                if (!string.IsNullOrEmpty(value))
                {
                    // Unparseable text leaves result at Guid.Empty.
                    Guid.TryParse(value, out result);
                }

                return result;
            }
            else if (rsType == RSEntityTypes.RSLocalizedString)
            {
                return new RSLocalizedString { Value = MakeEmptyIfNull(value) };
            }
            else if (rsType == RSEntityTypes.RSColor)
            {
                // Only text beginning with '#' is read as hex. Anything else, null included, drops
                // through to the opaque black default below.
                if (value != null && value.StartsWith("#"))
                {
                    // Hex ARGB
                    if (value.ToString().Length > 7)
                    {
                        // Has alpha
                        byte A = Convert.ToByte(value.Substring(1, 2), 16);
                        // With alpha, the layout is #AARRGGBB: "#80FF0000" gives A=0x80, R=0xFF,
                        // G=0 and B=0, a half-transparent red.
                        byte R = Convert.ToByte(value.Substring(3, 2), 16);
                        byte G = Convert.ToByte(value.Substring(5, 2), 16);
                        byte B = Convert.ToByte(value.Substring(7, 2), 16);
                        return Color.FromArgb(A, R, G, B);
                    }
                    else
                    {
                        // Without alpha, the layout is #RRGGBB and alpha is forced to 0xFF:
                        // "#00FF00" gives opaque green.
                        byte A = Convert.ToByte("FF", 16);
                        byte R = Convert.ToByte(value.Substring(1, 2), 16);
                        byte G = Convert.ToByte(value.Substring(3, 2), 16);
                        byte B = Convert.ToByte(value.Substring(5, 2), 16);
                        return Color.FromArgb(A, R, G, B);
                    }
                }

                // This is the fallback for null or non-hex text: A=255 and R, G and B all 0.
                return Color.FromArgb(Convert.ToByte(255), Convert.ToByte(0), Convert.ToByte(0), Convert.ToByte(0));
            }
            else if (rsType == RSEntityTypes.RSHTMLString)
            {
                var result = new RSHTMLString();
                    result.Value = MakeEmptyIfNull(value);

                return result;
            }
            else if (rsType == RSEntityTypes.RSXAMLString)
            {
                var result = new RSXAMLString();
                    result.Value = MakeEmptyIfNull(value);

                return result;
            }
            else if (rsType == RSEntityTypes.RSPythonString)
            {
                var result = new RSPythonString();
                    result.Value = MakeEmptyIfNull(value);

                return result;
            }
            else if (rsType == RSEntityTypes.RSPathString)
            {
                var result = new RSPathString();
                    result.Value = MakeEmptyIfNull(value);

                return result;
            }
            else if (rsType == RSEntityTypes.RSWorkflowXmlString)
            {
                var result = new RSWorkflowXmlString();
                    result.Value = MakeEmptyIfNull(value);

                return result;
            }
            else if (rsType == RSEntityTypes.RSHtmlLink)
            {
                var result = new RSHtmlWebLinkString();
                    result.Value = MakeEmptyIfNull(value);

                return result;
            }
            else if (rsType == RSEntityTypes.RSAddress)
            {
                // An empty value is replaced with an empty type Guid and ID -1 in the same
                // "type:id" form that SerializeObject produces, so the RSAddress constructor
                // always receives that shape.
                long ID = -1;
                Guid EntityTypeId = Guid.Empty;

                //for empty address
                if (string.IsNullOrEmpty(value))
                {
                    value = EntityTypeId.ToString() + ":" + ID.ToString();
                }

                return new RSAddress(value);
            }
            else if (rsType == RSEntityTypes.RSObject)
            {
                // RSObject values are handed back as the raw string with no conversion.
                return value;
            }

            // This is reached only when no branch matched the Guid. The counter is the only trace
            // of the miss.
            _serializationErrors++;
            return null;    //can not deserialize this type of value
        }


        public static long SerializationErrors => _serializationErrors;

        /// <summary>
        /// Serializes the object.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>

        public string SerializeObject(object value)
        {
            // Null becomes the empty string. For a nullable date this reads back as null, because
            // the RSDateTime branch of DeserializeObject returns null on empty input.
            if (value == null)
            {
                return string.Empty;
            }
            else
            {
                if (value is DateTime)
                {
                    var v = (DateTime)value;
                    // The value is converted to UTC before ToBinary, so DeserializeObject's
                    // ToLocalTime gives back the same instant on any machine.
                    v = v.ToUniversalTime();

                    return v.ToBinary().ToString(CultureInfo.InvariantCulture);
                }
                else if (value is string)
                {
                    return (string)value;
                }
                else if (value is bool)
                {
                    return ((bool)value).ToString(CultureInfo.InvariantCulture);
                }
                else if (value is long)
                {
                    return ((long)value).ToString(CultureInfo.InvariantCulture);
                }
                else if (value is int)
                {
                    return ((int)value).ToString(CultureInfo.InvariantCulture);
                }
                else if (value is double)
                {
                    return ((double)value).ToString(CultureInfo.InvariantCulture);
                }
                else if (value is RSStringValueBase)
                {
                    return ((RSStringValueBase)value).Value;
                }
                else if (value is RSAddress)
                {
                    var addr = value as RSAddress;

                    // This writes the "entityTypeGuid:id" form that the RSAddress branch of
                    // DeserializeObject hands to the RSAddress constructor.
                    return addr.EntityType.ToString() + ":" + addr.ID.ToString();
                }
                else if (value is IRSProxyItem)
                {
                    // Proxy items are deliberately not persisted and always serialize to an empty
                    // string.
                    return string.Empty;
                }
                else if (value is RSLocalizedString)
                {
                    return ((RSLocalizedString)value).Value;
                }
                else
                {
                    // Any other type falls back to ToString, which gives no matching
                    // DeserializeObject branch unless the caller passes a type Guid that reads
                    // that text.
                    return value.ToString();
                }
            }
        }



        #region serialization/deserialization

        /// <summary>
        /// Serialize object of any RS or non RS type
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public string SerializeNonRSPObject(object obj) //WPF Specific!!!
        {
            if (obj == null) throw new ArgumentNullException("obj");

            // The serializer is built for the runtime type of obj, not the declared type, so
            // derived types are written with their own contract.
            var dcs = new DataContractSerializer(obj.GetType());
            var ms = new MemoryStream();
            dcs.WriteObject(ms, obj);

            // GetBuffer returns the whole internal array, which can be longer than what was
            // written. Only the first Position bytes are decoded.
            return Encoding.UTF8.GetString(ms.GetBuffer(), 0, (int)ms.Position);
        }

        /// <summary>
        /// Deserialize object of any RS or non RS type
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="serialized"></param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "False alarm should not dispose returning stream")]
        public T DeserializeNonRSPObject<T>(string serialized) //WPF Specific!!!
        {
            if (serialized == null) throw new ArgumentNullException("serialized");

            // The serializer is built for typeof(T), so the XML root must match T's data contract,
            // for example output that SerializeNonRSPObject produced from an object of type T.
            var dcs = new DataContractSerializer(typeof(T));
            var ms = new MemoryStream(Encoding.UTF8.GetBytes(serialized));

            return (T)dcs.ReadObject(ms);
        }

        #endregion serialization/deserialization
    }
}
