/*
 * Picks the diagram item template: `EntityViewModel` instances and subclasses get
 * `EntityTemplate`, and every other item gets null.
 */
using System.Windows;
using System.Windows.Controls;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.EntityModel
{
    public class DiagramTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is EntityViewModel)
            {
                return EntityTemplate;
            }

            return null;
        }

        public DataTemplate EntityTemplate { get; set; }
    }
}
