// Base of the settings the generated settings page lists (SettingItemTemplateSelector picks the
// generated setting template for it): a setting's value on the producing units of one dimension
// (all units, a section's units or one unit). The value is the producing unit's attribute whose
// field definition is the setting (column with the setting's ID in the unit's meta entity).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Model;
using ALNEVIO.RSProduction.Utils;
using DataRepositoryShared;
using DataRepositoryShared.Syncronization;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.Settings
{
    public class SettingBaseItem : PropertyChangedBase
    {
        private object value;
        private bool valueRead;
        private dynamic dimensionItem;

        public IRSProxyItem ProxyItem { get; set; }

        public dynamic SettingProxyItem { get; set; }

        public string Caption => this.Setting.ProxyItem?.Caption;

        /// <summary>
        /// The overrides of this setting: dimensions whose units hold another value than the rest.
        /// </summary>
        public ObservableCollection<SettingOverride> Overrides { get; } = new ObservableCollection<SettingOverride>();

        /// <summary>
        /// The section or producing unit this value is for; null for all producing units.
        /// </summary>
        public dynamic DimensionItem
        {
            get { return this.dimensionItem; }
            set { this.dimensionItem = value; this.valueRead = false; this.NotifyPropertyChanged("DimensionItem"); this.NotifyPropertyChanged("Value"); }
        }

        /// <summary>
        /// The value shown: until it is set, the current value of the first unit of the dimension.
        /// </summary>
        public object Value
        {
            get
            {
                if (!this.valueRead)
                {
                    this.value = this.GetCurrentProducingUnitValues((List<IRSProxyItem>)this.GetProducingUnitsForDimension(this.DimensionItem)).Select(x => x.Value).FirstOrDefault();
                    this.valueRead = true;
                }
                return this.value;
            }
            set { this.value = value; this.valueRead = true; this.NotifyPropertyChanged("Value"); }
        }

        /// <summary>
        /// The setting item whose definition and overrides this item uses.
        /// </summary>
        protected virtual SettingBaseItem Setting => this;

        /// <summary>
        /// Writes the value to the units of the dimension, but the units of narrower overrides.
        /// </summary>
        public void SetValueForDimension(object value, dynamic dimension)
        {
            foreach (IRSProxyItem unit in this.GetProducingUnitsForDimension(dimension))
            {
                string name = this.FieldName(unit);
                if (name != null)
                    TypeHelper.SetProperty(unit, name, value);
            }
        }

        /// <summary>
        /// The producing units of a dimension (null: all units; a section: its units; a unit: itself),
        /// without those that an override of a narrower dimension holds.
        /// </summary>
        public List<IRSProxyItem> GetProducingUnitsForDimension(dynamic dimension)
        {
            List<IRSProxyItem> units = this.UnitsOf(dimension);
            foreach (SettingOverride o in this.Setting.Overrides.Where(x => x.DimensionItem != null && (object)x.DimensionItem != (object)dimension))
            {
                List<IRSProxyItem> other = this.UnitsOf(o.DimensionItem);
                if (other.Count < units.Count)
                    units = units.Except(other).ToList();
            }
            return units;
        }

        private List<IRSProxyItem> UnitsOf(dynamic dimension)
        {
            if (dimension == null)
                return this.Setting.ProxyItem.Model.GetItems(RSEntityTypes.RSProducingUnit, true).ToList();
            if (((IRSProxyItem)dimension).IsSubclassOf(RSEntityTypes.RSProducingUnit))
                return new List<IRSProxyItem> { (IRSProxyItem)dimension };
            return ((IEnumerable<object>)dimension.ProducingUnits).Cast<IRSProxyItem>().ToList();
        }

        /// <summary>
        /// Each unit with its current value of this setting.
        /// </summary>
        public List<KeyValuePair<IRSProxyItem, dynamic>> GetCurrentProducingUnitValues(List<IRSProxyItem> units)
        {
            return units.Select(x => new KeyValuePair<IRSProxyItem, dynamic>(x, this.FieldName(x) == null ? null : x.GetProperty(this.FieldName(x)))).ToList();
        }

        private string FieldName(IRSProxyItem unit)
        {
            RSMetaField field = null;
            if (unit.MetaEntity?.Columns.TryGetValue(this.Setting.ProxyItem.ID, out field) != true)
                return null;
            return field.Caption.RemoveIllegalChars();
        }
    }
}
