/*
 * Holds the editable state of one node in a report layout tree: a single cell holding filter
 * content, a grid of child nodes, or a set of tabs that are themselves child nodes. Each axis has
 * three sizing modes (absolute, auto, stretch), and the mode setters switch the others off before
 * calling RefreshLayout to re-render. GridSettingsString turns the node's current shape into a
 * colon-separated text that names child nodes by their LayoutGuid. The print properties (print
 * name, header XAML, date, timespan and filter summary flags) shape printed output. The Parent
 * link and the highlight flags tell a node where it sits and drive drag and selection feedback.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using SLPropertyGrid;
using ALNEVIO.RSProduction.Data.Client.Model;
using Library.DataProxy;
using Microsoft.CSharp.RuntimeBinder;
using DataRepositoryShared;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Layout
{
    public partial class GridLayoutViewModel : ViewModelBase, ILayout, IPrintObjectContentProvider
    {
        #region Private Fields
        /// <summary>
        /// Sizing state per axis: one flag for each of the absolute, auto and stretch modes plus
        /// their value fields. The mode setters below let at most one mode per axis be switched on
        /// by them.
        /// </summary>
        private bool _absoluteHeight;
        private double _absoluteHeightValue;
        private bool _absoluteWidth;
        private double _absoluteWidthValue;
        private bool _autoHeight;
        private bool _autoWidth;
        private System.Windows.Controls.Grid _builtHolder;
        private bool _dragHighlight;
        private Thickness _gridControlOffsetThickness;
        private string _gridSettingsString;
        private double _height;
        private bool _highLight;
        private bool _horizontalScroll;
        private bool _isPrintable;
        private double _minimumHeightValue;
        private double _minimumWidthValue;
        private bool _parentHighlight;
        private LocalizedText _printName;
        private bool _stretchHeight;
        private double _stretchHeightValue;
        private bool _stretchWidth;
        private double _stretchWidthValue;
        private LocalizedText _tabName;
        private bool _verticalScroll;
        private double _width;
        private Point _cellRenderPos;
        private IUnityContainer _container;
        private ReportEditorViewModel _editor;
        /// <summary>
        /// Owning node in the layout tree; null for the root, which makes both InTab and InGrid
        /// false.
        /// </summary>
        private GridLayoutViewModel _parent;
        private IDispatcherHelper _dispatcherHelper;
        private ILog _log;
        private IWindowController _windowController;
        private bool _customPrintName;
        private bool _useEditorView;
        /// <summary>
        /// These back PrintingAddDate, PrintingAddDataTimespan and PrintingAddDataSummary; writing
        /// them directly raises no change notification.
        /// </summary>
        public bool _addPrintDate;
        public bool _addDataTimespan;
        public bool _addDataFilterSummary;
        private double _minYRatio;
        private double _maxYRatio;
        private Point _gridPosition;
        private bool _showBackground;
        private Thickness _cellPadding;
        private bool _highlightRowCol;
        private RSXAMLString _backgroundXAML;
        private RSXAMLString _printingHeaderXAML;
        #endregion

        #region Public

        /// <summary>
        /// Browsable(false) keeps each command out of the property grid, so only the data
        /// properties below show up there.
        /// </summary>
        [BrowsableAttribute(false)]
        public RelayCommand RemoveCellRow { get; set; }

        [BrowsableAttribute(false)]
        public RelayCommand RemoveCellColumn { get; set; }

        [BrowsableAttribute(false)]
        public RelayCommand AddRowAbove { get; set; }

        [BrowsableAttribute(false)]
        public RelayCommand AddRowBelow { get; set; }

        [BrowsableAttribute(false)]
        public RelayCommand AddColumnLeft { get; set; }

        [BrowsableAttribute(false)]
        public RelayCommand AddColumnRight { get; set; }

        [BrowsableAttribute(false)]
        public RelayCommand AddColumn { get; set; }

        [BrowsableAttribute(false)]
        public RelayCommand<FilterItem> AddFilter { get; set; }

        [BrowsableAttribute(false)]
        public RelayCommand AddRow { get; set; }

        [BrowsableAttribute(false)]
        public RelayCommand AddTab { get; set; }

        [BrowsableAttribute(false)]
        public RelayCommand RemoveColumn { get; set; }

        [BrowsableAttribute(false)]
        public RelayCommand RemoveFilter { get; set; }

        [BrowsableAttribute(false)]
        public RelayCommand RemoveRow { get; set; }

        [BrowsableAttribute(false)]
        public RelayCommand RemoveTab { get; set; }

        [BrowsableAttribute(false)]
        public RelayCommand MoveLeft { get; set; }

        [BrowsableAttribute(false)]
        public RelayCommand MoveRight { get; set; }

        [BrowsableAttribute(false)]
        public RelayCommand MoveUp { get; set; }

        [BrowsableAttribute(false)]
        public RelayCommand MoveDown { get; set; }
        
        /// <summary>
        /// Built again by GetSettings on every read rather than stored.
        /// </summary>
        [BrowsableAttribute(false)]
        public string Settings { get { return GetSettings(); } }

        [FilterSetting]
		public RSXAMLString BackgroundXAML
        {
            get { return _backgroundXAML; }
            set 
            {
				// Only a different value raises notifications, so assigning the current value
				// again does nothing.
				if (_backgroundXAML != value)
				{
					_backgroundXAML = value;
					NotifyPropertyChangedGUI(() => BackgroundXAML);
					// ShowBackground returns false whenever the background XAML is null or blank,
					// so its bindings are told here when that happens.
					if (value == null || string.IsNullOrWhiteSpace(value.Value))
					{
						NotifyPropertyChangedGUI(() => ShowBackground);
					}
				}
            }
        }

		[FilterSetting]
        public Thickness CellPadding
        {
            get { return _cellPadding; }
            // Stores the value only, with no notification or layout update; the CellPaddingString
            // setter calls UpdateCellPadding after assigning it.
            set { _cellPadding = value; }
        }
        
        [FilterSetting]
        public double Height
        {
            get { return _height; }
            set
            {
                if (value != _height)
                {
                    _height = value;
                    NotifyPropertyChangedGUI(() => Height);
                    // Notify first so bindings see the new size, then rebuild the layout with it.
                    RefreshLayout();
                }
            }
        }

		[FilterSetting]
        public bool AbsoluteHeight
        {
            get { return _absoluteHeight; }
            set
            {
                if (_absoluteHeight != value)
                {
                    _absoluteHeight = value;

                    // Turning absolute mode on clears the other two height modes. The cascade
                    // stops because each setter acts only on a real change and assigning false
                    // starts no further clearing. Example: StretchHeight true, then AbsoluteHeight
                    // = true sets StretchHeight false, which runs RefreshLayout once, and
                    // AutoHeight is already false so it does nothing.
                    if (_absoluteHeight)
                    {
                        StretchHeight = false;
                        AutoHeight = false;
                    }

                    NotifyPropertyChangedGUI(() => AbsoluteHeight);
                }
            }
        }

		[FilterSetting]
        public double AbsoluteHeightValue
        {
            get { return _absoluteHeightValue; }
            set
            {
                if (_absoluteHeightValue != value)
                {
                    _absoluteHeightValue = value;
                    NotifyPropertyChangedGUI(() => AbsoluteHeightValue);
                    // The value is always stored, but the layout is rebuilt only while absolute
                    // mode is active, because in the other modes it is not used.
                    if (AbsoluteHeight)
                    {
                        RefreshLayout();
                    }
                }
            }
        }

		[FilterSetting]
        public bool AbsoluteWidth
        {
            get { return _absoluteWidth; }
            set
            {
                if (_absoluteWidth != value)
                {
                    _absoluteWidth = value;
                    // Same exclusivity rule as AbsoluteHeight, applied to the width modes.
                    if (_absoluteWidth)
                    {
                        StretchWidth = false;
                        AutoWidth = false;
                    }

                    NotifyPropertyChangedGUI(() => AbsoluteWidth);
                }
            }
        }

		[FilterSetting]
        public double AbsoluteWidthValue
        {
            get { return _absoluteWidthValue; }
            set
            {
                if (_absoluteWidthValue != value)
                {
                    _absoluteWidthValue = value;
                    NotifyPropertyChangedGUI(() => AbsoluteWidthValue);
                    if (AbsoluteWidth)
                    {
                        RefreshLayout();
                    }
                }
            }
        }

		[FilterSetting]
        public bool AutoHeight
        {
            get { return _autoHeight; }
            set
            {
                if (_autoHeight != value)
                {
                    _autoHeight = value;
                    // Enabling auto height clears the other two height modes. RefreshLayout runs
                    // on every change, on or off, but no notification for AutoHeight itself is
                    // raised.
                    if (_autoHeight)
                    {
                        StretchHeight = false;
                        AbsoluteHeight = false;
                    }
                    RefreshLayout();
                }
            }
        }

		[FilterSetting]
        public bool AutoWidth
        {
            get { return _autoWidth; }
            set
            {
                if (_autoWidth != value)
                {
                    _autoWidth = value;
                    if (_autoWidth)
                    {
                        StretchWidth = false;
                        AbsoluteWidth = false;
                    }
                    RefreshLayout();
                }
            }
        }


		[FilterSetting]
        public DataRepositoryShared.RSXAMLString PrintingHeaderXAML
        {
            get { return _printingHeaderXAML; }
            set 
            {
				if (_printingHeaderXAML != value)
				{
					_printingHeaderXAML = value;
					//take default else below uses it and throws error
					if (_printingHeaderXAML.Value == "" || _printingHeaderXAML.Value == "ALNEVIO.RSProduction.Framework.RSProductionSystem.RSXAMLString")
					{
						_printingHeaderXAML.Value = XElement.Parse("<StackPanel Margin=\"5,5,5,5\"><TextBlock FontSize=\"26\" FontWeight=\"Bold\" Text=\"$PRINTNAME\"/><StackPanel Orientation=\"Horizontal\" Visibility=\"$TIMESPANVISIBILITY\"><TextBlock FontFamily=\"Segoe UI\" FontSize=\"14\" Width=\"150\" Text=\"$HEADERTIMESPAN\"/><TextBlock FontFamily=\"Segoe UI\" FontSize=\"14\" Text=\"$TIMESPAN\"/></StackPanel><StackPanel Orientation=\"Horizontal\" Visibility=\"$FILTERVISIBILITY\"><TextBlock FontFamily=\"Segoe UI\" FontSize=\"14\" Width=\"150\" Text=\"$HEADERFILTER\"/><TextBlock FontFamily=\"Segoe UI\" FontSize=\"14\" Text=\"$FILTER\"/></StackPanel><StackPanel Orientation=\"Horizontal\"><TextBlock FontFamily=\"Segoe UI\" FontSize=\"14\" Width=\"150\" Text=\"$HEADERPRINTTIME\"/><TextBlock FontFamily=\"Segoe UI\" FontSize=\"14\" Text=\"$PRINTTIME\"/></StackPanel><Rectangle Margin=\"0,10,0,20\" Height=\"1\" HorizontalAlignment=\"Stretch\" Fill=\"LightGray\"/></StackPanel>").ToString();
					}
					NotifyPropertyChangedGUI(() => _printingHeaderXAML);
				}
            }
        }

		[FilterSetting]
        public double MinYRatio
        {
            get { return _minYRatio; }
            set
            {
                if (_minYRatio != value)
                {
                    _minYRatio = value;
                    NotifyPropertyChangedGUI(() => MinYRatio);
                }
            }
        }

		[FilterSetting]
        public double MaxYRatio
        {
            get { return _maxYRatio; }
            set
            {
                if (_maxYRatio != value)
                {
                    _maxYRatio = value;
                    NotifyPropertyChangedGUI(() => MaxYRatio );
                }
            }
        }

		[FilterSetting]
        public bool CustomPrintName
        {
            get { return _customPrintName; }
            set
            {
                if (_customPrintName != value)
                {
                    _customPrintName = value;
                    // Switching on gives the print name its own object made by PrintName.Copy().
                    // Switching off points it back at TabName, and the TabName setter keeps it in
                    // step after that while the flag stays false.
                    if (CustomPrintName)
                    {
                        _printName = PrintName.Copy();
                    }
                    else
                    {
                        _printName = TabName;
                    }
                    NotifyPropertyChangedGUI(() => CustomPrintName);
                }
            }
        }

		[FilterSetting]
        public bool HorizontalScroll
        {
            get { return _horizontalScroll; }
            set
            {
                if (_horizontalScroll != value)
                {
                    _horizontalScroll = value;
                    NotifyPropertyChangedGUI(() => HorizontalScroll);
                    RefreshLayout();
                }
            }
        }

		[FilterSetting]
        public bool IsPrintable
        {
            get { return _isPrintable; }
            set
            {
                if (_isPrintable != value)
                {
                    _isPrintable = value;
                    NotifyPropertyChangedGUI(() => IsPrintable);
                }
            }
        }

		[FilterSetting]
        public bool PrintingAddDate
        {
            get { return _addPrintDate; }
            set
            {
                if (_addPrintDate != value)
                {
                    _addPrintDate = value;
                    NotifyPropertyChangedGUI(() => PrintingAddDate);
                }
            }
        }

		[FilterSetting]
        public bool PrintingAddDataTimespan
        {
            get { return _addDataTimespan; }
            set
            {
                if (_addDataTimespan != value)
                {
                    _addDataTimespan = value;
                    NotifyPropertyChangedGUI(() => PrintingAddDataTimespan);
                }
            }
        }

		[FilterSetting]
        public bool PrintingAddDataSummary
        {
            get { return _addDataFilterSummary; }
            set
            {
                if (_addDataFilterSummary != value)
                {
                    _addDataFilterSummary = value;
                    NotifyPropertyChangedGUI(() => PrintingAddDataSummary);
                }
            }
        }

		[FilterSetting]
        public Guid LayoutGuid { get; set; }

		[FilterSetting]
        public double MinimumHeightValue
        {
            get { return _minimumHeightValue; }
            set
            {
                if (_minimumHeightValue != value)
                {
                    _minimumHeightValue = value;
                    RefreshLayout();
                }
            }
        }

		[FilterSetting]
        public double MinimumWidthValue
        {
            get { return _minimumWidthValue; }
            set
            {
                if (_minimumWidthValue != value)
                {
                    _minimumWidthValue = value;
                    RefreshLayout();
                }
            }
        }

		[FilterSetting]
        public LocalizedText PrintName
        {
            get { return _printName; }
            set
            {
                if (_printName != value)
                {
                    _printName = value;
                    NotifyPropertyChangedGUI(() => PrintName);
                }
            }
        }

		[FilterSetting]
        public bool StretchHeight
        {
            get { return _stretchHeight; }
            set
            {
                if (_stretchHeight != value)
                {
                    _stretchHeight = value;
                    if (_stretchHeight)
                    {
                        AutoHeight = false;
                        AbsoluteHeight = false;
                    }
                    RefreshLayout();
                }
            }
        }

		[FilterSetting]
        public double StretchHeightValue
        {
            get { return _stretchHeightValue; }
            set
            {
                if (value != _stretchHeightValue)
                {
                    _stretchHeightValue = value;
                    NotifyPropertyChangedGUI(() => StretchHeightValue);
                    if (StretchHeight)
                    {
                        RefreshLayout();
                    }
                }

            }
        }

		[FilterSetting]
        public bool StretchWidth
        {
            get { return _stretchWidth; }
            set
            {
                if (_stretchWidth != value)
                {
                    _stretchWidth = value;
                    if (_stretchWidth)
                    {
                        AutoWidth = false;
                        AbsoluteWidth = false;
                    }
                    RefreshLayout();
                }
            }
        }

		[FilterSetting]
        public double StretchWidthValue
        {
            get { return _stretchWidthValue; }
            set
            {
                if (value != _stretchWidthValue)
                {
                    _stretchWidthValue = value;
                    NotifyPropertyChangedGUI(() => StretchWidthValue);
                    if (StretchWidth)
                    {
                        RefreshLayout();
                    }
                }
            }
        }

		[FilterSetting]
        public LocalizedText TabName
        {
            get { return _tabName; }
            set
            {
                if (_tabName != value)
                {
                    _tabName = value;
                    NotifyPropertyChangedGUI(() => TabName);
                    // While no custom print name is set, the print name follows the tab name by
                    // reference. The field is assigned directly, so no PrintName notification is
                    // raised.
                    if (!CustomPrintName)
                    {
                        _printName = _tabName;
                    }
                }
            }
        }

		[FilterSetting]
        public bool VerticalScroll
        {
            get { return _verticalScroll; }
            set
            {
                if (_verticalScroll != value)
                {
                    _verticalScroll = value;
                    NotifyPropertyChangedGUI(() => VerticalScroll);
                    RefreshLayout();
                }
            }
        }

		[FilterSetting]
        public double Width
        {
            get { return _width; }
            set
            {
                if (value != _width)
                {
                    _width = value;
                    NotifyPropertyChangedGUI(() => Width);
                    RefreshLayout();
                }
            }
        }

		[FilterSetting]
        public string GridSettingsString
        {
            get
            {
                string result = "";
                // Three forms are produced. Tabs gives "Tabs:guid1:guid2". A single cell gives
                // "Content:" plus the content layout, or "EmptyCell" when there is none. A grid
                // gives "Cells.<columns>.<rows>" followed by one entry per cell. A node matching
                // none of these yields an empty string.
                if (HasTabs)
                {
                    result = "Tabs";
                    foreach (var tab in Tabs)
                    {
                        result = result + ":" + tab.LayoutGuid.ToString();
                    }
                }
                else if (IsSingleCell)
                {
                    if (CellContent != null)
                    {
                        result = "Content:" + CellContent.Layout.ToString();
                    }
                    else
                    {
                        result = "EmptyCell";
                    }
                }
                else if (Cells != null)
                {
                    // Column count comes from the first row, so a non-null Cells needs at least
                    // one row. Example: 2 columns and 3 rows give
                    // "Cells.2.3:0.0.g:1.0.g:0.1.g:1.1.g:0.2.g:1.2.g", each entry being
                    // column.row.guid.
                    result = "Cells." + Cells[0].Count.ToString() + "." + Cells.Count.ToString();
                    var j = 0;
                    var k = 0;
                    foreach (var row in Cells)
                    {
                        j = 0;
                        foreach (var cell in row)
                        {
                            // j counts columns inside a row and is reset at each row; k counts
                            // rows.
                            result = result + ":" + j.ToString() + "." + k.ToString() + "." + cell.LayoutGuid.ToString(); ;
                            j++;
                        }
                        k++;
                    }
                }
                return result;
            }

            // The getter always rebuilds the text from the live structure, so the stored value
            // does not affect what is read back.
            set
            {
                _gridSettingsString = value;
            }
        }
        #endregion

        public RelayCommand EditPrintHeader { get; set; }

        public RelayCommand EditBackground { get; set; }

        public List<FilterItem> AvailableFilters { get; set; }

        /// <summary>
        /// Filter content shown when the node is a single cell; GridSettingsString records
        /// "EmptyCell" while it is null.
        /// </summary>
        public FilterViewModelBase CellContent { get; set; }

        public ObservableCollection<GridLayoutViewModel> Tabs { get; set; }

        public bool IsSingleCell { get; set; }

        /// <summary>
        /// Outer list holds rows, each inner list holds that row's cells left to right;
        /// GridDimensions and GridSettingsString read the width from the first row.
        /// </summary>
        private List<List<GridLayoutViewModel>> Cells { get; set; }

        private int CalculatedActualWidth
        {
            get
            {
                // View must be a FrameworkElement, or the as-cast gives null and the read throws.
                // Example: ActualWidth 300.7 with left and right padding of 5 gives 290.7,
                // truncated to 290.
                return (int)((View as FrameworkElement).ActualWidth - (CellPadding.Left + CellPadding.Right));
            }
        }
        private int CalculatedActualHeight
        {
            get
            {
                return (int)((View as FrameworkElement).ActualHeight - (CellPadding.Top + CellPadding.Bottom));
            }
        }
        public bool IsGridContainer
        {
            get
            {
                // Checks only that Tabs is null, unlike HasTabs, so a node with an empty Tabs
                // collection is neither a grid container nor counted as having tabs.
                return (Tabs == null) && !IsSingleCell;
            }
        }

        public GridLayoutViewModel CurrentTab
        {
            get
            {
                // Null when there are no tabs. Otherwise CurrentTabIndex is clamped into range and
                // written back without notification. Example: 3 tabs with index 5 gives index 2,
                // and a negative index gives 0.
                if (Tabs == null || Tabs.Count < 1)
                    return null;

                if (Tabs.Count <= CurrentTabIndex)
                {
                    CurrentTabIndex = Tabs.Count - 1;
                }

                if (CurrentTabIndex < 0)
                    CurrentTabIndex = 0;

                return Tabs[CurrentTabIndex];
            }
            set
            {
                // Tabs must not be null here. A value not in Tabs is ignored and leaves the index
                // as it was.
                if (Tabs.Contains(value))
                {
                    CurrentTabIndex = Tabs.IndexOf(value);
                    NotifyPropertyChangedGUI(() => CurrentTabIndex);
                }
            }
        }

        public bool DragHighlight
        {
            get
            {
                return _dragHighlight;
            }
            set
            {
                if (_dragHighlight != value)
                {
                    _dragHighlight = value;
                    NotifyPropertyChangedGUI(() => DragHighlight);
                }
            }
        }
        public bool HasTabs
        {
            get
            {
                return Tabs != null && Tabs.Count > 0;
            }
        }

        public bool Highlight
        {
            get
            {
                return _highLight;
            }
            set
            {
                if (_highLight != value)
                {
                    _highLight = value;
                    NotifyPropertyChangedGUI(() => Highlight);
                    // Selecting a node also turns its row and column highlight on or off to match.
                    HighlightRowCol = value;
                }
            }
        }

        public bool HighlightRowCol
        {
            get
            {
                return _highlightRowCol;
            }
            set
            {
                if (_highlightRowCol != value)
                {
                    _highlightRowCol = value;
                    NotifyPropertyChangedGUI(() => HighlightRowCol);
                }
            }
        }

        public bool ParentHighlight
        {
            get
            {
                return _parentHighlight;
            }
            set
            {
                if (_parentHighlight != value)
                {
                    _parentHighlight = value;
                    // Writes the field directly instead of using the HighlightRowCol setter, so
                    // both notifications fire whenever the parent flag changes, even if the row
                    // and column flag already held that value.
                    _highlightRowCol = value;
                    NotifyPropertyChangedGUI(() => HighlightRowCol);
                    NotifyPropertyChangedGUI(() => ParentHighlight);
                }
            }
        }
        public object EditorView
        {
            get
            {
                return View;
            }
        }

        public Thickness GridControlOffsetThickness
        {
            get { return _gridControlOffsetThickness; }
            set { _gridControlOffsetThickness = value; }
        }

        public Point GridDimensions
        {
            get
            {
                // (0,0) for single cells and nodes with no grid; otherwise X is the column count
                // and Y the row count.
                if (IsSingleCell || Cells == null)
                {
                    return new Point(0, 0);
                }
                return new Point(Cells[0].Count, Cells.Count);
            }
        }

        public string DataSourceSummary
        {
            get
            {
                // Always the same fixed text for this node type.
                return "N/A";
            }
        }

        public string LayoutDesc
        {
            get
            {
                // Example outputs: "[Cell]", "[Grid 3x2]" for 3 columns and 2 rows, or "[Tabs 4]".
                // An empty but non-null Tabs gives "[Tabs 0]".
                if (IsSingleCell)
                    return "[Cell]";

                if (Tabs == null)
                {
                    var dimensions = GridDimensions;
                    return "[Grid " + (int)dimensions.X + "x" + (int)dimensions.Y + "]";
                }
                else
                {
                    return "[Tabs " + Tabs.Count + "]";
                }
            }
        }

        public string CellPaddingString
        {
            get
            {
                return CellPadding.ToString();
            }

            set
            {
                if (CellPadding.ToString() != value)
                {
                    // Accepts 1, 2 or 4 comma-separated numbers; empty entries are dropped, so
                    // "5,,5" counts as two values.
                    var values = value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (values.Count() == 4)
                    {
                        double l, t, r, b;
                        if (double.TryParse(values[0], out l) && 
                            double.TryParse(values[1], out t) &&
                            double.TryParse(values[2], out r) &&
                            double.TryParse(values[3], out b))
                        {
                            CellPadding = new Thickness(l, t, r, b);
                        }
                    }
                    else if (values.Count() == 2)
                    {
                        double x, y;
                        if (double.TryParse(values[0], out x) &&
                            double.TryParse(values[1], out y))
                        {
                            CellPadding = new Thickness(x, y, x, y);
                        }
                    }
                    else if (values.Count() == 1)
                    {
                        double uniform;
                        if (double.TryParse(values[0], out uniform))
                        {
                            CellPadding = new Thickness(uniform);
                        } 
                    }

                    // Runs even when the text did not parse or had another count, in which case
                    // the padding keeps its old value.
                    UpdateCellPadding();
                    NotifyPropertyChangedGUI(() => CellPaddingString);
                }
            }
        }


        public DateTime PrintDate
        {
            get
            {
                // Read fresh on every access, so each print shows the time of that read.
                return RSDateTime.Now;
            }
        }

        public bool ShowBackground
        {
            get
            {
                // With no background XAML this is false whatever was set. Otherwise the background
                // shows outside the editor view always, and in the editor view only when switched
                // on.
                if (BackgroundXAML == null || string.IsNullOrWhiteSpace(BackgroundXAML.Value))
                    return false;

                return _showBackground || !_useEditorView;
            }
            set
            {
                if (_showBackground != value)
                {
                    _showBackground = value;
                    NotifyPropertyChangedGUI(() => ShowBackground);
                    // In the editor view the built cell content depends on this flag, so its
                    // bindings are told to refresh too.
                    if (_useEditorView)
                    {
                        NotifyPropertyChangedGUI(() => BuiltCellContent);
                    }
                }
            }
        }

        private List<FrameworkElement> _cellBackgrounds;

        public GridLayoutViewModel Parent
        {
            get
            {
                return _parent;
            }
            set
            {
                if (_parent != value)
                {
                    _parent = value;
                    NotifyPropertyChangedGUI(() => Parent);
                }
            }
        }

        public bool InTab
        {
            get
            {
                // True only when the parent holds at least one tab.
                return Parent != null && Parent.HasTabs;
            }
        }

        public bool InGrid
        {
            // A parent with tabs takes priority, so a node counts as in a grid only when its
            // parent has no tabs but does have cells.
            get { return Parent != null && !Parent.HasTabs && Parent.Cells != null; }
        }
	}
}
