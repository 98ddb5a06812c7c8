/*
 * Chooses the style for Telerik group headers. A GroupHeader keyed by a Resource whose
 * ResourceType is "Root" gets CalendarStyle, and one keyed by a DateTime gets ChildStyle. Every
 * other header or container goes to the base selector. If a style property is unset, a matching
 * header gets null.
 */
using System.Windows;
using Telerik.Windows.Controls;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters
{
    public class CustomGroupHeaderStyleSelector : OrientedGroupHeaderStyleSelector

    {
        public Style CalendarStyle { get; set; }

        public Style ChildStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container, ViewDefinitionBase activeViewDeifinition)
        {
            if (container is GroupHeader groupHeader)
            {
                if (groupHeader.GroupKey is Resource resource && resource.ResourceType == "Root")
                {
                    return this.CalendarStyle;
                }
                else if (groupHeader.GroupKey is System.DateTime)
                {
                    return this.ChildStyle;
                }
            }

            // We are calling the base method to assure that we don't miss something.
            return base.SelectStyle(item, container, activeViewDeifinition);
        }
    }
}
