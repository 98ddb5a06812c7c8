/*
 * Holds one chart data point as plain properties: a caption, a raw value, its display text and a
 * WPF color.
 */
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{
    public class DataPointItem
    {
        public string Caption { get; set; }
        public object Value { get; set; }
        public string DisplayValue { get; set; }
        public Color Color { get; set; }
    }
}
