/*
 * Turns model events from an event dispatcher into report rows. The constructor binds one shared
 * handler to five event types, and HandleEvent keeps an event's item when that event kind is
 * enabled and its entity type is ticked in a checkbox list. Kept items collect in a thread-safe
 * list until DoEvent runs the filter, and ApplyFilter drains that list into ReportDataItem rows.
 * If a run is already pending, DoEvent only sets ForceExecute, and the ToBeExecuted setter repeats
 * DoEvent once the pending run clears, so events arriving meanwhile still produce a run. Dispose
 * removes the five bindings.
 */
using System.Collections.Generic;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Event;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using Library.DataProxy.Model;
using Library.DataRepositoryShared.Syncronization;
using Microsoft.Practices.Unity;
using System.Windows.Controls;
using ItemSyncedEvent = ALNEVIO.RSProduction.Framework.Infrastructure.Event.ItemSyncedEvent;
using System;
using System.ComponentModel;
using System.Linq;
using DataRepositoryShared;
using DataRepositoryShared.Syncronization;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters {
    public class EventFilterViewModel : FilterViewModelBase {

        /// <summary>
        /// One delegate instance is kept so Dispose can unregister exactly the same action that was
        /// registered.
        /// </summary>
        private Action<object> _handleEventAction;
        private IEventDispatcher _eventDispatcher;

        /// <summary>
        /// Set by DoEvent when an event arrives while a run is pending; the ToBeExecuted setter
        /// clears it and starts another run.
        /// </summary>
        public bool ForceExecute;

        private bool _itemAddedSyncedEnabled;
        private bool _itemAddedEnabled;
        private bool _itemRemovedEnabled;
        private bool _itemSavedEnabled;
        private bool _itemSyncedEnabled;

        /// <summary>
        /// Comma-separated entity type IDs, parsed in the constructor to preselect checkboxes;
        /// empty entries are skipped, so an empty string selects nothing.
        /// </summary>
        private string _selectedEntityTypes = "";
        /// <summary>
        /// Items gathered from matching events between filter runs; ApplyFilter takes them and
        /// clears the list in one call.
        /// </summary>
        private ThreadsafeGenericList<object> EventItems = new ThreadsafeGenericList<object>();

        public EventFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, IEventDispatcher eventDispatcher,
            RenderContext context)
            : base(container, dispatcherHelper, item, context) {

            // Without a backend nothing is registered and no lists are built, so SelectedTypes,
            // EntityTypes and CheckBoxList stay null here.
            if (HasBackend) {
                // Only a new backend instance gets this default size.
                if (BackendInstance.IsNew) {
                    Width = 200;
                    Height = 50;
                }

                _eventDispatcher = eventDispatcher;

                _handleEventAction = (returnItem) => {
                    HandleEvent(returnItem);
                };

                // All five event types go to the same handler, which sorts them by runtime type.
                _eventDispatcher.RegisterBinding(typeof(ItemAddedEvent), _handleEventAction);
                _eventDispatcher.RegisterBinding(typeof(ItemAddedSyncedEvent), _handleEventAction);
                _eventDispatcher.RegisterBinding(typeof(ItemSyncedEvent), _handleEventAction);
                _eventDispatcher.RegisterBinding(typeof(ItemSavedEvent), _handleEventAction);
                _eventDispatcher.RegisterBinding(typeof(ItemRemovedEvent), _handleEventAction);

                EntityTypes = model.GetItems(RSEntityTypes.RSEntityDefinition).OrderBy(x => x.Caption).ToList();

                // The Compressed pseudo entry goes first so it heads the checkbox list; its ID is
                // RSCompressedBase, which switches on compressed matching.
                EntityTypes.Insert(0, new CompressedBaseTypeItem());

                // Example: "id1,,id2" yields two Guids; an entry that is not a Guid makes the Guid
                // constructor throw.
                var selectedTypes = _selectedEntityTypes.Split(',').Where(x => x != "").Select(x => new Guid(x)).ToList();
                SelectedTypes = EntityTypes.Where(x => selectedTypes.Contains(x.ID)).ToList();             

                // Each checkbox holds the type item itself as Content, so the handlers can cast
                // Content back to IRSProxyItem.
                CheckBoxList = EntityTypes.Select(x => new CheckBox() { Content = x, IsChecked = SelectedTypes.Contains(x) }).ToList();
                foreach (var box in CheckBoxList) {
                    box.Checked += new System.Windows.RoutedEventHandler(box_Checked);
                    box.Unchecked += new System.Windows.RoutedEventHandler(box_Unchecked);
                }
            }
        }

        /// <summary>
        /// Both handlers rebuild SelectedTypes from every checked box instead of adding or removing
        /// one entry, so after each toggle the list mirrors the checkboxes.
        /// </summary>
        void box_Unchecked(object sender, System.Windows.RoutedEventArgs e) {
            SelectedTypes = CheckBoxList.Where(x => x.IsChecked.GetValueOrDefault()).Select(x => (IRSProxyItem)x.Content).ToList();
        }

        void box_Checked(object sender, System.Windows.RoutedEventArgs e) {
            SelectedTypes = CheckBoxList.Where(x => x.IsChecked.GetValueOrDefault()).Select(x => (IRSProxyItem)x.Content).ToList();
        }

        /// <summary>
        /// Each of the five Enabled flags switches one event kind on; they are stored as filter
        /// settings and grouped under Events.
        /// </summary>
        [FilterSetting]
        [Category("Events")]
        public bool ItemAddedSyncedEnabled {
            get { return _itemAddedSyncedEnabled; }
            set { _itemAddedSyncedEnabled = value; }
        }

        [FilterSetting]
        [Category("Events")]
        public bool ItemAddedEnabled {
            get { return _itemAddedEnabled; }
            set { _itemAddedEnabled = value; }
        }

        [FilterSetting]
        [Category("Events")]
        public bool ItemRemovedEnabled {
            get { return _itemRemovedEnabled; }
            set { _itemRemovedEnabled = value; }
        }

        [FilterSetting]
        [Category("Events")]
        public bool ItemSavedEnabled {
            get { return _itemSavedEnabled; }
            set { _itemSavedEnabled = value; }
        }

        [FilterSetting]
        [Category("Events")]
        public bool ItemSyncedEnabled {
            get { return _itemSyncedEnabled; }
            set { _itemSyncedEnabled = value; }
        }
        
        /// <summary>
        /// The getter serializes the current selection rather than the stored string, so it
        /// reflects later checkbox changes; two selected types give "id1,id2". The setter only
        /// stores the string for the constructor to parse.
        /// </summary>
        [FilterSetting]
        [Browsable(false)]
        public string SelectedEntityTypes {
            get {
                return String.Join(",", SelectedTypes.Select(x => x.ID));
            }
            set {
                _selectedEntityTypes = value;
            }
        }

        [Browsable(false)]
        public List<IRSProxyItem> SelectedTypes { get; set; }

        private void ItemAddedSynced(ItemAddedSyncedEvent args) {
            if (ItemAddedSyncedEnabled && MatchesSelectedType(args.Item)) {
                EventItems.AddItem(args.Item);
                DoEvent();
            }
        }

        /// <summary>
        /// Dispatches on the event's runtime type. Added, added-synced and saved events need their
        /// flag and a selected type; synced and removed events also pass when
        /// MatchesCompressedIncoming is true, even with their flag off. A matching item is queued
        /// and DoEvent runs the filter.
        /// </summary>
        private void HandleEvent(object item) {
            if (item is ItemAddedEvent && ItemAddedEnabled) {
                var cast = item as ItemAddedEvent;
                if (MatchesSelectedType(cast.Item)) {
                    EventItems.AddItem(cast.Item);
                    DoEvent();
                    return;
                }
            } else if (item is ItemAddedSyncedEvent && ItemAddedSyncedEnabled) {
                var cast = item as ItemAddedSyncedEvent;
                if (MatchesSelectedType(cast.Item)) {
                    EventItems.AddItem(cast.Item);
                    DoEvent();
                    return;
                }
            } else if (item is ItemSyncedEvent) {
                var cast = item as ItemSyncedEvent;
                if ((ItemSyncedEnabled && MatchesSelectedType(cast.Item)) || MatchesCompressedIncoming(cast.Item, cast.Change)) {
                    // The compressed path can match on the change alone with a null item, so only
                    // non-null items are queued, yet the filter still runs.
                    if (cast.Item != null) EventItems.AddItem(cast.Item);
                    DoEvent();
                    return;
                }
            } else if (item is ItemSavedEvent && ItemSavedEnabled) {
                var cast = item as ItemSavedEvent;
                if (MatchesSelectedType(cast.Item)) {
                    EventItems.AddItem(cast.Item);
                    DoEvent();
                    return;
                }
            } else if (item is ItemRemovedEvent) {
                var cast = item as ItemRemovedEvent;
                if ((ItemRemovedEnabled && MatchesSelectedType(cast.Item)) || MatchesCompressedIncoming(cast.Item, cast.Change)) {
                    if (cast.Item != null) EventItems.AddItem(cast.Item);
                    DoEvent();
                }
            }
        }

        void ItemRemoved(ItemRemovedEvent args) {
            if (ItemRemovedEnabled && MatchesSelectedType(args.Item)) {
                EventItems.AddItem(args.Item);
                DoEvent();
            }
        }

        void ItemSaved(ItemSavedEvent args) {
            if (ItemSavedEnabled && MatchesSelectedType(args.Item)) {
                EventItems.AddItem(args.Item);
                DoEvent();
            }
        }

        void ItemSynced(ItemSyncedEvent args) {
            if (ItemSyncedEnabled && MatchesSelectedType(args.Item)) {
                EventItems.AddItem(args.Item);
                DoEvent();
            }
        }

        /// <summary>
        /// Matching order: a CompressedBase item with Compressed selected, the exact entity type, a
        /// non-empty base type, then the type resolved from a compressed entity type when it
        /// differs from the item's own. A null item or a null selection never matches.
        /// </summary>
        private bool MatchesSelectedType(IRSProxyItem item) {
            if (item == null || SelectedTypes == null) return false;

            var selectedIDs = SelectedTypes.Select(x => x.ID);

            if (item is CompressedBase && selectedIDs.Contains(RSEntityTypes.RSCompressedBase)) return true;

            if (selectedIDs.Contains(item.EntityTypeID)) return true;
            if (item.BaseTypeID != Guid.Empty && selectedIDs.Contains(item.BaseTypeID)) return true;

            var resolved = RSEntityTypes.FromCompressedEntityType(item.EntityTypeID);
            if (resolved != item.EntityTypeID && selectedIDs.Contains(resolved)) return true;

            return false;
        }

        /// <summary>
        /// True when the Compressed pseudo entry is among the selected types.
        /// </summary>
        private bool HasCompressedSelected() {
            if (SelectedTypes != null)
                return SelectedTypes.Any(x => x.ID == RSEntityTypes.RSCompressedBase);

            return false;
        }
        //Allow the match to apply when the incoming event IS a Compressed-derived item or
        // when its change belongs to a compressed snapshot or a data package.
        private bool MatchesCompressedIncoming(IRSProxyItem item, ChangeBase change) {
            // Nothing matches here unless Compressed is selected; past this check a null item can
            // still match through its change.
            if (!HasCompressedSelected()) return false;

            if (item is CompressedBase)
                return true;

            if (item != null && RSEntityTypes.IsCompressedEntityType(item.EntityTypeID))
                return true;

            if (change != null && RSEntityTypes.IsCompressedSnapshotChange(change))
                return true;

            if (change != null &&
                change.EntityTypeID == RSEntityTypes.RSDataPackage &&
                change.FieldID == RSEntityTypes.RSDataPackage_Data) {

                return true;
            }

            return false;
        }
        #region FilterHandler stuff


        /// <summary>
        /// Base disposal runs first; _eventDispatcher is only set when a backend exists, so without
        /// one there is nothing to unregister.
        /// </summary>
        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
            if (_eventDispatcher == null) return;
            _eventDispatcher.UnRegisterBinding(typeof(ItemAddedEvent), _handleEventAction);
            _eventDispatcher.UnRegisterBinding(typeof(ItemAddedSyncedEvent), _handleEventAction);
            _eventDispatcher.UnRegisterBinding(typeof(ItemSyncedEvent), _handleEventAction);
            _eventDispatcher.UnRegisterBinding(typeof(ItemSavedEvent), _handleEventAction);
            _eventDispatcher.UnRegisterBinding(typeof(ItemRemovedEvent), _handleEventAction);
        }

        public override string Name {
            get {
                return "Event filter (model)";
            }
        }
        [Browsable(false)]
        public List<IRSProxyItem> EntityTypes { get; set; }


        /// <summary>
        /// When set, ApplyFilter passes Source through unchanged and leaves queued event items in
        /// place.
        /// </summary>
        [FilterSetting]
        public bool SendThruSource { get; set; }




        protected override void ApplyFilter() {
            if (SendThruSource) {
                FilteredSource = Source;
                return;
            }

            // With no queued items FilteredSource keeps its previous value. Each queued item
            // becomes a ReportDataItem with the item as Payload, and GetAndClearList empties the
            // queue so each item is reported once.
            if (EventItems.Count > 0) {
                FilteredSource = EventItems.GetAndClearList().Select(x => new ReportDataItem() { Payload = x }).ToList();
            }
        }

        [Browsable(false)]
        public List<CheckBox> CheckBoxList { get; set; }

        /// <summary>
        /// If a run is already pending, the event is deferred by setting ForceExecute; otherwise
        /// the filter runs at once.
        /// </summary>
        public void DoEvent() {
            if (ToBeExecuted) {
                ForceExecute = true;
            } else {
                ExecuteFilter();
            }
        }

        public override bool ToBeExecuted {
            get {
                return base.ToBeExecuted;
            }
            set {
                base.ToBeExecuted = value;
                // When the pending flag drops to false and an event arrived meanwhile,
                // ForceExecute is reset before DoEvent so the repeat happens once.
                if (ForceExecute && !value) {
                    ForceExecute = false;
                    DoEvent();
                }
            }
        }

        #endregion



        //Pseudo item representing the CompressedBase base type in filter list
        private class CompressedBaseTypeItem : RSProxyItem {
            /// <summary>
            /// All three IDs are RSCompressedBase, so HasCompressedSelected and MatchesSelectedType
            /// treat this entry as the compressed base type.
            /// </summary>
            public CompressedBaseTypeItem() {
                //Initialize with a fixed ID for clarity
                this.ID = DataRepositoryShared.RSEntityTypes.RSCompressedBase;
                this.EntityTypeID = DataRepositoryShared.RSEntityTypes.RSCompressedBase;
                this.BaseTypeID = DataRepositoryShared.RSEntityTypes.RSCompressedBase;
            }

            /// <summary>
            /// Gives the checkbox its visible label, since its Content is this item.
            /// </summary>
            public override string ToString() {
                return "Compressed";
            }
        }
    }
}
