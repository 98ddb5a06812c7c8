/*
 * Describes one production status span with its caption, colour, and energy, emission and cost
 * figures.
 */
using System;
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public class ProductionStatusInterval
    {
        public DateTime Start { get; set; }

        /// <summary>
        /// End starts at DateTime.MinValue, so Duration is negative until End is assigned a time
        /// after Start.
        /// </summary>
        DateTime end = DateTime.MinValue;
        public DateTime End
        {
            get
            {
                return this.end;
            }
            set
            {
                this.end = value;
            }
        }
        public TimeSpan Duration
        {
            get
            {
                return this.End - this.Start;
            }
        }
        public string Caption { get; set; }
        public Brush StatusColor { get; set; }

        public double kWh { get; set; }

        public double Emisson { get; set; }

        public double Cost { get; set; }
    }
}
