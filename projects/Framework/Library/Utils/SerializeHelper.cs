using System;
using System.Globalization;

namespace Library.Utils
{
    /// <summary>
    /// Plain text and byte forms of values for the data logs: FormatJSONValue writes "name:value"
    /// with nothing between fields, so readers find a field by its label; dates in round-trip form.
    /// </summary>
    public static class SerializeHelper
    {
        public static string FormatJSONValue(string name, object value)
        {
            string text;
            if (value is DateTime)
                text = ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
            else if (value is IFormattable)
                text = ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
            else
                text = value == null ? "" : value.ToString();
            return name + ":" + text;
        }

        public static byte[] GetBytes(long value)
        {
            return BitConverter.GetBytes(value);
        }

        public static byte[] GetBytes(double value)
        {
            return BitConverter.GetBytes(value);
        }
    }
}
