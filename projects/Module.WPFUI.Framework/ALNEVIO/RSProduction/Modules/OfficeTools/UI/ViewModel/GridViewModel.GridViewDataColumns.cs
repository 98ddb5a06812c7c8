/*
 * Builds the Telerik grid columns for a view setting, then rebuilds the grid's filter, sort and
 * group state from that same setting. Each field setting is matched to a meta field by searching
 * the entity tables listed in RelatedTypes, and only matched fields become columns. Filter, sort
 * and group settings are then resolved against those columns, so a setting whose field produced no
 * column is dropped. The descriptor collections are shared view-model state: they are created on
 * first use and cleared only when clear is true.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public partial class GridViewModel : ALNEVIO.RSProduction.Framework.UI.ViewModel.ViewModelBase, IGridViewModel
    {
        /// <summary>
        /// With clear set to false, new sort and group descriptors are appended to the ones already
        /// held.
        /// </summary>
        protected virtual ObservableCollection<GridViewDataColumn> GetGridViewDataColumns(dynamic viewSetting, bool clear = true)
        {
            var columns = new ObservableCollection<GridViewDataColumn>();

            RSMetaEntity mainEntity = null;
            if (_environment.MetaEntities.ContainsKey(viewSetting.EntityType.ID)) mainEntity = _environment.MetaEntities[viewSetting.EntityType.ID];

            // Settings without a FieldDefinition are skipped, and ordering by SortNumber fixes the
            // left-to-right column order.
            foreach (dynamic fieldSetting in ((RSReferenceCollectionBase)viewSetting.FieldSettings).Where((dynamic x) => x.FieldDefinition != null).OrderBy(x => x.SortNumber).ToList())
            {
                RSMetaField column = null;
                // Tables are searched in RelatedTypes order and the first match wins; each entry
                // must be a Guid string, or the Guid constructor throws.
                foreach (var tableID in RelatedTypes)
                {
                    RSMetaEntity entity = null;
                    var id = new Guid(tableID);
                    if (_environment.MetaEntities.ContainsKey(id)) entity = _environment.MetaEntities[id];
                    if (entity == null) continue;

                    var fieldID = fieldSetting?.FieldDefinition?.ID;
                    if (entity.Columns.ContainsKey(fieldID)) column = entity.Columns[fieldID];
                    // When no column has the field's own ID, a column whose ReferenceEndpointID
                    // equals that ID is used instead, which matches a field reached through a
                    // reference.
                    if (column == null) column = entity.Columns.FirstOrDefault(x => x.Value != null && x.Value.ReferenceEndpointID == fieldID).Value;

                    if (column != null)
                    {
                        break;
                    }
                }
                if (column != null)
                {
                    columns.Add(GenerateGridColumn(fieldSetting, column));
                }
            }

            if (FilterDescriptors == null) FilterDescriptors = new ObservableCollection<ColumnFilterDescriptor>();
            else if (clear) FilterDescriptors.Clear();
            //copy filter setting to the filter descriptor
            foreach (dynamic fieldSetting in ((RSReferenceCollectionBase)viewSetting.FilterSettings).Where((dynamic x) => x.FieldDefinition != null).ToList())
            {
                var column = GetColumnFromFieldDefinition(columns, fieldSetting.FieldDefinition);
                if (column != null)
                {
                    // Filter values are written into the column's own filter descriptor; the
                    // FilterDescriptors collection is only created or cleared here and gets no
                    // entries.
                    IColumnFilterDescriptor filterDescriptor = column.ColumnFilterDescriptor;
                    // A setting with no operator filters with IsEqualTo.
                    filterDescriptor.FieldFilter.Filter1.Operator = GetOperator(fieldSetting.Operator == null ? FilterTypes.IsEqualTo : fieldSetting.Operator.ID);
                    filterDescriptor.FieldFilter.Filter1.Value = fieldSetting.FilterValue;
                    filterDescriptor.FieldFilter.Filter1.IsCaseSensitive = false;
                }
            }

            if (SortDescriptors == null) SortDescriptors = new ObservableCollection<ColumnSortDescriptor>();
            else if (clear) SortDescriptors.Clear();
            //sort
            foreach (dynamic fieldSetting in ((RSReferenceCollectionBase)viewSetting.SortSettings).Where((dynamic x) => x.FieldDefinition != null).ToList())
            {
                var column = GetColumnFromFieldDefinition(columns, fieldSetting.FieldDefinition);
                if (column != null)
                {
                    // A false Descending flag gives ascending order.
                    SortDescriptors.Add(new ColumnSortDescriptor { Column = column, SortDirection = fieldSetting.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending });
                }
            }

            if (GroupDescriptors == null) GroupDescriptors = new ObservableCollection<ColumnGroupDescriptor>();
            else if (clear) GroupDescriptors.Clear();
            // group by
            foreach (dynamic fieldSetting in ((RSReferenceCollectionBase)viewSetting.GroupSettings).Where((dynamic x) => x.FieldDefinition != null).OrderBy(x => x.GroupOrderingNumber).ToList())
            {
                var column = GetColumnFromFieldDefinition(columns, fieldSetting.FieldDefinition);
                if (column != null)
                {
                    GroupDescriptors.Add(new ColumnGroupDescriptor { Column = column, SortDirection = fieldSetting.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending });
                }
            }
            return columns;
        }
    }
}
