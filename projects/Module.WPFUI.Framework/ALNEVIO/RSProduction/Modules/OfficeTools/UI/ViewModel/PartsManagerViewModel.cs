/*
 * Builds a WPF checkbox tree that lets the user connect a selected part to entity types and data
 * items, and writes those choices straight into each item's Parts collection. Setting SelectedPart
 * resets the shared AllCheckBoxes and AllCheckedEntities lists and rebuilds TreeItems through
 * PopulateTreeItemsWithTypes. That tree has a "Types" branch of entity definitions and a "Data"
 * branch whose type checkboxes load their items only when checked. Each entity checkbox can expand
 * into reflected reference properties through GenerateEntityCheckBox and GetChildReferences, which
 * call each other recursively. The checked and unchecked handlers keep every checkbox for the same
 * item ID in step, using a flag to ignore the events they raise themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using DataRepositoryShared;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class PartsManagerViewModel : ViewModelBase, IPartsManagerViewModel
    {
        private bool _newItem;

        private IUnityContainer _container;
        private IDataModel _model;
        private IRSProxyItem _selectedType;
        private List<IRSProxyItem> _selectedInstance;
        private IEnvironment _environment;
        /// <summary>
        /// Re-entrancy guard for the entity check handlers. While one handler sets IsChecked on
        /// sibling checkboxes, the Checked or Unchecked events those sets raise return at once
        /// instead of recursing.
        /// </summary>
        private bool HandlingEntityChecking = false;
        private List<IRSProxyItem> _types;
        private IRSProxyItem _selectedPart;
        private string _affectedEntitiesDesc;

        public bool NewItem
        {
            get { return _newItem; }
            set 
            { 
                _newItem = value;
            }
        }

        public PartsManagerViewModel(IUnityContainer container, IDataModel model, IEnvironment environment) : base(container)
        {
            _container = container;
            _environment = environment;

            _model = model;

            // Loaded once at construction. Later changes to parts in the model are not picked up
            // by this list.
            AvailableParts = _model.GetItems(RSEntityTypes.RSPart, true).ToList();
        }

        protected override void PopupServiceAttached()
        {
            // Ties the view model's lifetime to the popup, so closing the window clears the lists
            // below.
            PopupService.AfterCloseWindow = () => Dispose();
            base.PopupServiceAttached();
        }

        private void SafeClear(dynamic lst)
        {
            // Takes a dynamic argument so one helper can clear lists of different element types.
            // The null check is needed because TreeItems, AllCheckBoxes and AllCheckedEntities
            // stay null until a part has been selected.
            if (lst != null)
                lst.Clear();
        }

        protected override void Dispose(bool disposing)
        {
            SafeClear(AvailableParts);
            SafeClear(TreeItems);
            SafeClear(Types);
            SafeClear(AllCheckBoxes);
            SafeClear(AllCheckedEntities);
            SafeClear(SelectedInstances);
            base.Dispose(disposing);
        }

        public  List<TreeViewItem> PopulateTreeItemsWithTypes()
        {
            var topLevels = new List<TreeViewItem>();

            // Collects every model item except parts and a fixed set of excluded entity and base
            // type IDs. These are the candidates that can carry the selected part.
            var refQuery = (from x in _environment.Model.GetAllItems()
                           where
                            x.EntityTypeID != RSEntityTypes.RSPart &&
                            x.EntityTypeID != new Guid("d5b1cad4-42b9-4e4a-8bf4-57a57cb601b3") &&
                            x.EntityTypeID != new Guid("8b335038-2d57-4c19-bc0f-f6d0555ec6ad") &&
                            x.BaseTypeID != new Guid("D29B67BA-9AB2-4BAC-AAA1-DC6B4115A1D5")
                            select x);

            // Parts is read through dynamic, so it is resolved at runtime on each item. The result
            // is the starting set of checked entities, which every checkbox created below
            // consults.
            AllCheckedEntities = (from x in refQuery
                where (x != null && ((dynamic)x).Parts != null && ((dynamic)x).Parts.Contains(SelectedPart))
                select x).ToList();


            // The RSEntityDefinition entry of Types. Its children in the model are the entity
            // definitions listed under "Types".
            var entitiesNode = Types.FirstOrDefault(x => x.ID == RSEntityTypes.RSEntityDefinition);
            var entities = new TreeViewItem();
            entities.Header = "Types";

            // Leaves out the entity and field definition types, read-only types and the same fixed
            // ID set, then orders the rest by caption.
            foreach (var type in (from x in _environment.Model.GetItems(entitiesNode.ID, false).OrderBy(x => x.Caption)
                where (x.ID != RSEntityTypes.RSEntityDefinition && x.ID != RSEntityTypes.RSFieldDefinition) && !((dynamic)x).IsReadOnly
                select x).Where(x => x.ID != RSEntityTypes.RSPart && x.ID != new Guid("d5b1cad4-42b9-4e4a-8bf4-57a57cb601b3") &&
                         x.ID != new Guid("8b335038-2d57-4c19-bc0f-f6d0555ec6ad") &&
                         x.ID != new Guid("D29B67BA-9AB2-4BAC-AAA1-DC6B4115A1D5") && x.ID != new Guid("F3DD7ED2-44C8-42D1-A8A0-EEE093F8A803") &&
                                                          x.ID != new Guid("3E6F705F-658B-40AA-BE3B-F0FF9CC0888A") && x.ID != new Guid("3E6F705F-658B-40AA-BE3B-F0FF9CC0888A")))
            {
                GenerateEntityCheckBox(entities, type);
            }

            topLevels.Add(entities);

            // Unlike the "Types" branch, these checkboxes get only a Checked handler. Their child
            // items are filled lazily by item_Checked.
            var afs = new TreeViewItem();
            foreach (IRSProxyItem type in
                        from x in Types
                            where (x.ID != RSEntityTypes.RSEntityDefinition && x.ID != RSEntityTypes.RSFieldDefinition) && !((dynamic)x).IsReadOnly
                            select x into x
                        where (x.ID != RSEntityTypes.RSPart && x.ID != new Guid("d5b1cad4-42b9-4e4a-8bf4-57a57cb601b3") &&
                         x.ID != new Guid("8b335038-2d57-4c19-bc0f-f6d0555ec6ad") &&
                         x.ID != new Guid("D29B67BA-9AB2-4BAC-AAA1-DC6B4115A1D5") && x.ID != new Guid("F3DD7ED2-44C8-42D1-A8A0-EEE093F8A803") &&
                                                          x.ID != new Guid("3E6F705F-658B-40AA-BE3B-F0FF9CC0888A") && x.ID != new Guid("3E6F705F-658B-40AA-BE3B-F0FF9CC0888A")) 
                        orderby x.Caption

                select x)
            {
                var dataItem = new TreeViewItem();
                var chk = new CheckBox();
                chk.Tag = dataItem;
                chk.Content = type;
                chk.Checked += item_Checked;
                // Here IsChecked is set after the Checked handler is attached. That raises
                // item_Checked, so a type that already has connected items shows them right away.
                if (AllCheckedEntities.Any(x => x.EntityTypeID == type.ID))
                {
                    chk.IsChecked = true;
                }

                dataItem.Header = chk;
                afs.Items.Add(dataItem);
            }

            afs.Header = "Data";
            topLevels.Add(afs);

            return topLevels;
        }

        private void item_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            //enumerate the type, generate checkboxes based on entries for that type
            var parent = (TreeViewItem) ((CheckBox) e.OriginalSource).Tag;
            // Clears the node first, so checking the same type again does not add its items twice.
            parent.Items.Clear();

            // The checkbox Content is the type proxy. Its ID is used to fetch that type's items,
            // sorted by caption, and each one becomes an entity checkbox.
            foreach (var item in  (_environment.Model.GetItems(((IRSProxyItem)((CheckBox)e.OriginalSource).Content).ID, false)).ToList().OrderBy(x => x.Caption))
            {
                {
                    GenerateEntityCheckBox(parent, item);
                }
            }


        }

        private void entityCheck_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (HandlingEntityChecking)
                return;

            // Clearing the node drops the expanded reference subtree for this entity.
            HandlingEntityChecking = true;
            ((TreeViewItem)((CheckBox) e.OriginalSource).Tag).Items.Clear();
            var entityType = (IRSProxyItem)((CheckBox) e.OriginalSource).Content;

            if(AllCheckedEntities.Contains(entityType))
                AllCheckedEntities.Remove(entityType);

            // Removing the part from the entity's own Parts collection is what actually
            // disconnects it. AllCheckedEntities only tracks the tree state.
            if(((dynamic)entityType).Parts.Contains(SelectedPart))
                ((dynamic)entityType).Parts.Remove(SelectedPart);

            // The same entity can appear at several places in the tree. Every other checked copy
            // is unchecked too, and its subtree cleared, while the guard suppresses their events.
            foreach (CheckBox itemToUncheck in AllCheckBoxes.Where(x => ((IRSProxyItem)x.Content).ID == ((IRSProxyItem)((CheckBox) e.OriginalSource).Content).ID).Where(x => x.IsChecked.GetValueOrDefault()))
            {
                ((TreeViewItem) itemToUncheck.Tag).Items.Clear();
                itemToUncheck.IsChecked = false;
            }

            HandlingEntityChecking = false;
        }

        private void entityCheck_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (HandlingEntityChecking)
                return;

            HandlingEntityChecking = true;
            var source = (TreeViewItem) ((CheckBox) e.OriginalSource).Tag;
            var check = (CheckBox) e.OriginalSource;

            if (!AllCheckedEntities.Contains((IRSProxyItem) check.Content))
                AllCheckedEntities.Add((IRSProxyItem)check.Content);

            // Mirror of the unchecked handler: the part is added to the entity's Parts only if it
            // is not already there, so no duplicates are added.
            if (!((dynamic)check.Content).Parts.Contains(SelectedPart))
                ((dynamic)check.Content).Parts.Add(SelectedPart);

            GetChildReferences(check, source);
            // The list is materialised with ToList before the loop, because setting IsChecked on a
            // checkbox changes the IsChecked == false filter. Each copy is expanded first and then
            // checked.
            foreach (var itemToCheck in (from x in AllCheckBoxes where ((IRSProxyItem)x.Content).ID == ((IRSProxyItem)check.Content).ID select x).Where(x => x.IsChecked == false).ToList())
            {
                GetChildReferences(itemToCheck, (TreeViewItem)itemToCheck.Tag);
                itemToCheck.IsChecked = true;
            }

            HandlingEntityChecking = false;
        }

        private void GetChildReferences(CheckBox check, TreeViewItem entitySource)
        {
            // The node's Tag holds the IDs of the entities on the path above it. Returning when
            // this entity is already on that path stops endless recursion through cyclic
            // references. For example, A references B and B references A: B's node has Tag [A],
            // the A under B gets [A, B], so A is not expanded again.
            if (((List<Guid>)entitySource.Tag).Contains(((IRSProxyItem) check.Content).ID))
                return;
            // Reflects over the proxy's runtime properties. Parts is skipped, and the rest are
            // ordered by name so the child nodes come out in a stable order.
            var props = check.Content.GetType().GetProperties();
            entitySource.Items.Clear();
            foreach (System.Reflection.PropertyInfo prop in
                             (from x in props
                                 where x.Name != "Parts"
                                 select x).ToList().OrderBy(x => x.Name))
            {
                // Only reference collections, or properties whose current value is a single proxy
                // item, get a child node labelled with the property name.
                if (prop.PropertyType.BaseType == typeof (RSReferenceCollectionBase) || prop.GetValue(check.Content, null) is IRSProxyItem)
                {
                    var newEntityItem = new TreeViewItem();
                    newEntityItem.Header = prop.Name;
                    entitySource.Items.Add(newEntityItem);
                    //get inner entities and build node, if the value is an entity instead of a collection
                    var reference = prop.GetValue(check.Content, null);
                    // A fresh copy of the path, extended with this entity's ID, is made for every
                    // property. This keeps sibling branches from sharing one list.
                    var previousItems = new List<Guid>((entitySource.Tag as List<Guid>) ?? new List<Guid>());
                    previousItems.Add(((IRSProxyItem)check.Content).ID);

                    if (reference is IRSProxyItem)
                    {
                        GenerateEntityCheckBox(newEntityItem, (IRSProxyItem)reference, previousItems);
                    }
                    else
                    {
                        // Collection members of the same excluded IDs are not offered as
                        // checkboxes.
                        foreach (var item in ((RSReferenceCollectionBase) prop.GetValue(check.Content, null)).ToList()
                            .Where(x => x.ID != RSEntityTypes.RSPart && x.ID != new Guid("d5b1cad4-42b9-4e4a-8bf4-57a57cb601b3") &&
                                         x.ID != new Guid("8b335038-2d57-4c19-bc0f-f6d0555ec6ad") &&
                                         x.ID != new Guid("D29B67BA-9AB2-4BAC-AAA1-DC6B4115A1D5")))
                        {
                            GenerateEntityCheckBox(newEntityItem, item, previousItems);
                        }
                    }
                }
            }
        }

        private void GenerateEntityCheckBox(TreeViewItem entitySource, IRSProxyItem reference, List<Guid> previousItems = null)
        {

            // Looks the entity up by ID rather than by reference, so a different proxy instance
            // for the same item still counts as checked.
            var isChecked = AllCheckedEntities.Where(x => x.ID == reference.ID).FirstOrDefault();
            var type = new TreeViewItem();
            // A node created without a path starts with an empty list. GetChildReferences relies
            // on Tag always being a List<Guid>.
            type.Tag = previousItems ?? new List<Guid>();
            var newCheck = new CheckBox();

            newCheck.Content = reference;
            newCheck.Tag = type;

            // The initial state is applied before the handlers are attached. Pre-checked entities
            // expand their references without raising entityCheck_Checked or changing Parts again.
            if (isChecked != null)
            {
                GetChildReferences(newCheck, type);
                newCheck.IsChecked = true;
                
            }

           
            newCheck.Checked += entityCheck_Checked;
            newCheck.Unchecked += entityCheck_Unchecked;

            type.Header = newCheck;
            entitySource.Items.Add(type);
            // Every entity checkbox is registered here, which lets the handlers find all copies of
            // the same ID.
            AllCheckBoxes.Add(newCheck);

        }

        private void item_Unchecked(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            ((TreeViewItem) (e.Source)).Items.Clear();
        }

        public List<TreeViewItem> TreeItems { get; set; }

        public List<IRSProxyItem> Types
        {
            get
            {
                if (_types == null)
                {
                    // Built lazily on first read and cached for the life of the view model. The
                    // filter uses the same excluded IDs as PopulateTreeItemsWithTypes.
                    _types = _model.GetItems(RSEntityTypes.RSEntityDefinition, true).Where(x => x.EntityTypeID != RSEntityTypes.RSPart && x.EntityTypeID != new Guid("d5b1cad4-42b9-4e4a-8bf4-57a57cb601b3") &&
                         x.EntityTypeID != new Guid("8b335038-2d57-4c19-bc0f-f6d0555ec6ad") &&
                         x.BaseTypeID != new Guid("D29B67BA-9AB2-4BAC-AAA1-DC6B4115A1D5")).ToList();
                }

                return _types;
            }
           
        }

        public IRSProxyItem SelectedType
        {
            get { return _selectedType; }
            set
            {
                _selectedType = value;
                // Reloads Instances for the chosen item's entity type, then clears the selection.
                // The old selection may not belong to the new list.
                Instances = _model.GetItems(value.EntityTypeID, true).ToList();
                NotifyPropertyChanged(() => Instances);
                SelectedInstances = null;
            }
            
        }

        public List<IRSProxyItem> SelectedInstances
        {
            get { return _selectedInstance; }
            set
            {
                // Lists are compared by reference, so assigning a new list with the same contents
                // still notifies.
                if (_selectedInstance != value)
                {
                    _selectedInstance = value;
                    NotifyPropertyChanged(() => SelectedInstances);
                }
            }
        }

        public IRSProxyItem SelectedPart
        {
            get { return _selectedPart; }
            set
            {
                _selectedPart = value;
                // Replaces the shared lists before the rebuild, because PopulateTreeItemsWithTypes
                // and the handlers read and fill them.
                AllCheckBoxes = new List<CheckBox>();
                AllCheckedEntities = new List<IRSProxyItem>();
                TreeItems = PopulateTreeItemsWithTypes();
                NotifyPropertyChanged(() => TreeItems);
            }

        }


        public List<IRSProxyItem> AvailableParts { get; set; }

        public List<IRSProxyItem> Instances { get; set; }

        public List<IRSProxyItem> AllCheckedEntities { get; set; }

        public List<CheckBox> AllCheckBoxes { get; set; }
       

        public string ConnectedEntitiesDesc
        {
            get { return _affectedEntitiesDesc; }
            set
            {
                // Notifies only when the text actually changes.
                if (_affectedEntitiesDesc != value)
                {
                    _affectedEntitiesDesc = value;
                    NotifyPropertyChanged(() => ConnectedEntitiesDesc);
                }
            }
        }

        private void CalculateCurrentConnections()
        {
            
        }

        private void CalculateConnections(IRSProxyItem item)
        {
            // Walks up the base-type chain through Types, recursing until it reaches an item whose
            // base type is its own entity type.
            if (item.BaseTypeID != item.EntityTypeID)
            {
                this.CalculateConnections(Types.FirstOrDefault(x => x.EntityTypeID == item.BaseTypeID));
            }
        }
    }
}
