/*
 * A report filter view model that lets the user pick a report collection and drill down through
 * nested collections to a single report, keeping the chosen route as a breadcrumb of MainItem
 * entries in CurrentPath. Setting SelectedCollection rebuilds the route by following the highest
 * SortOrder child at each level and sets CurrentReport. The ItemSelected command opens an item, or
 * descends to its default report, and then rebuilds the route upward through ParentCollections to
 * SelectedCollection. UserSavedCollection holds the last opened item; while IsLoading is true it
 * is reopened once both it and SelectedCollection are set, whichever is assigned first. Items are
 * accessed through dynamic, so Report, CollectionItems, ParentCollections and SortOrder are
 * resolved at runtime.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.License;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public class ReportCollectionTreeViewModel : FilterViewModelBase
    {
        #region Fields

        private IRSProxyItem _userSavedCollection;
        private IRSProxyItem _selectedCollection;
        private IRSProxyItem _currentReport;
        private int _maxCachedCollections = 3;
        private Color _shadowColor = Color.FromArgb(255, 234, 234, 234);
        private Color _mainColor = Colors.White;
        /// <summary>
        /// Breadcrumb levels, ordered from the level directly under SelectedCollection at index 0
        /// down to the deepest opened item at the end, which carries IsLast.
        /// </summary>
        private ObservableCollection<MainItem> _currentPath = new ObservableCollection<MainItem>();

        #endregion

        #region Constructor

        public ReportCollectionTreeViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context) : base(container, dispatcherHelper, item, context, true)
        {

            // These layout defaults are applied only for a newly created backend instance, so
            // existing instances keep their own size and font.
            if (HasBackend)
            {
                if (BackendInstance.IsNew)
                {
                    Width = 450;
                    Height = 200;
                    BorderThickness = new System.Windows.Thickness(0);
                    Padding = new System.Windows.Thickness(5);
                    FontFamily = new FontFamily("Segoe UI Light");
                    FontSize = 20;

                }
            }

            var env = container.Resolve<IEnvironment>();

            // Routes the command to ItemSelectedAction, which opens a report item or descends to
            // its default report.
            ItemSelected = new RelayCommand<IRSProxyItem>(x => ItemSelectedAction(x));


        }



        #endregion


        #region Properties

        /// <summary>
        /// Appearance setting; like MainColor, it raises a GUI notification only when the value
        /// actually changes.
        /// </summary>
        [System.ComponentModel.Category("Appearance"), FilterSetting(true)]
        public Color ShadowColor
        {
            get { return _shadowColor; }
            set
            {
                if (value != _shadowColor)
                {
                    _shadowColor = value;
                    NotifyPropertyChangedGUI(() => ShadowColor);
                }
            }
        }


        [FilterSetting()]
        public IRSProxyItem UserSavedCollection
        {
            get { return _userSavedCollection; }
            set
            {
                if (_userSavedCollection != value)
                {
                    _userSavedCollection = value;
                    // During loading, settings may be assigned in either order; reopening here
                    // covers the case where SelectedCollection arrived first. The setter raises no
                    // notification itself; OpenReport does that.
                    if (IsLoading && _userSavedCollection != null && SelectedCollection != null)
                    {
                        OpenReport(UserSavedCollection);                       
                    }                 
                }
            }
        }

       
        [System.ComponentModel.Category("Appearance"), FilterSetting(true)]
        public Color MainColor
        {
            get { return _mainColor; }
            set
            {
                if (value != _mainColor)
                {
                    _mainColor = value;
                    NotifyPropertyChangedGUI(() => MainColor);
                }
            }
        }


        #endregion


        #region Methods

        /// <summary>
        /// Items that carry a Report are opened as they are; otherwise the highest-sorted
        /// descendant with a report is opened, and nothing happens if none exists.
        /// </summary>
        public void ItemSelectedAction(IRSProxyItem collection)
        {
            if (((dynamic)collection).Report != null)
            {
                OpenReport(collection);
            }
            else
            {
                IRSProxyItem report = FindDefaultReport(collection);

                if (report != null)
                {
                    OpenReport(report);
                }
            }
        }

        /// <summary>
        /// Returns the item that holds the report, not the report itself. Example: A (no report)
        /// has children B (SortOrder 1) and C (SortOrder 5, no report); C has child D (with
        /// report), so C and then D are followed and D is returned. It returns null when a level
        /// without a report has no children.
        /// </summary>
        private IRSProxyItem FindDefaultReport(dynamic collection)
        {
            if (collection == null)
            {
                return null;
            }

            if (collection.Report != null)
            {
                return collection;
            }

            dynamic first = (collection.CollectionItems as IEnumerable<dynamic>).OrderByDescending(x => x.SortOrder).FirstOrDefault();

            return FindDefaultReport(first);

        }

        /// <summary>
        /// Replaces the breadcrumb with the route from SelectedCollection to the item and makes the
        /// item's Report current.
        /// </summary>
        private void OpenReport(IRSProxyItem item)
        {

            dynamic collection = item;

            // BuildPath returns the deepest level first; the loop marks that first entry IsLast
            // and inserts every entry at index 0, which reverses the list so the top level ends up
            // first.
            var l = BuildPath(collection, item);

            CurrentPath.Clear();

            foreach (var i in l)
            {
                if (CurrentPath.Count == 0)
                {
                    (i as MainItem).IsLast = true;
                }

                CurrentPath.Insert(0, i);  
            }

            CurrentReport = collection.Report;

            // When called from the UserSavedCollection setter, the field already holds this item,
            // so this assignment is a no-op and does not recurse.
            UserSavedCollection = item;

            // Needed because the UserSavedCollection setter never raises a change notification.
            NotifyPropertyChangedGUI(() => UserSavedCollection);
        }

        /// <summary>
        /// Searches upward through ParentCollections until it reaches a collection whose parent is
        /// _selectedCollection, and returns levels from the starting item up to that one. Each
        /// level lists its parent's children as siblings, and is flagged as the report view when
        /// its Report equals the selected item's Report. An empty list means no route was found,
        /// which leaves CurrentPath empty.
        /// </summary>
        private List<MainItem> BuildPath(dynamic collection, dynamic selectedItem)
        {
            var l = new List<MainItem>();

            if (collection.ParentCollections.Contains(_selectedCollection))
            {
                var i = new MainItem(((dynamic)_selectedCollection).CollectionItems, collection, collection.Report == null ? false : collection.Report == selectedItem.Report, false);
                l.Add(i);

                return l;
            }

            foreach (var c in collection.ParentCollections)
            {
                var path = BuildPath(c, selectedItem);

                if (path != null && path.Count > 0)
                {
                    var i = new MainItem(c.CollectionItems, collection, collection.Report == null ? false : collection.Report == selectedItem.Report, false);
                    l.Add(i);
                    l.AddRange(path);

                    return l;
                }
            }

            return l;
        }

        #endregion


        #region Properties 

        public IEnumerable<IRSProxyItem> AvailableCollections
        {
            get
            {
                // Lists every report collection from the model, sorted alphabetically by its
                // string form.
                return model.GetItems(DataRepositoryShared.RSEntityTypes.RSReportCollection, true).OrderBy(x => x.ToString());
            }
        }


        

        #endregion

        [FilterSetting()]
        public IRSProxyItem SelectedCollection
        {
            get { return _selectedCollection; }
            set
            {
                if (_selectedCollection != value)
                {
                    _selectedCollection = value;
                    NotifyPropertyChangedGUI(() => SelectedCollection);

                    if (_selectedCollection != null)
                    {
                        // Cleared first because BuildStandardPath and OpenReport only insert into
                        // the path.
                        CurrentPath.Clear();

                        if (!IsLoading)
                        {
                            // A manual change of collection shows the standard path and discards
                            // any previously opened item.
                            CurrentReport = BuildStandardPath(((dynamic)_selectedCollection).CollectionItems);
                            UserSavedCollection = null;
                        }
                        else
                        {
                            // While loading, the saved item wins if it was already assigned;
                            // otherwise the standard path is used.
                            if (UserSavedCollection == null)
                            {
                                CurrentReport = BuildStandardPath(((dynamic)_selectedCollection).CollectionItems);
                            }
                            else
                            {
                                if(UserSavedCollection != null)
                                {
                                    OpenReport(UserSavedCollection);  
                                }
                            }
                        }


                    }
                }
            }
        }


        /// <summary>
        /// Recursion inserts the deepest level at index 0 first, and each caller then inserts its
        /// own level in front, so the top level ends up at index 0. The returned report is the
        /// deepest one found along the highest-SortOrder chain, falling back to a report on a
        /// higher level. An empty list inserts nothing and returns null.
        /// </summary>
        private IRSProxyItem BuildStandardPath(dynamic collections)
        {
            // Selects the item that should be displayed first
            var first = (collections as IEnumerable<dynamic>).OrderByDescending(x => x.SortOrder).FirstOrDefault();
            IRSProxyItem report = null;

            if (first != null)
            {
                if (first.Report != null)
                {
                    report = first.Report;
                }
            }

            if (first != null)
            {
                bool last = false;

                if (first.CollectionItems.Count > 0)
                {
                    // Selects the item that should be displayed recursively until a report item is identified
                    var i = this.BuildStandardPath(first.CollectionItems);

                    if (i != null)
                    {
                        report = i;
                    }
                }
                else
                {
                    // Only a level without children is marked as the end of the breadcrumb.
                    last = true;
                }

                // Creates the MainItem for the report display
                MainItem item = new MainItem(collections as IEnumerable<IRSProxyItem>, first, first.Report == null ? false : first.Report == report, last);
                // The level is flagged as the report view only when its own Report is the one
                // finally returned.
                CurrentPath.Insert(0, item);
            }

            return report;

        }

        public RelayCommand<IRSProxyItem> ItemSelected { get; set; }

       


        public IRSProxyItem CurrentReport
        {
            get { return _currentReport; }
            set
            {
                if (value != _currentReport)
                {
                    _currentReport = value;
                    NotifyPropertyChangedGUI(() => CurrentReport);
                }
            }
        }

       


        public ObservableCollection<MainItem> CurrentPath
        {
            get { return _currentPath; }
            set
            {
                if (value != _currentPath)
                {
                    _currentPath = value;
                    NotifyPropertyChangedGUI(() => CurrentPath);
                }
            }
        }

        /// <summary>
        /// The tree selects a report rather than narrowing data, so the source passes through
        /// unchanged.
        /// </summary>
        protected override void ApplyFilter()
        {
            FilteredSource = Source;
        }



        public override string Name
        {
            get
            {
                return "Collapsible Report List";
            }
        }

        /// <summary>
        /// One breadcrumb level: the selected entry plus sibling entries, each of which recursively
        /// holds its own children. Caption, SortOrder and SourceItem are fixed at construction.
        /// </summary>
        public class MainItem : PropertyChangedBase
        {
            private IEnumerable<MainItem> _collection;        
            private IRSProxyItem _selectedItem;
            private bool _isReportView;
            private bool _isLast;

            // Checks if any report in the collection is licensed
            private bool CheckIfLicensedReportExistsInCollection(dynamic collection)
            {
                if (ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.ProductFeatureHandler.IsValid(collection.Report))
                {
                    return true;
                }

                foreach (var c in collection.CollectionItems)
                {
                    if (CheckIfLicensedReportExistsInCollection(c) == true)
                    {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Keeps only children whose subtree contains a licensed report, and builds each kept
            /// child, with its whole licensed subtree, as a nested MainItem that is neither the
            /// report view nor the last level.
            /// </summary>
            public MainItem(IEnumerable<IRSProxyItem> coll, IRSProxyItem selected, bool reportActive, bool last)
            {
                var l = new List<MainItem>();

                foreach(dynamic c in coll)
                {
                    if (this.CheckIfLicensedReportExistsInCollection(c))
                    {
                        l.Add(new MainItem(c.CollectionItems as IEnumerable<IRSProxyItem>, c, false, false));
                    }                                 
                }


                _collection =  l;
                Caption = selected.Caption;
                SortOrder = ((dynamic)selected).SortOrder;

                _selectedItem = selected;
                _isReportView = reportActive;
                _isLast = last;

                SourceItem = selected;
            }


            public string Caption { get; }

            public int SortOrder { get; }

            public IEnumerable<MainItem> Collection
            {
                get { return _collection; }
                set
                {
                    if (value != _collection)
                    {
                        _collection = value;
                        base.NotifyPropertyChanged(() => Collection);
                    }
                }
            }

            public IRSProxyItem SelectedItem
            {
                get { return _selectedItem; }
                set
                {
                    if (value != _selectedItem)
                    {
                        _selectedItem = value;
                        base.NotifyPropertyChanged(() => SelectedItem);
                    }
                }
            }

            public bool IsReportView
            {
                get { return _isReportView; }
                set
                {
                    if (!Equals(value, _isReportView))
                    {
                        _isReportView = value;
                        base.NotifyPropertyChanged(() => IsReportView);
                    }
                }
            }

            public IRSProxyItem SourceItem { get; }

            public bool IsLast
            {
                get { return _isLast; }
                set
                {
                    if (value != _isLast)
                    {
                        _isLast = value;
                        base.NotifyPropertyChanged(() => IsLast);
                    }
                }
            }
        }
    }
}
