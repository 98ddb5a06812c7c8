/*
 * Turns a hex color string into a SolidColorBrush. Nine-character strings carry alpha, red, green
 * and blue. Seven-character strings carry red, green and blue with full opacity. Null, empty or
 * other lengths get a fixed fallback color.
 */
namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.Converters
{
    public class StringColorBrushConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The first character is skipped without being checked. Each following pair of
            // characters is read as base-16. For example, "#80FF0000" gives alpha 128, red 255,
            // green 0 and blue 0. A pair that is not valid hex makes Convert.ToByte throw.
            if (!string.IsNullOrEmpty((string)value) && value.ToString().Length == 9)
            {
                return new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromArgb(
                        System.Convert.ToByte(value.ToString().Substring(1, 2), 16),
                        System.Convert.ToByte(value.ToString().Substring(3, 2), 16),
                        System.Convert.ToByte(value.ToString().Substring(5, 2), 16),
                        System.Convert.ToByte(value.ToString().Substring(7, 2), 16)
                        )
                    );
            }
            else if (!string.IsNullOrEmpty((string)value) && value.ToString().Length == 7)
            {
                // Alpha is fixed at 255. For example, "#336699" gives red 51, green 102 and blue
                // 153.
                return new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromArgb(
                        System.Convert.ToByte("FF", 16),
                        System.Convert.ToByte(value.ToString().Substring(1, 2), 16),
                        System.Convert.ToByte(value.ToString().Substring(3, 2), 16),
                        System.Convert.ToByte(value.ToString().Substring(5, 2), 16)
                        )
                    );
            }
            else
            {
                // The fallback is parsed with the same nine-character layout as the first branch.
                var color = "#FF001B3C";
                return new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromArgb(
                        System.Convert.ToByte(color.Substring(1, 2), 16),
                        System.Convert.ToByte(color.Substring(3, 2), 16),
                        System.Convert.ToByte(color.Substring(5, 2), 16),
                        System.Convert.ToByte(color.Substring(7, 2), 16)
                        )
                    );
            }

        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
