using System;
using System.Collections.Generic;
using System.Dynamic;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Date and time in the current culture's short forms, e.g. "2024-03-01 14:05".
        /// </summary>
        public static string GetShortDateTimeString(this DateTime dateTime)
        {
            return dateTime.ToShortDateString() + " " + dateTime.ToShortTimeString();
        }
    }
}

namespace ALNEVIO.RSProduction.Utils.JSON
{
    public static class ExpandoObjectExtensions
    {
        /// <summary>
        /// True when the parsed object carries a member of that name.
        /// </summary>
        public static bool HasExpandoProperty(this ExpandoObject expando, string name)
        {
            return ((IDictionary<string, object>)expando).ContainsKey(name);
        }
    }
}
