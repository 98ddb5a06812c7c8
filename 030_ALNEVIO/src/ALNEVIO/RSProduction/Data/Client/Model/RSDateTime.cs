using System;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    /// <summary>
    /// The time the program stamps its records with.
    /// </summary>
    public static class RSDateTime
    {
        public static DateTime Now
        {
            get { return DateTime.Now; }
        }
    }
}
