/*
 * Builds the grid's Telerik column setup from field definitions and fills its item collection from
 * the data model. LoadViewSetting swaps in a new Columns collection and raises its change notice,
 * while AutoGenerateControl turns caption fields into ascending sort descriptors before handing
 * each column to GridHelper for configuration. LoadData and SyncItemsWithChanges both write to the
 * shared Items collection: the first does a full load on the dispatcher, the second applies model
 * change messages only when the grid has no parent reference.
 */
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Collections;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    using ALNEVIO.RSProduction.Framework.Data.Model;
    using ALNEVIO.RSProduction.Framework.Infrastructure;
    using ALNEVIO.RSProduction.Framework.Infrastructure.Messages;
    using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
    using ALNEVIO.RSProduction.Framework.UI.Data;
    using ALNEVIO.RSProduction.Framework.UI.Model;
    using ALNEVIO.RSProduction.Utils;
    using Library.GUIControls.Helpers;
    using Microsoft.Practices.Unity;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.GridView;

    public partial class GridViewModel : ViewModelBase, IGridViewModel
    {
        #region --- Methods ---

        /// <summary>
        /// Matches a column by UniqueName against the cleaned Caption first, then against the
        /// cleaned DestinationCaption, and returns null when neither matches.
        /// </summary>
        private static GridViewDataColumn GetColumnFromFieldDefinition(ObservableCollection<GridViewDataColumn> columns, dynamic fieldDefinition)
        {
            var col = columns.FirstOrDefault(x => x.UniqueName == TypeHelper.RemoveIllegalChars(fieldDefinition.Caption));

            if (col == null)
            {
                col = columns.FirstOrDefault(x => x.UniqueName == TypeHelper.RemoveIllegalChars(fieldDefinition.DestinationCaption));
            }

            return col;
        }

        protected virtual void LoadViewSetting(dynamic viewSetting)
        {
            Columns = this.GetGridViewDataColumns(viewSetting);

            this.NotifyPropertyChanged("Columns");
        }

        private void AutoGenerateControl(GridViewDataColumn col, dynamic column, dynamic dataProperty, dynamic languageString, Type dataType, DataRepositoryShared.Syncronization.RSMetaField fieldDefinition)
        {
            // Only caption fields get sorting: the column's sort state is cleared, it sorts by the
            // data property, and an ascending descriptor is registered.
            if (fieldDefinition.IsCaption)
            {
                col.SortingState = SortingState.None;
                col.SortMemberPath = dataProperty;

                // SortDescriptors is created lazily, on the first caption field seen.
                if (SortDescriptors == null)
                {
                    SortDescriptors = new ObservableCollection<ColumnSortDescriptor>();                    
                }

                // avoid duplicates in SortDescriptors because it's initialized new for each parent
                if (SortDescriptors.FirstOrDefault(x => x.Column.UniqueName == col.UniqueName) == null)
                {
                    this.SortDescriptors.Add(new ColumnSortDescriptor { Column = col, SortDirection = System.ComponentModel.ListSortDirection.Ascending });
                }
            }

            // Runs for every field, caption or not, after the sort setup above.
            GridHelper.ConfigureColumn(_environment, _container.Resolve<ILog>(), col, dataProperty, languageString, dataType, fieldDefinition);
        }

        // it's updated in the model items changed only for top grid to avoid the conflict between grids because if we update detail grid here it will updated twice (We use create it and the datarepository will add it)
        private void SyncItemsWithChanges(MessageBase msg)
        {
            if(this._parentReference == null)
            {
                // Keeps only changed items whose EntityTypeID is a key of typeHierarchy; if none
                // remain, SyncChanges is not called.
                var items = msg.Items.Where(i => this.typeHierarchy.ContainsKey(i.EntityTypeID)).ToList();
                if (items.Count > 0)
                {
                    this.Items.SyncChanges(items);
                }
            }
            
        }

        protected virtual void LoadData(GridViewModel parentGrid)
        {
            try
            {
                ICollection<IRSProxyItem> items;
                // A grid without a ParentItem loads every item of its BaseType from the model,
                // while a detail grid copies its parent reference's items into a list.
                if (parentGrid.ParentItem == null)
                {
                    items = parentGrid.Environment.Model.GetItems(parentGrid.BaseType, true);
                }
                else
                {
                    items = parentGrid.ParentReference.Items.ToList();
                }
               
                // Items is filled inside a synchronous dispatcher Invoke, so the additions run on
                // the dispatcher's thread and finish before LoadData returns.
                this._dispatcher.Invoke(() => {

                    var parentItem = parentGrid.ParentItem != null ? parentGrid.Environment.Model.GetItem(parentGrid.ParentItem.ID) : null;

                    foreach (var i in items)
                    {
                        // Each source entry is looked up again in the model by its ID before it is
                        // added.
                        this.Items.Add(parentGrid.Environment.Model.GetItem(i.ID));
                    }
                });
            }
            catch (Exception ex)
            {
                // Any failure while reading or adding is logged under "LoadData" and not rethrown,
                // so Items may be left partly filled.
                _container.Resolve<ILog>().UnhandledException(ex, "LoadData");
            }
        }

        #endregion
    }
}
