// An override of a setting: the setting's value for one section or producing unit
// (SettingItem's overrides, GeneratedSettingsViewModel's add and remove, DataEditorTemplateSelector).
namespace ALNEVIO.RSProduction.Modules.OfficeTools.Settings
{
    public class SettingOverride : SettingBaseItem
    {
        private bool editActive;

        /// <summary>
        /// Creates an override for a dimension (a section or a producing unit) of the dimension's entity type.
        /// </summary>
        public SettingOverride(object dimensionItem, object dimensionType, SettingItem parentSettingItem)
        {
            this.DimensionItem = dimensionItem;
            this.DimensionType = dimensionType;
            this.ParentSettingItem = parentSettingItem;
            // The many-reference popup reads the setting's definition from the item it edits.
            this.SettingProxyItem = parentSettingItem?.SettingProxyItem;
        }

        public SettingItem ParentSettingItem { get; }

        /// <summary>
        /// The entity type of the dimension: section or producing unit.
        /// </summary>
        public object DimensionType { get; set; }

        public bool EditActive
        {
            get { return this.editActive; }
            set { this.editActive = value; this.NotifyPropertyChanged("EditActive"); }
        }

        protected override SettingBaseItem Setting => this.ParentSettingItem;
    }
}
