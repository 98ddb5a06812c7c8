using System;

namespace ALNEVIO.RSProduction.Integration.IOInterface
{
    public partial class RSIoT : Module.IOInterface.Code.IIOUnit
    {
        /// <summary>
        /// Milliseconds add on top of the seconds, so (10, 250) gives epoch plus 10.25 s;
        /// out-of-range results throw ArgumentOutOfRangeException.
        /// </summary>
        public static DateTime FromUnixTime(long unixTime, double milliSeconds)
        {
            // Add the seconds and milliseconds to the epoch
            DateTime dateTime = epoch.AddSeconds(unixTime).AddMilliseconds(milliSeconds);

            // Convert to local time
            return dateTime.ToLocalTime();
        }

        public void TriggerAnalogReading(int analogInputNumber)
        {
        }
    }
}
