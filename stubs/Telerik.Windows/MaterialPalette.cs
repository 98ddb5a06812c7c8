// Stand-in for Telerik UI for WPF's Material theme palette (Telerik.Windows.Controls.MaterialPalette):
// the theme's colours, which the client's colour tuner reads and sets.
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    public class MaterialPalette
    {
        /// <summary>The palette of the running theme.</summary>
        public static MaterialPalette Palette { get; } = new MaterialPalette();

        public Color AccentHoverColor { get; set; }
        public Color AccentNormalColor { get; set; }
        public Color AccentPressedColor { get; set; }
        public Color AlternativeColor { get; set; }
        public Color ComplementaryColor { get; set; }
        public Color DividerColor { get; set; }
        public Color IconColor { get; set; }
        public Color MainColor { get; set; }
        public Color MarkerColor { get; set; }
        public Color MarkerInvertedColor { get; set; }
        public Color PrimaryColor { get; set; }
        public Color PrimaryFocusColor { get; set; }
        public Color PrimaryHoverColor { get; set; }
        public Color PrimaryNormalColor { get; set; }
        public Color PrimaryPressedColor { get; set; }
        public Color ReadOnlyBackgroundColor { get; set; }
        public Color ReadOnlyBorderColor { get; set; }
        public Color RippleColor { get; set; }
        public Color ValidationColor { get; set; }
    }
}
