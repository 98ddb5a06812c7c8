/*
 * Edits a many-valued reference of a parent item by moving items between two lists: the current
 * selection, seeded from the reference's items, and the available items, taken from the
 * environment model for the reference's data type, optionally filtered by a Python expression on
 * the parent, minus anything already selected. Add and Remove move items between the lists and
 * then refresh the button flags. They use the grids' multi-selection when the view is a
 * ManyReferenceSelectorView and the single ItemToAdd or ItemToRemove otherwise. Save writes only
 * the differences back into the reference and closes the window, and closing disposes the model,
 * which empties both lists.
 */
using DataRepositoryShared.Syncronization;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Collections;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Services;
using ALNEVIO.RSProduction.Framework.UI;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.View;
using Microsoft.Practices.Unity;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    /// <summary>
    /// Pairs a display caption with an entity type; ToString returns the caption so list controls
    /// show it.
    /// </summary>
    public class SelectableEntityType
    {
        public string Caption { get; set; }
        public IRSProxyItem EntityType { get; set; }

        public override string ToString()
        {
            return Caption;
        }
    }

    /// <summary>
    /// Wraps an arbitrary entity with a caption, a selection flag and a numeric value; ToString
    /// returns the caption.
    /// </summary>
    public class SelectableEntity
    {
        public object Entity { get; set; }
        public string Caption { get; set; }
        public bool IsSelected { get; set; }
        public long ConfigureAttributeValue { get; set; }
        public override string ToString()
        {
            return Caption;
        }
    }

    public class ManyReferenceSelectorViewModel : GridViewModel
    {
        private IUnityContainer _container = null;
        private RSReferenceInfo _reference = null;
        private IRSProxyItem _parent;
        private IRSProxyItem _itemToRemove = null;
        private IRSProxyItem _itemToAdd = null;

        public bool AddButtonEnabled { get; set; }
        public bool RemoveButtonEnabled { get; set; }

        /// <summary>
        /// The two flags are plain auto-properties with no notification of their own, so the
        /// notifications raised here are the only way bindings see their new values.
        /// </summary>
        public void EnableAndDisableButtons()
        {
            if (HasItemToAdd)
            {
                AddButtonEnabled = true;
            }
            else
            {
                AddButtonEnabled = false;
            }

            if (HasItemToRemove)
            {
                RemoveButtonEnabled = true;
            }
            else
            {
                RemoveButtonEnabled = false;
            }
            NotifyPropertyChanged(() => RemoveButtonEnabled);
            NotifyPropertyChanged(() => AddButtonEnabled);
        }


        public ManyReferenceSelectorViewModel(IUnityContainer container, IEnvironment environment, Controllers.IWindowController windowcontroller, RSReferenceInfo reference, IRSProxyItem parent, ILocalizationService localizationService)
            : base(container, environment, windowcontroller, localizationService, reference.ReferenceDataType)
        {
            _reference = reference;
            _parent = parent;
            _container = container;
            // SelectedItems must exist before the available list is built, because the filter
            // below excludes every item it already contains.
            SelectedItems = CreateObservableCollection(_reference.Items);

            ICollection<IRSProxyItem> availibleItems = null;
            availibleItems = _container.Resolve<IEnvironment>().Model.GetItems(_reference.ReferenceDataType, true);
            string expression = parent.GetExpressionQuery(_reference.PropertyName);
            // When the parent has a query for this property, the script's result replaces the
            // model's list; it is enumerated dynamically, so each element must convert to
            // IRSProxyItem at run time.
            if (expression != "" && expression != null)
            {
                dynamic items = parent.Python.ExecuteExpression(expression,parent, availibleItems);
                availibleItems = new List<IRSProxyItem>();
                foreach (dynamic item in items)
                {
                    availibleItems.Add(item);
                }
            }
            
            // For example, if the reference holds A and the candidates are A, B and C, the
            // available list starts as B and C.
            AvailibleItems = CreateObservableCollection(availibleItems.Where(i => !SelectedItems.Contains(i)));

            Add = new RelayCommand(() =>
            {
                if (View is ManyReferenceSelectorView)
                {
                    List<IRSProxyItem> selectedItems = new List<IRSProxyItem>();
                    // The available grid's selection is copied into a list first, so the set of
                    // moved items is fixed before either collection changes.
                    foreach (object is1 in (View as ManyReferenceSelectorView).grdSelectorGrid2.SelectedItems)
                    {
                        selectedItems.Add(is1 as IRSProxyItem);
                    }
                    SelectedItems.AddRange(selectedItems);
                    foreach (IRSProxyItem i in selectedItems)
                    {
                        AvailibleItems.Remove(i);
                    }
                }
                else
                {
                    // Without the specific view, the single bound ItemToAdd is moved instead.
                    SelectedItems.Add(ItemToAdd);
                    AvailibleItems.Remove(ItemToAdd);
                }
                EnableAndDisableButtons();
            });

            Remove = new RelayCommand(() =>
            {
                if (View is ManyReferenceSelectorView)
                {
                    List<IRSProxyItem> selectedItems = new List<IRSProxyItem>();
                    // Mirrors Add: the selected grid's selection is copied and moved back into the
                    // available list.
                    foreach (object is1 in (View as ManyReferenceSelectorView).grdSelectorGrid1.SelectedItems)
                    {
                        selectedItems.Add(is1 as IRSProxyItem);
                    }
                    AvailibleItems.AddRange(selectedItems);
                    foreach (IRSProxyItem i in selectedItems)
                    {
                        SelectedItems.Remove(i);
                    }
                }
                else
                {
                    AvailibleItems.Add(ItemToRemove);
                    SelectedItems.Remove(ItemToRemove);
                }
                EnableAndDisableButtons();
            });

            Save = new RelayCommand(() =>
            {
                // Both queries are materialised with ToList because _reference.Items is modified
                // inside the loops. With A and B in the reference and B and C selected, A is
                // removed and C added, leaving B untouched.
                foreach (IRSProxyItem item in _reference.Items.Where(i => !SelectedItems.Contains(i)).ToList())
                {
                    _reference.Items.Remove(item);
                }
                foreach (IRSProxyItem item in SelectedItems.Where(i => !_reference.Items.Contains(i)).ToList())
                {
                    _reference.Items.Add(item);
                }
                CloseWindow();
            });

            Close = new RelayCommand(() =>
            {
                CloseWindow();
            });
        }

        /// <summary>
        /// Builds two separate column sets from the same fields, one for each grid, skipping fields
        /// whose AutoGenerateField is false.
        /// </summary>
        protected override void GenerateColumns(List<RSMetaField> fields)
        {
            ObservableCollection<GridViewDataColumn> Columns = new ObservableCollection<GridViewDataColumn>();
            ObservableCollection<GridViewDataColumn> ManyColumns = new ObservableCollection<GridViewDataColumn>();
            foreach (RSMetaField field in fields.Where(x => x.AutoGenerateField).ToList())
            {
                Columns.Add(GenerateGridColumn(null, field));
                ManyColumns.Add(GenerateGridColumn(null, field));
            }
            this.Columns = Columns;
            this.ColumnsMany = ManyColumns;

        }

        /// <summary>
        /// Rebuilds both column sets from a saved view setting and raises notifications by name so
        /// both grids rebind.
        /// </summary>
        protected override void LoadViewSetting(dynamic viewSetting)
        {
            
            this.Columns = GetGridViewDataColumns(this, viewSetting);
            this.ColumnsMany = GetGridViewDataColumns(this, viewSetting, false);
            NotifyPropertyChanged("Columns");
            NotifyPropertyChanged("ColumnsMany");
        }

        /// <summary>
        /// Fills a new collection with change notifications suspended and resumes them afterwards,
        /// so later edits to the copy do not touch the source sequence.
        /// </summary>
        private ObservableCollection<IRSProxyItem> CreateObservableCollection(IEnumerable<IRSProxyItem> items)
        {
            RangeObservableCollection<IRSProxyItem> collection = new RangeObservableCollection<IRSProxyItem>();
            collection.SuspendCollectionChangeNotification();
            collection.AddRange(items);
            collection.ResumeCollectionChangeNotification();
            return collection;
        }

        /// <summary>
        /// Does nothing without an attached popup service; otherwise it closes the window and
        /// disposes the model.
        /// </summary>
        private void CloseWindow()
        {
            if (PopupService != null)
            {
                PopupService.CloseWindow();
                this.Dispose();
            }
        }
        /// <summary>
        /// Hooks the popup's after-close callback so closing the window by any route also disposes
        /// the model.
        /// </summary>
        protected override void PopupServiceAttached()
        {
            PopupService.AfterCloseWindow = () =>
            {
                Dispose();
            };
            base.PopupServiceAttached();
        }

        /// <summary>
        /// Detaches the popup service and clears only the model's own lists; the reference's items
        /// are held in a separate collection and stay as they are.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            PopupService = null;
            SelectedItems.Clear();
            AvailibleItems.Clear();
            base.Dispose(disposing);
        }
        
        public RSReferenceInfo Reference { get { return _reference; } set { _reference = value; } }

        /// <summary>
        /// Only a real change notifies and refreshes the button flags, so reassigning the same item
        /// has no effect.
        /// </summary>
        public IRSProxyItem ItemToRemove
        {
            get { return _itemToRemove; }
            set
            {
                if (_itemToRemove != value)
                {
                    _itemToRemove = value;
                    NotifyPropertyChanged(() => ItemToRemove);
                    EnableAndDisableButtons();
                }

            }
        }

        /// <summary>
        /// True whenever an item is chosen for removal; it drives RemoveButtonEnabled.
        /// </summary>
        public bool HasItemToRemove
        {
            get
            {
                return ItemToRemove != null;
            }
        }
        /// <summary>
        /// Same pattern as ItemToRemove, for the item chosen in the available list.
        /// </summary>
        public IRSProxyItem ItemToAdd
        {
            get { return _itemToAdd; }
            set
            {
                if (_itemToAdd != value)
                {
                    _itemToAdd = value;
                    NotifyPropertyChanged(() => ItemToAdd);
                    EnableAndDisableButtons();
                }
            }
        }

        public bool HasItemToAdd
        {
            get
            {
                return ItemToAdd != null;
            }
        }
        /// <summary>
        /// Both lists are created in the constructor, and the commands act on whatever instances
        /// these properties hold when they run.
        /// </summary>
        public ObservableCollection<IRSProxyItem> SelectedItems { get; set; }
        public ObservableCollection<IRSProxyItem> AvailibleItems { get; set; }
        public RelayCommand Add { get; set; }
        public RelayCommand Remove { get; set; }
        public RelayCommand Save { get; set; }
        public RelayCommand Close { get; set; }
    }
}
