/*
 * Chooses which WPF editor template shows a setting's value. The value type, custom control and
 * many-reference flag come from a setting item's proxy, or from the parent item's proxy when the
 * item is an override. A custom control takes precedence, then the value type ID, and otherwise a
 * link editor.
 */
using ALNEVIO.RSProduction.Modules.OfficeTools.Settings;
using DataRepositoryShared;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel
{
    public class DataEditorTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Each template is assigned from outside, usually in XAML; a template left unset makes
        /// SelectTemplate return null for its case.
        /// </summary>
        public DataTemplate BoolTemplate { get; set; }
        public DataTemplate DoubleTemplate { get; set; }
        public DataTemplate DurationTemplate { get; set; }
        public DataTemplate ManyLinkTemplate { get; set; }
        public DataTemplate LinkTemplate { get; set; }
        public DataTemplate StringTemplate { get; set; }
        public DataTemplate IntTemplate { get; set; }
        public DataTemplate CustomTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // These stay null, and manyReference stays false, for any item that is neither a
            // SettingItem nor a SettingOverride, so that item gets LinkTemplate.
            dynamic se = null;
            dynamic uiType = null;
            bool manyReference = false;
            if (item is SettingItem)
            {
                // Members are bound at run time through dynamic, so a renamed member fails only
                // when this line runs.
                se = ((dynamic)item).ProxyItem.SettingValueType;
                uiType = ((dynamic)item).ProxyItem.CustomUIControl;
                manyReference = ((dynamic)item).ProxyItem.IsManyReference;
            }
            else if (item is SettingOverride)
            {
                // An override has no proxy of its own and shows its parent setting's editor.
                se = ((dynamic)item).ParentSettingItem.ProxyItem.SettingValueType;
                uiType = ((dynamic)item).ParentSettingItem.ProxyItem.CustomUIControl;
                manyReference = ((dynamic)item).ParentSettingItem.ProxyItem.IsManyReference;
            }

            if (uiType != null)
            {
                return CustomTemplate;
            }

            // The null check keeps the ID comparison from running when no value type was found.
            dynamic or = se != null && se.ID == RSEntityTypes.RSBool;
            if (or)
            {
                return BoolTemplate;
            }

            dynamic or2 = se != null && se.ID == RSEntityTypes.RSDuration;
            if (or2)
            {
                return DurationTemplate;
            }

            dynamic or3 = se != null && se.ID == RSEntityTypes.RSString;
            if (or3)
            {
                return StringTemplate;
            }

            // DoubleTemplate
            dynamic or4 = se != null && se.ID == RSEntityTypes.RSDouble;
            if (or4)
            {
                return DoubleTemplate;
            }

            // IntTemplate
            dynamic or5 = se != null && se.ID == RSEntityTypes.RSInt;
            if (or5)
            {
                return IntTemplate;
            }

            // Any type not matched above is treated as a reference.
            if (manyReference)
            {
                return ManyLinkTemplate;
            }

            return LinkTemplate;
        }
    }
}
