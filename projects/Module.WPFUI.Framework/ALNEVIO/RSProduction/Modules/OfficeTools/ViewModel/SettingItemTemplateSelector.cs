/*
 * Picks which of three templates, set from XAML, renders a settings entry, going by the item's
 * runtime type and, for page items, their IsLink flag.
 */
using ALNEVIO.RSProduction.Modules.OfficeTools.Settings;
using System.Windows;
using System.Windows.Controls;


namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel
{
    public class SettingItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate GeneratedSettingTemplate { get; set; }

        public DataTemplate ViewModelTemplate { get; set; }

        public DataTemplate LinkTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Checks run in order, so an item matching several types gets the first. IsLink is
            // bound at runtime through dynamic. Unmatched items get null.
            if (item is SettingBaseItem)
                return GeneratedSettingTemplate;
            else if (item is PageSettingItem && ((dynamic)item).IsLink)
                return LinkTemplate;
            else if (item is PageSettingItem)
                return ViewModelTemplate;
            else
                return null;
        }
    }
}
