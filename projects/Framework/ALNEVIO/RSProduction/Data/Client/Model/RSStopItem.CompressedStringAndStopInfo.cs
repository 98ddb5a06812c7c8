/*
 * Turns a stop into a compact pipe-separated string with times relative to a shift start, and
 * declares a holder for stop counts and total stop time.
 */
using System;
using System.ComponentModel;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class RSStopItem : IRSProxyItem, INotifyPropertyChanged, IComparable<RSStopItem>
    {
        public partial class CompressedStop
        {
            /// <summary>
            /// The result is the start offset in seconds rounded up, then the duration rounded to
            /// one decimal, then optional IDs and a comment. For example, a stop starting 90.2 s
            /// into the shift, lasting 30.04 s, with reason 5 and no station gives "91|30|5".
            /// </summary>
            public string ToCompressedString(dynamic shift){
                int stationID = 0;
                int reasonID = 0;

                if (StopReason != null) {
                    reasonID = StopReason.DataFieldID;
                }

                if (Station != null) {
                    stationID = Station.DataFieldID;
                }


                string additionalFields = "";

                // The reason is written even when it is 0, so the station ID always sits in the
                // fourth field.
                if (stationID != 0) {
                    additionalFields = "|" + reasonID.ToString() + "|" + stationID.ToString();
                }

                if(reasonID != 0 && stationID == 0) {
                    additionalFields = "|" + reasonID.ToString();
                }

                if (!string.IsNullOrEmpty(Comment)) {
                    // Pipes become dots so the comment cannot be split into extra fields.
                    additionalFields += "§" + Comment.Replace("|", ".");
                }

                return Math.Ceiling((IntervalStart - shift.IntervalStart).TotalSeconds).ToString() +
                    "|" + Math.Round((IntervalEnd - IntervalStart).TotalSeconds, 1).ToString(System.Globalization.CultureInfo.InvariantCulture) +
                    additionalFields;
            }
        }

        public class StopInfo
        {
            public long NoOfProductionStops { get; set; }
            public long NoOfMicroStops { get; set; }
            public double StopTime { get; set; }
        }
    }
}
