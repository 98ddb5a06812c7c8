/*
 * Extends the partial stop item with a micro-stop flag computed from its interval length, and
 * holds an attached OEE data item.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class RSStopItem : IRSProxyItem, INotifyPropertyChanged, IComparable<RSStopItem>
    {
        /// <summary>
        /// interval duration greater or smaller then OEE Prod alarm.
        /// </summary>
        public bool IsMicroStop
        {
            get
            {
                // Strictly less than, so a stop lasting exactly the threshold is not a micro stop;
                // e.g. 45 seconds against a threshold of 60 gives true.
                return (this.IntervalEnd - this.IntervalStart).TotalSeconds < ProductionStopThreshold;
            }
        }

        public RSOEEDataItem OEEMetaDataItem { get; set; }
    }
}
