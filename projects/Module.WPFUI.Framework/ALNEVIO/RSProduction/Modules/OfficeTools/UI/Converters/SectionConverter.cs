/*
 * Ignores the bound value and builds, from the current environment model, a caption-sorted list of
 * section items. Each item wraps an RSSection that has no child sections and at least one
 * Kompetensobjekt. Any exception during lookup or filtering yields null instead of a list.
 */
namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.Converters
{
    using System.Linq;

    /// <summary>
    /// Pairs the dynamic section object with the text shown for it.
    /// </summary>
    public class SectionItem
    {
        public object Section
        {
            get; set;
        }

        public string Caption
        {
            get; set;
        }
    }

    public class SectionsDataSourceConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                var items = Framework.UI.Model.Environment.Current.Model.GetItems(DataRepositoryShared.RSEntityTypes.RSSection, true);

                var result = new System.Collections.Generic.List<SectionItem>();
                foreach(dynamic item in items)
                {
                    // Only leaf sections are kept. A section with two child sections is skipped
                    // even if it has Kompetensobjekt, and so is a leaf with none.
                    if(item.ChildSections.Count == 0 && item.Kompetensobjekt.Count > 0)
                    {
                        result.Add(new SectionItem() { Section = item, Caption = item.Caption });
                    }
                }

                // OrderBy is deferred, so the sort runs each time the binding enumerates the
                // result.
                return result.OrderBy(s => s.Caption);
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
