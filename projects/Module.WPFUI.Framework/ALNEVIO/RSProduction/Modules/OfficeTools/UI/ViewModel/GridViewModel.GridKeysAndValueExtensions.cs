using System;
using System.Collections.ObjectModel;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Utils;
using Telerik.Windows.Controls;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    // Members the grid's pieces call: the keys of the create-script lookup and the column set built
    // for a given grid.
    public partial class GridViewModel : ViewModelBase, IGridViewModel
    {
        /// <summary>The create scripts listed for the grid are those related to its base type.</summary>
        private GridKeys Keys
        {
            get { return new GridKeys { AssignedEntityID = BaseType }; }
        }

        private class GridKeys
        {
            public string AttributeRelatedEntityDefinition { get { return "RelatedEntityDefinition"; } }

            public Guid AssignedEntityID { get; set; }
        }

        /// <summary>Builds the given grid's columns from a view setting.</summary>
        protected ObservableCollection<GridViewDataColumn> GetGridViewDataColumns(GridViewModel grid, dynamic viewSetting, bool clear = true)
        {
            return grid.GetGridViewDataColumns(viewSetting, clear);
        }
    }

    public static class DataModelValueExtensions
    {
        /// <summary>
        /// Reads an attribute of an item as the given type: a referenced item gives its ID, a missing
        /// attribute or value the type's default.
        /// </summary>
        public static object GetValue(this IDataModel model, IRSProxyItem item, string attribute, Type type)
        {
            object value = item != null && TypeHelper.PropertyExists(item, attribute) ? item.GetProperty(attribute) : null;
            var reference = value as IRSProxyItem;
            if (reference != null) value = reference.ID;
            if (value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            return type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type);
        }
    }
}
