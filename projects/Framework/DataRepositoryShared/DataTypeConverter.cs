using System;
using System.Collections.Generic;

namespace DataRepositoryShared {
    /// <summary>
    /// Builds identifiers whose leading digits carry a number or text and whose tail comes from a
    /// type's identifier, so values from different types stay distinct.
    /// </summary>
    public static class DataTypeConverter {
        /// <summary>
        /// Converts from a Long to a Guid
        /// </summary>
        /// <param name="value"></param>
        /// <param name="InstanceOfType">Type of the object which should be used for the GUID</param>
        /// <returns>A Guid based on the Long</returns>
        public static Guid ConvertLongToGuid(long value, object InstanceOfType) {
            Guid guid = GetGuid(InstanceOfType.GetType());
            return ConvertLongToGuid(value, guid.ToString());
        }
        /// <summary>
        /// A GuidOvverideAttribute on the type, or inherited from a base class, wins over the
        /// runtime type GUID; its TypeGuid must parse as a Guid.
        /// </summary>
        public static Guid GetGuid(Type type) {
            object[] customAttributes = type.GetCustomAttributes(typeof(GuidOvverideAttribute), true);
            if (customAttributes.Length > 0)
                return new Guid(((GuidOvverideAttribute)customAttributes[0]).TypeGuid);
            else
                return type.GUID;
            
        }

        public static Guid ConvertStringToGuidWithGuidType(string value, Guid GuidOfType) {
            return ConvertToGuid(GuidOfType.ToString(), value);
        }

        /// <summary>
        /// The number's decimal digits replace the leading groups of GuidString, so only digits 0-9
        /// ever appear there. For example, 42 gives "00000042" followed by GuidString from its
        /// ninth character onward. Above 8 digits the first two groups are used, and above 12
        /// digits the first three; GuidString must be in the hyphenated 36-character form for the
        /// Substring offsets to line up.
        /// </summary>
        public static Guid ConvertLongToGuid(long value, string GuidString) {
           

            if (value > 9999999999999999L)
                return new Guid(value.ToString("00000000-0000-0000-0000") + GuidString.Substring(23));
            if (value > Math.Pow(10, 12) - 1)
                return new Guid(value.ToString("00000000-0000-0000") + GuidString.Substring(18));
            if (value > Math.Pow(10, 8) - 1)
                return new Guid(value.ToString("00000000-0000") + GuidString.Substring(13));
            return new Guid(value.ToString("00000000") + GuidString.Substring(8));
        }

        /// <summary>
        /// Converts a list of longs to a list of Guids
        /// </summary>
        /// <param name="value"></param>
        /// <param name="InstanceOfType">Type of the object which should be used for the GUID</param>
        /// <returns></returns>
        public static List<Guid> ConvertLongListToGuidList(List<long> value, object InstanceOfType) {
            // The list is converted with ConvertLongToGuid on the instance, which resolves the
            // type identifier again for every element.
            Type t = InstanceOfType.GetType();
            Guid typeGuid = GetGuid(t);

            List<Guid> result = new List<Guid>();
            foreach (long i in value) {
                result.Add(ConvertLongToGuid(i, InstanceOfType));
            }
            return result;
        }

        /// <summary>
        /// Converts a list of longs to a list of Guids
        /// </summary>
        /// <param name="value"></param>
        /// <param name="GuidString">Guid which should be used as the base of the GUID</param>
        /// <returns></returns>
        public static List<Guid> ConvertLongListToGuidList(List<long> value, string GuidString) {
            List<Guid> result = new List<Guid>();
            foreach (long i in value) {
                result.Add(ConvertLongToGuid(i, GuidString));
            }
            return result;
        }

        /// <summary>
        /// Converts a long to a Guid
        /// </summary>
        /// <param name="value"></param>
        /// <param name="InstanceOfType"></param>
        /// <returns></returns>
        public static List<Guid> ConvertLongToGuidList(long value, object InstanceOfType) {
            Type t = InstanceOfType.GetType();
            Guid typeGuid = GetGuid(t);

            List<Guid> result = new List < Guid>();
            result.Add(ConvertLongToGuid(value, InstanceOfType));
            return result;
        }
        
        /// <summary>
        /// Converts a long to a Guid
        /// </summary>
        /// <param name="value"></param>
        /// <param name="GuidString"></param>
        /// <returns></returns>
        public static List<Guid> ConvertLongToGuidList(long value, string GuidString) {
            List<Guid> result = new List<Guid>();
            result.Add(ConvertLongToGuid(value, GuidString));
            return result;
        }
        /// <summary>
        /// Converts a string to a Guid
        /// </summary>
        /// <param name="value"></param>
        /// <param name="InstanceOfType"></param>
        /// <returns></returns>
        public static Guid ConvertStringToGuid(string value, object InstanceOfType) {

            return ConvertToGuid(InstanceOfType.GetType(), value);
        }

        /// <summary>
        /// Reverses by UTF-16 code unit, so surrogate pairs come out swapped.
        /// </summary>
        public static string Reverse(string str) {
            int n = str.Length;
            char[] arr = new char[n];
            for (int i = 0; i < n; i++) {
                arr[i] = str[n - 1 - i];
            }
            return new string(arr);
        }

        /// <summary>
        /// Uses type.GUID directly, so a GuidOvverideAttribute is not applied on this path, unlike
        /// GetGuid.
        /// </summary>
        private static Guid ConvertToGuid(Type t, string text) {
            return ConvertToGuid(t.GUID.ToString(), text);
        }

        /// <summary>
        /// The text is reversed before encoding, so its last characters lead the identifier.
        /// Hyphens are inserted at the standard group offsets as the hex grows.
        /// </summary>
        private static Guid ConvertToGuid(string typeGuid, string text) {
            string hex = ConvertToHex(Reverse(text));
            if (hex.Length > 8) {
                hex = hex.Insert(8, "-");
                if (hex.Length > 13) {
                    hex = hex.Insert(13, "-");
                    if (hex.Length > 18) {
                        hex = hex.Insert(18, "-");
                        if (hex.Length > 23) {
                            hex = hex.Insert(23, "-");
                        }
                    }

                }
            }
            // Up to 30 characters come from the text and the rest from typeGuid at the same
            // offsets; longer text is cut to 30 characters. With "ab", the reversed text "ba"
            // becomes hex "6261", and typeGuid supplies everything from offset 4 on.
            if (hex.Length < 30) {
                return new Guid(hex + typeGuid.Substring(hex.Length));
            }
            return new Guid(hex.Substring(0, 30) + typeGuid.ToString().Substring(30));
        }

        /// <summary>
        /// Each character is written as at least two lowercase hex digits; characters above 0xFF
        /// give more than two, which shifts the later groups.
        /// </summary>
        public static string ConvertToHex(string asciiString) {
            string hex = "";
            string input = asciiString;
            for (int i = 0; i < input.Length; i++) {
                int c = input[i];
                hex += String.Format("{0:x2}", Convert.ToUInt32(c.ToString()));
            }
            return hex;
        }
    }
}
