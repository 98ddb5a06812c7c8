/*
 * Reads the dynamic Kompetensobjektsnivåer collection of the bound object and returns
 * Uppflyttningskriterieantalmånader from the first entry whose Nivå equals the integer parameter,
 * or 0 when none matches.
 */
namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.Converters
{
    public class ResourceLevelEducationConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            dynamic ed = value;
            var levels = ed.Kompetensobjektsnivåer;
            // The parameter must parse as an integer. For example, "2" selects the first entry
            // with Nivå 2.
            var level = int.Parse(parameter.ToString());
            foreach (var l in levels)
                if (level == l.Nivå)
                    return l.Uppflyttningskriterieantalmånader;

            return 0;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // UnsetValue tells the binding that there is no value to write back.
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
