/*
 * Supplies a fixed palette as static Color values with matching SolidColorBrush properties. Base
 * colors live in private static fields. Semantic names such as Good, Warning, Bad and Selected
 * read through the base properties, so one field decides both. Each brush getter builds a new
 * SolidColorBrush on every read, so consumers get separate instances and a change to one never
 * reaches another. Every setter body is empty, so assigning a property compiles but leaves the
 * palette unchanged.
 */
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Framework.UI.IxnoLor
{
    public static class IxnoLor
    {
        /// <summary>
        /// Color.FromArgb takes alpha first; 255 is fully opaque, so this is opaque RGB 0, 128, 0.
        /// </summary>
        private static Color green = Color.FromArgb(255, 0, 128, 0);
        public static Color Green
        {
            get { return green; }
            set { }
        }
        public static SolidColorBrush GreenBrush
        {
            // Because each read creates a fresh brush, two reads of GreenBrush are different
            // objects; compare their Color values rather than the brush references.
            get { return new SolidColorBrush(green); }
            set { }
        }

        private static Color lightGreen = Color.FromArgb(255, 119, 229, 119);
        public static Color LightGreen
        {
            get { return lightGreen; }
            set { }
        }
        public static SolidColorBrush LightGreenBrush
        {
            get { return new SolidColorBrush(lightGreen); }
            set { }
        }

        private static Color yellow = Color.FromArgb(255, 253, 253, 22);
        public static Color Yellow
        {
            get { return yellow; }
            set { }
        }
        public static SolidColorBrush YellowBrush
        {
            get { return new SolidColorBrush(yellow); }
            set { }
        }

        private static Color orange = Color.FromArgb(255, 243, 143, 0);
        public static Color Orange
        {
            get { return orange; }
            set { }
        }
        public static SolidColorBrush OrangeBrush
        {
            get { return new SolidColorBrush(orange); }
            set { }
        }

        /// <summary>
        /// Hex strings here use #AARRGGBB, so a leading FF is opaque. ConvertFromString returns
        /// object, hence the cast.
        /// </summary>
        private static Color gsOrange = (Color)ColorConverter.ConvertFromString("#FFF66739");
        public static SolidColorBrush GsSignatureOrange
        {
            get { return new SolidColorBrush(gsOrange); }
            set { }
        }

        private static Color gsBlue = (Color)ColorConverter.ConvertFromString("#FF0075A3");
        /// <summary>
        /// Reads gsLightBlue (#FF5999D9); the #FF0075A3 value in gsBlue is served by
        /// GsSignatureBlue below.
        /// </summary>
        public static SolidColorBrush GsSignatureLightBlue
        {
            get { return new SolidColorBrush(gsLightBlue); }
            set { }
        }

        /// <summary>
        /// It is declared after the property that reads it, which causes no problem. Static field
        /// initializers run before any static field is read, and the getter reads the field only
        /// when called.
        /// </summary>
        private static Color gsLightBlue = (Color)ColorConverter.ConvertFromString("#FF5999D9");
        public static SolidColorBrush GsSignatureBlue
        {
            get { return new SolidColorBrush(gsBlue); }
            set { }
        }

        private static Color lightGray = Color.FromArgb(255, 249, 249, 249);
        public static Color LightGray
        {
            get { return lightGray; }
            set { }
        }
        public static SolidColorBrush LightGrayBrush
        {
            get { return new SolidColorBrush(lightGray); }
            set { }
        }

        private static Color red = Color.FromArgb(255, 187, 16, 16);
        public static Color Red
        {
            get { return red; }
            set { }
        }
        public static SolidColorBrush RedBrush
        {
            get { return new SolidColorBrush(red); }
            set { }
        }

        /// <summary>
        /// Parsed as #AARRGGBB: opaque, with red, green and blue each 0xFA, which is 250.
        /// </summary>
        private static Color darkBlue = (Color)ColorConverter.ConvertFromString("#FFFAFAFA");
        public static Color DarkBlue
        {
            get { return darkBlue; }
            set { }
        }
        public static SolidColorBrush DarkBlueBrush
        {
            get { return new SolidColorBrush(darkBlue); }
            set { }
        }

        private static Color blue = Color.FromArgb(255, 0, 138, 255);
        public static Color Blue
        {
            get { return blue; }
            set { }
        }
        public static SolidColorBrush BlueBrush
        {
            get { return new SolidColorBrush(blue); }
            set { }
        }

        private static Color gsDarkGray = (Color)ColorConverter.ConvertFromString("#FF5A5A5A");
        public static Color SignatureColor
        {
            get { return gsDarkGray; }
            set { }
        }
        public static SolidColorBrush SignatureColorBrush
        {
            get { return new SolidColorBrush(SignatureColor); }
            set { }
        }

        /// <summary>
        /// Selected reads through Blue, so it follows the blue field.
        /// </summary>
        public static Color Selected
        {
            get { return Blue; }
            set { }
        }
        public static SolidColorBrush SelectedBrush
        {
            get { return new SolidColorBrush(Selected); }
            set { }
        }

        /// <summary>
        /// Six hex digits carry no alpha, so ColorConverter makes the color opaque: #FC5D3C becomes
        /// A=255, R=252, G=93, B=60.
        /// </summary>
        private static Color highlight = (Color)ColorConverter.ConvertFromString("#FC5D3C");
        public static Color Highlight
        {
            get { return highlight; }
            set { }
        }
        public static SolidColorBrush HighlightBrush
        {
            get { return new SolidColorBrush(Highlight); }
            set { }
        }

        public static Color Good
        {
            get { return Green; }
            set { }
        }
        public static SolidColorBrush GoodBrush
        {
            get { return new SolidColorBrush(Good); }
            set { }
        }

        public static Color ReallyGood
        {
            get { return LightGreen; }
            set { }
        }
        public static SolidColorBrush ReallyGoodBrush
        {
            get { return new SolidColorBrush(ReallyGood); }
            set { }
        }

        public static Color Warning
        {
            get { return Yellow; }
            set { }
        }
        public static SolidColorBrush WarningBrush
        {
            get { return new SolidColorBrush(Warning); }
            set { }
        }

        public static Color Worse
        {
            get { return Orange; }
            set { }
        }
        public static SolidColorBrush WorseBrush
        {
            // It is built from Orange directly instead of through Worse. Both resolve to the
            // orange field, so the brush still matches Worse.
            get { return new SolidColorBrush(Orange); }
            set { }
        }

        public static Color Blank
        {
            get { return LightGray; }
            set { }
        }
        public static SolidColorBrush BlankBrush
        {
            get { return new SolidColorBrush(Blank); }
            set { }
        }

        public static Color Bad
        {
            get { return Red; }
            set { }
        }
        public static SolidColorBrush BadBrush
        {
            get { return new SolidColorBrush(Bad); }
            set { }
        }

        /// <summary>
        /// Alpha 0x1F is 31 of 255, about 12 percent opacity, so the border is a faint translucent
        /// black over whatever lies beneath.
        /// </summary>
        private static Color border = (Color)ColorConverter.ConvertFromString("#1F000000");
        public static Color Border
        {
            get { return border; }
            set { }
        }
        public static SolidColorBrush BorderBrush
        {
            get { return new SolidColorBrush(Border); }
            set { }
        }
    }
}
