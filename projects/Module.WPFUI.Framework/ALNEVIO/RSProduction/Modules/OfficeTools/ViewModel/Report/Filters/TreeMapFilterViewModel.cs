/*
 * Drives a drill-down tree map over report data. The view drills into items through
 * SelectItemCommand and climbs back through GoUp, and each step changes the navigation state
 * before calling the base ExecuteFilter. That state is a list of child indices leading from the
 * Source root, plus an optional single leaf item. ApplyFilter rebuilds the shown level from this
 * state, publishes it as FilteredSource and raises change notifications for the level, the path
 * text and CanGoUp.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using GalaSoft.MvvmLight.Command;
using Microsoft.CSharp;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Practices.Unity;
using SLPropertyGrid;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Media;
using CategoryAttribute = System.ComponentModel.CategoryAttribute;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public class TreeMapFilterViewModel : FilterViewModelBase
    {


        private string _currentPath = "";
        /// <summary>
        /// Index path from the root of Source down to the shown level; each entry is a position in
        /// the list at the previous depth. It is reset to empty whenever Source is assigned.
        /// </summary>
        private List<int> SelectedLevels;
        private List<ReportDataItem> _currentLevel;
        /// <summary>
        /// Leaf item picked by the user; while it is set, ApplyFilter shows only this item instead
        /// of the current level.
        /// </summary>
        private ReportDataItem SingleItem = null;
        private System.Windows.Media.Color navFontCol;
        private System.Windows.Media.Color navBGCol;

        public TreeMapFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper,
            IRSProxyItem item, RenderContext context)
            : base(container, dispatcherHelper, item, context, true)
        {
            // Size, navigation colors and font size get defaults only when the backend instance is
            // new; otherwise the color fields keep their default values here.
            if (HasBackend)
                if (BackendInstance.IsNew)
                {
                    Width = 400;
                    Height = 300;

                    this.navFontCol = new System.Windows.Media.Color()
                    {
                        A = 255,
                        R = 255,
                        G = 230,
                        B = 17
                    };
                    this.navBGCol = new System.Windows.Media.Color()
                    {
                        A = 255,
                        R = 255,
                        G = 255,
                        B = 255
                    };
                    FontSize = 16;
                }

            SelectItemCommand = new RelayCommand<ReportDataItem>(x => SelectItem(x));
            GoUp = new RelayCommand(() => GoUpFunction());
        }
        /// <summary>
        /// Steps back one stage. A shown single leaf is dismissed first and the level is left as it
        /// was; only when no leaf is shown is the deepest index dropped. With nothing selected it
        /// does nothing and does not refilter.
        /// </summary>
        private void GoUpFunction()
        {
            if (SingleItem != null)
            {
                SingleItem = null;
                ExecuteFilter();
            }
            else
            {
                if (SelectedLevels != null && SelectedLevels.Count > 0)
                {
                    SingleItem = null;
                    SelectedLevels.RemoveAt(SelectedLevels.Count - 1);
                    ExecuteFilter();
                }
            }

        }
        /// <summary>
        /// An item with children drills down through the object overload, which records its index;
        /// an item without children becomes SingleItem so that only it is shown. Null is ignored.
        /// </summary>
        private void SelectItem(ReportDataItem x)
        {
            if (x != null && x.ReportDataItems != null && x.ReportDataItems.Count > 0)
            {
                SingleItem = null;
                SelectItem((object)x);
            }
            else { 
            if (x != null)
                {
                    SingleItem = x;
                    ExecuteFilter();
                }
            }
        }
        [Browsable(false)]
        public List<ReportDataItem> CurrentLevel
        {
            get
            {
                return _currentLevel;
            }
        }
        #region FilterViewModelBase implemtation (Name)

        public override string Name
        { get { return "Tree Map"; } }

        #endregion


        #region Level Selection
        public RelayCommand<ReportDataItem> SelectItemCommand
        {
            get;
            set;
        }
        public RelayCommand GoUp
        {
            get;
            set;
        }

        /// <summary>
        /// Finds the item's position in the shown level with IndexOf and appends it to the path. An
        /// item that is not in that level (index -1), or is not a ReportDataItem, leaves the state
        /// unchanged and does not refilter.
        /// </summary>
        public void SelectItem(object selectedItem)
        {
            if (selectedItem is ReportDataItem)
            {
                var index = _currentLevel.IndexOf(selectedItem as ReportDataItem);
                if (index >= 0)
                {
                    if (SelectedLevels == null) SelectedLevels = new List<int>();
                    SelectedLevels.Add(index);
                    ExecuteFilter();

                }
            }
        }
        public string CurrentPath
        {
            get
            {
                return _currentPath;
            }
        }
        /// <summary>
        /// True only while the path has depth; a single leaf shown at the root does not count,
        /// although GoUp would still dismiss it.
        /// </summary>
        public bool CanGoUp
        {
            get
            {
                return SelectedLevels != null && SelectedLevels.Count > 0;
            }
        }

        #endregion

        [Category("Navigation style")]
        [FilterSetting]
        [Browsable(true)]
        public System.Windows.Media.Color NavigationBackgroundColor
        {
            get { return this.navBGCol; }
            set
            {
                // An equal color raises no notification.
                if (!this.navBGCol.Equals(value))
                {
                    this.navBGCol = value;
                    NotifyPropertyChangedGUI(() => NavigationBackgroundColor);
                }
            }
        }
        [Category("Navigation style")]
        [FilterSetting]
        [Browsable(true)]
        public System.Windows.Media.Color NavigationFontColor
        {
            get { return this.navFontCol; }
            set
            {
                if (!this.navFontCol.Equals(value))
                {
                    this.navFontCol = value;
                    NotifyPropertyChangedGUI(() => NavigationFontColor);
                }
            }
        }

        #region FilterViewModeBase overides (Apply filter on new data)
        /// <summary>
        /// Walks Source along SelectedLevels, replacing the level with the chosen item's children
        /// at each step, while the path text keeps only the deepest caption and DisplayPoint.
        /// Example: for [2, 0] it takes item 2 of Source, then item 0 of that item's children, and
        /// shows that child's children. A negative or out-of-range index stops the walk at the
        /// level reached so far.
        /// </summary>
        private void CalcCurrentLevel()
        {
            if (SelectedLevels != null && SelectedLevels.Count > 0)
            {
                _currentLevel = Source.ToList();
                _currentPath = "";
                foreach (int i in SelectedLevels)
                {
                    if (i >= 0)
                        if (i < _currentLevel.Count)
                        {
                            _currentPath = _currentLevel[i].GroupCaption + " (" + _currentLevel[i].DisplayPoint + ")";
                            _currentLevel = _currentLevel[i].ReportDataItems;
                        }
                        else return;
                    else break;
                }
            }
            else
            {
                // With no path the root is shown; a null Source leaves the previous level in
                // place.
                _currentPath = "";
                if (Source != null)
                    _currentLevel = Source.ToList();
            }
        }

        public override IEnumerable<ReportDataItem> Source
        {
            get
            {
                return base.Source;
            }
            set
            {
                // New data makes the stored indices and any chosen leaf meaningless, so navigation
                // restarts at the root.
                SingleItem = null;
                base.Source = value;
                SelectedLevels = new List<int>();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Drops the reference to the shown level before the base disposal runs.
            _currentLevel = null;
            base.Dispose(disposing);
        }
        protected override void ApplyFilter()
        {
            if (SingleItem == null)
            {
                CalcCurrentLevel();
                FilteredSource = CurrentLevel;
            }
            else
            {
                // A chosen leaf is wrapped in a one-item list so that FilteredSource still holds a
                // list.
                FilteredSource = new List<ReportDataItem>();
                (FilteredSource as List<ReportDataItem>).Add(SingleItem);
            }
            // The three notifications are raised through dispatcherHelper after FilteredSource has
            // been set.
            dispatcherHelper.Invoke(() =>
            {
                NotifyPropertyChangedGUI(() => CurrentLevel);
                NotifyPropertyChangedGUI(() => CurrentPath);
                NotifyPropertyChangedGUI(() => CanGoUp);
            });
        }

        #endregion

    }
}
