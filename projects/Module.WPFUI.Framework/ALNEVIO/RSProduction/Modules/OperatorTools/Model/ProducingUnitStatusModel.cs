/*
 * Holds one status period for display: its start moment, length in the unit StatusLength uses,
 * color, status text and a visibility setting for the duration. StatusTime, StartDate and
 * StartTime are recomputed on every read from StatusLength and StatusStart, and Foreground is
 * derived from Color by a contrast converter, so only the settable properties carry state.
 */
namespace ALNEVIO.RSProduction.Modules.OperatorTools.Model
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using ALNEVIO.RSProduction.Framework.UI.Converters;
    using ALNEVIO.RSProduction.Utils.Time;

    public class ProducingUnitStatusModel
    {
        public DateTime StatusStart { get; set; }
              
        public double StatusLength { get; set; }

        public string StatusTime
        {
            get
            {
                return StatusLength.FormatTimeSpan(false);
            }
        }

        public string StartDate
        {
            get
            {
                return StatusStart.GetShortDateString();
            }
        }

        public string StartTime
        {
            get
            {
                // "HH" is the 24-hour clock, so a start at 2:05:09 PM shows as 14:05:09.
                return StatusStart.ToString("HH:mm:ss");
            }
        }

        public Color Color { get; set; }

        public string Status { get; set; }

        public Visibility ShowDuration { get; set; }

        public Color Foreground
        {
            get
            {
                // A new converter is built on every read, and Convert gets only the color, with
                // target type, parameter and culture all null.
                var converter = new ColorContrastConverter();
                return (Color)converter.Convert(this.Color, null, null, null);
            }
        }
    }
}
