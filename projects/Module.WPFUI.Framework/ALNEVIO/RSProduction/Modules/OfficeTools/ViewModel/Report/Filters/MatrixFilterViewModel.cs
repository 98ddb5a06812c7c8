/*
 * Builds a WPF grid that shows report data as a matrix: top-level items become columns, their
 * child items become rows matched by caption, and each cell is rendered from user-editable XAML.
 * The constructor sets the three XAML templates and the stretch flags, then lets stored settings
 * replace them. Changing a stretch flag or calling ApplyFilter raises a change notification for
 * MatrixContent, whose getter rebuilds the whole element tree from Source on every read. Each
 * template is wrapped in a UserControl with shared font resources, parsed by XamlService, and
 * given a caption, item or child item as its DataContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;

using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.Unity;

using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.Services;
using Telerik.Windows.Data;
using DataRepositoryShared;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    /// <summary>
    /// Filter view model for the matrix report element; it adds three XAML templates and two sizing
    /// flags to what FilterViewModelBase provides.
    /// </summary>
    public class MatrixFilterViewModel : FilterViewModelBase
    {
        /// <summary>
        /// Template for each data cell; the default shows the item's DisplayPoint.
        /// </summary>
        private RSXAMLString _xamlCellContent;
        /// <summary>
        /// Template for the header above each column; its DataContext is the column item's
        /// GroupCaption string.
        /// </summary>
        private RSXAMLString _xamlColumnContent;
        /// <summary>
        /// Template for the header left of each row; its DataContext is the row caption string.
        /// </summary>
        private RSXAMLString _xamlRowContent;
        /// <summary>
        /// When true, columns use star sizing and share the width; when false they size to their
        /// content.
        /// </summary>
        private bool _stretchWidth;
        /// <summary>
        /// Same rule as _stretchWidth, applied to row heights.
        /// </summary>
        private bool _stretchHeight;

        /// <summary>
        /// The final false is passed to the base constructor as is; the defaults below are assigned
        /// before ParseSettings, so any stored values replace them.
        /// </summary>
        public MatrixFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context) 
            : base(container, dispatcherHelper, item, context, false)
        {
            // Default templates render plain black text; {Binding} in the header templates shows
            // the caption string itself.
            _xamlCellContent = new RSXAMLString { Value = @"<TextBlock Text=""{Binding DisplayPoint}"" Foreground=""Black""/>" };
            _xamlColumnContent = new RSXAMLString { Value = @"<TextBlock Text=""{Binding}"" Foreground=""Black""/>" };
            _xamlRowContent = new RSXAMLString { Value = @"<TextBlock Text=""{Binding}"" Foreground=""Black""/>" };
            _stretchWidth = true;
            _stretchHeight = true;
            // Only a freshly created backend instance gets a 400 by 400 starting size, so sizes
            // loaded for existing items are not overwritten.
            if (HasBackend && BackendInstance.IsNew)
            {
                Width = 400;
                Height = 400;
            }
            // Settings are read only for a saved item with a non-empty entity type; a new item
            // keeps the defaults above.
            if (item != null && !item.IsNew && item.EntityTypeID != Guid.Empty)
            {
                // The cast to dynamic binds DefaultSettings at run time, so an item type without
                // that member throws a RuntimeBinderException here rather than failing at compile
                // time.
                ParseSettings(((dynamic)item).DefaultSettings);
            }
        }

        /// <summary>
        /// Re-reading MatrixContent builds new WPF elements, which must be created on the UI
        /// thread, so the notification is raised through the dispatcher helper.
        /// </summary>
        protected override void ApplyFilter()
        {
            dispatcherHelper.Invoke(new Action(
            () =>
            {
                NotifyPropertyChangedGUI(() => this.MatrixContent);
            }));
        }

        /// <summary>
        /// Fixed display name for this filter type.
        /// </summary>
        public override string Name
        {
            get
            {
                return "Matrix";
            }
        }

        /// <summary>
        /// Stored as a filter setting; the setter notifies only CellContent, and the matrix picks
        /// up the new template the next time MatrixContent is rebuilt, for example after
        /// ApplyFilter.
        /// </summary>
        [Category("Code")]
        [Description("Cell XAML content")]
        [FilterSetting]
        public RSXAMLString CellContent
        {
            get
            {
                return _xamlCellContent;
            }
            set
            {
                _xamlCellContent = value;
                NotifyPropertyChangedGUI(() => this.CellContent);
            }
        }

        /// <summary>
        /// Column header template; the setter notifies only its own property, and the template is
        /// read again whenever MatrixContent is rebuilt.
        /// </summary>
        [Category("Code")]
        [Description("Column header XAML content")]
        [FilterSetting]
        public RSXAMLString ColumnHeaderContent
        {
            get
            {
                return _xamlColumnContent;
            }
            set
            {
                _xamlColumnContent = value;
                NotifyPropertyChangedGUI(() => this.ColumnHeaderContent);
            }
        }

        /// <summary>
        /// Row header template, used only when the first source item has child items; otherwise no
        /// row headers are built.
        /// </summary>
        [Category("Code")]
        [Description("Row header XAML content")]
        [FilterSetting]
        public RSXAMLString RowHeaderContent
        {
            get
            {
                return _xamlRowContent;
            }
            set
            {
                _xamlRowContent = value;
                NotifyPropertyChangedGUI(() => this.RowHeaderContent);
            }
        }

        /// <summary>
        /// Hides a base member of the same name with new, so code holding a FilterViewModelBase
        /// reference reaches the base member, not this one.
        /// </summary>
        [FilterSetting]
        public new bool StretchWidth
        {
            get
            {
                return _stretchWidth;
            }
            set
            {
                // The equality check skips a full matrix rebuild when the value does not change.
                if (_stretchWidth != value)
                {
                    _stretchWidth = value;
                    // MatrixContent is notified rather than StretchWidth because the flag only
                    // takes effect when the grid is rebuilt with new GridUnitType values.
                    NotifyPropertyChangedGUI(() => this.MatrixContent);
                }
            }
        }

        /// <summary>
        /// Same behaviour as StretchWidth, applied to rows.
        /// </summary>
        [FilterSetting]
        public bool StretchHeight
        {
            get
            {
                return _stretchHeight;
            }
            set
            {
                if (_stretchHeight != value)
                {
                    _stretchHeight = value;
                    NotifyPropertyChangedGUI(() => this.MatrixContent);
                }
            }
        }

        /// <summary>
        /// Builds a new element tree on each read, so every change notification produces fresh
        /// controls; the result is a placeholder grid, the matrix grid, or that grid inside a
        /// ScrollViewer.
        /// </summary>
        public FrameworkElement MatrixContent
        {
            get
            {
                // With a null or empty Source, a grid holding a centred "No data source" text is
                // returned instead of an empty matrix.
                if (Source == null || Source.Count() == 0)
                {
                    Grid g = new Grid();
                    Border b = new Border();
                    TextBlock t = new TextBlock { Text = "No data source" };
                    t.HorizontalAlignment = HorizontalAlignment.Center;
                    b.Child = t;
                    g.Children.Add(b);
                    return g;
                }

                // Materialised once so Source is enumerated a single time and items can be indexed
                // by position.
                List<ReportDataItem> sourceList = Source.ToList();
                if (sourceList.Count > 0)
                {
                    // Layout: row 0 holds column headers, column 0 holds row headers, and data
                    // starts at row 1, column 1; cell (0,0) stays empty.
                    Grid grid = new Grid();
                    // Star sizing shares the available space equally among rows or columns. Auto
                    // sizing fits each row or column to its content.
                    GridUnitType heightType = StretchHeight ? GridUnitType.Star : GridUnitType.Auto;
                    GridUnitType widthType = StretchWidth ? GridUnitType.Star : GridUnitType.Auto;
                    // First column is for row headers and uses the same sizing as the data
                    // columns.
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, widthType) });
                    // Row 0 is the column header row.
                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, heightType) });
                    // One column per top-level item; with five items the grid ends up with six
                    // columns.
                    for (int i = 0; i < sourceList.Count; i++)
                    {
                        ColumnDefinition column = new ColumnDefinition();
                        column.Width = new GridLength(1, widthType);
                        grid.ColumnDefinitions.Add(column);
                        Border border = new Border();
                        // Each border gets its own brush built from the inherited BorderColor.
                        border.BorderBrush = new SolidColorBrush(BorderColor);
                        border.Background = null;
                        // An empty template falls through to a placeholder with a 2-pixel magenta
                        // border, so missing content is shown rather than left blank.
                        if (!string.IsNullOrEmpty(ColumnHeaderContent.Value))
                        {                            
                            // The user's XAML is placed inside a Grid of a UserControl whose
                            // resources bind FontFamily, FontSize and a brush from FontColor onto
                            // every TextBlock; these bindings resolve against the DataContext set
                            // below.
                            UserControl userControl = XamlService.CreateUserControl(@"<UserControl xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"" xmlns:telerik=""http://schemas.telerik.com/2008/xaml/presentation"" xmlns:gs=""http://schemas.vendor.example/2011/xaml/presentation"">" +
                                "<UserControl.Resources>"+
                                    "<SolidColorBrush x:Name=\"color\" Color=\"{Binding FontColor}\"/>"+
                                    "<Style TargetType=\"TextBlock\">"+
                                        "<Setter Property=\"FontFamily\" Value=\"{Binding FontFamily}\"/>" +
                                        "<Setter Property=\"FontSize\" Value=\"{Binding FontSize}\"/>" +
                                        "<Setter Property=\"Foreground\" Value=\"{StaticResource color}\"/>" +
                                    "</Style>" +
                                "</UserControl.Resources>" +
                                "<Grid>" + 
                                ColumnHeaderContent.Value +
                                "</Grid>" +
                            "</UserControl>");
                            // Column headers bind to the caption string, not the item, so the
                            // default {Binding} template shows the caption text.
                            userControl.DataContext = sourceList[i].GroupCaption;
                            border.Child = userControl;
                        }
                        else
                        {
                            border.Child = XamlService.CreateUserControl(@"<UserControl xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"">" +
                                @"<Border BorderThickness=""2"" BorderBrush=""Magenta"" Background=""Transparent"">" +
                                @"<Grid>" +
                                @"</Grid>" +
                                @"</Border>" +
                            @"</UserControl>");
                        }

                        // Tag carries the source item on the border element.
                        border.Tag = sourceList[i];
                        grid.Children.Add(border);
                        Grid.SetRow(border, 0);
                        // Offset by one because column 0 holds the row headers.
                        Grid.SetColumn(border, i + 1);
                    }
                    // Only the first item decides the layout: if it has no children, each
                    // top-level item becomes a single cell in row 1; otherwise children are
                    // matched into rows by caption, and columns whose items have no children stay
                    // empty.
                    if (sourceList[0].ReportDataItems == null || sourceList[0].ReportDataItems.Count() <= 0)
                    {
                        // A single data row at index 1 under the headers; column 0 of this row has
                        // no row header.
                        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, heightType) });
                        for (int i = 0; i < sourceList.Count; i++)
                        {
                            Border border = new Border();
                            border.BorderThickness = new Thickness(1);
                            border.BorderBrush = new SolidColorBrush(BorderColor);
                            // Same wrapper and placeholder rules as the column headers, but the
                            // cell template gets the whole item.
                            if (!string.IsNullOrEmpty(CellContent.Value))
                            {
                                UserControl userControl = XamlService.CreateUserControl(@"<UserControl xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"" xmlns:telerik=""http://schemas.telerik.com/2008/xaml/presentation"" xmlns:gs=""http://schemas.vendor.example/2011/xaml/presentation"">" +
                                    "<UserControl.Resources>" +
                                        "<SolidColorBrush x:Name=\"color\" Color=\"{Binding FontColor}\"/>" +
                                        "<Style TargetType=\"TextBlock\">" +
                                            "<Setter Property=\"FontFamily\" Value=\"{Binding FontFamily}\"/>" +
                                            "<Setter Property=\"FontSize\" Value=\"{Binding FontSize}\"/>" +
                                            "<Setter Property=\"Foreground\" Value=\"{StaticResource color}\"/>" +
                                        "</Style>" +
                                    "</UserControl.Resources>" +
                                        "<Grid>" +
                                        CellContent.Value +
                                        "</Grid>" +
                                    "</UserControl>");
                                // In this flat layout the cell's DataContext is the top-level item
                                // itself.
                                userControl.DataContext = sourceList[i];
                                border.Child = userControl;
                            }
                            else
                            {
                                border.Child = XamlService.CreateUserControl(@"<UserControl xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"">" +
                                    @"<Border BorderThickness=""2"" BorderBrush=""Magenta"" Background=""Transparent"">" +
                                    @"<Grid>" +
                                    @"</Grid>" +
                                    @"</Border>" +
                                @"</UserControl>");
                            }

                            border.Tag = sourceList[i];
                            grid.Children.Add(border);
                            Grid.SetRow(border, 1);
                            Grid.SetColumn(border, i + 1);
                        }
                    }
                    else
                    {
                        // Row captions in order of first appearance, scanning columns left to
                        // right.
                        List<string> rowHeaders = new List<string>();
                        // One dictionary per column mapping child caption to child item, in the
                        // same order as sourceList.
                        List<Dictionary<string, ReportDataItem>> colCount = new List<Dictionary<string, ReportDataItem>>();
                        for (int i = 0; i < sourceList.Count; i++)
                        {
                            Dictionary<string, ReportDataItem> col = new Dictionary<string, ReportDataItem>();
                            colCount.Add(col);
                            // The null check in the loop condition lets a column without children
                            // yield an empty dictionary.
                            for (int b = 0; sourceList[i].ReportDataItems != null && b < sourceList[i].ReportDataItems.Count; b++)
                            {
                                // Dictionary.Add throws ArgumentException when two children of one
                                // column share a caption, and ArgumentNullException for a null
                                // caption.
                                col.Add(sourceList[i].ReportDataItems[b].GroupCaption, sourceList[i].ReportDataItems[b]);
                                // List.Contains is a linear scan, so collecting R distinct
                                // captions over N children costs up to N times R comparisons.
                                if (!rowHeaders.Contains(sourceList[i].ReportDataItems[b].GroupCaption))
                                {
                                    rowHeaders.Add(sourceList[i].ReportDataItems[b].GroupCaption);
                                }
                            }
                        }
                        // Example with TestData: five columns with the same three child captions
                        // give three rows, so the grid has 6 columns, 4 rows, 5 column headers, 3
                        // row headers and 15 cells.
                        for (int i = 0; i < rowHeaders.Count; i++)
                        {
                            // Each row header adds its own grid row, so row i + 1 exists before
                            // anything is placed in it.
                            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, heightType) });
                            Border border = new Border();
                            if (!string.IsNullOrEmpty(RowHeaderContent.Value))
                            {
                                UserControl userControl = XamlService.CreateUserControl(@"<UserControl xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"" xmlns:telerik=""http://schemas.telerik.com/2008/xaml/presentation"" xmlns:gs=""http://schemas.vendor.example/2011/xaml/presentation"">" +
                                    "<UserControl.Resources>" +
                                        "<SolidColorBrush x:Name=\"color\" Color=\"{Binding FontColor}\"/>" +
                                        "<Style TargetType=\"TextBlock\">" +
                                            "<Setter Property=\"FontFamily\" Value=\"{Binding FontFamily}\"/>" +
                                            "<Setter Property=\"FontSize\" Value=\"{Binding FontSize}\"/>" +
                                            "<Setter Property=\"Foreground\" Value=\"{StaticResource color}\"/>" +
                                        "</Style>" +
                                    "</UserControl.Resources>" +
                                    "<Grid>" +
                                    RowHeaderContent.Value +
                                    "</Grid>" +
                                "</UserControl>");
                                // Row headers bind to the caption string.
                                userControl.DataContext = rowHeaders[i];
                                border.Child = userControl;
                            }
                            else
                            {
                                border.Child = XamlService.CreateUserControl(@"<UserControl xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"">" +
                                    @"<Border BorderThickness=""2"" BorderBrush=""Magenta"" Background=""Transparent"">" +
                                    @"<Grid>" +
                                    @"</Grid>" +
                                    @"</Border>" +
                                @"</UserControl>");
                            }

                            grid.Children.Add(border);
                            // Offset by one because row 0 holds the column headers.
                            Grid.SetRow(border, i + 1);
                            Grid.SetColumn(border, 0);
                            // A column lacking this row's caption gets no cell, leaving a gap
                            // rather than a placeholder.
                            for (int c = 0; c < colCount.Count; c++)
                            {
                                if (colCount[c].ContainsKey(rowHeaders[i]))
                                {
                                    Border cell = new Border();
                                    cell.BorderBrush = new SolidColorBrush(BorderColor);
                                    cell.BorderThickness = new Thickness(1);
                                    cell.Background = null;
                                    if (!string.IsNullOrEmpty(CellContent.Value))
                                    {
                                        UserControl userControl = XamlService.CreateUserControl(@"<UserControl xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"" xmlns:telerik=""http://schemas.telerik.com/2008/xaml/presentation"" xmlns:gs=""http://schemas.vendor.example/2011/xaml/presentation"">" +
                                            "<UserControl.Resources>" +
                                                "<SolidColorBrush x:Name=\"color\" Color=\"{Binding FontColor}\"/>" +
                                                "<Style TargetType=\"TextBlock\">" +
                                                    "<Setter Property=\"FontFamily\" Value=\"{Binding FontFamily}\"/>" +
                                                    "<Setter Property=\"FontSize\" Value=\"{Binding FontSize}\"/>" +
                                                    "<Setter Property=\"Foreground\" Value=\"{StaticResource color}\"/>" +
                                                "</Style>" +
                                            "</UserControl.Resources>" +
                                            "<Grid>" +
                                            CellContent.Value +
                                            "</Grid>" +
                                        "</UserControl>");
                                        // The cell binds to the child item matched by caption, so
                                        // the default template shows that child's DisplayPoint.
                                        userControl.DataContext = colCount[c][rowHeaders[i]];
                                        cell.Child = userControl;
                                    }
                                    else
                                    {
                                        cell.Child = XamlService.CreateUserControl(@"<UserControl xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"">" +
                                            @"<Border BorderThickness=""2"" BorderBrush=""Magenta"" Background=""Transparent"">" +
                                            @"<Grid>" +
                                            @"</Grid>" +
                                            @"</Border>" +
                                        @"</UserControl>");
                                    }

                                    grid.Children.Add(cell);
                                    Grid.SetRow(cell, i + 1);
                                    Grid.SetColumn(cell, c + 1);
                                }
                            }
                        }
                    }

                    // Auto sizing on either axis lets the grid grow past the available space, so
                    // it is wrapped in a ScrollViewer whose scrollbars appear only when needed;
                    // with both flags true the grid fits the space and is returned directly.
                    if (!StretchWidth || !StretchHeight)
                    {
                        ScrollViewer sv = new ScrollViewer();
                        sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                        sv.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                        sv.Content = grid;
                        return sv;
                    }
                    else
                    {
                        return grid;
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns a new list on each read: five top-level items, each with the same three child
        /// captions and a DataPoint string, which matches the nested layout of MatrixContent.
        /// </summary>
        public List<ReportDataItem> TestData
        {
            get
            {
                return new List<ReportDataItem>
                {
                    new ReportDataItem 
                    { 
                        GroupCaption = "Måndag",
                        ReportDataItems = new List<ReportDataItem>
                        { 
                            new ReportDataItem { GroupCaption = "Förmiddag", DataPoint = "60%" },
                            new ReportDataItem { GroupCaption = "Eftermiddag", DataPoint = "65%" },
                            new ReportDataItem { GroupCaption = "Natt", DataPoint = "100%" }
                        }
                    },
                    new ReportDataItem 
                    {
                        GroupCaption = "Tisdag",
                        ReportDataItems = new List<ReportDataItem>
                        {
                            new ReportDataItem { GroupCaption = "Förmiddag", DataPoint = "66%" },
                            new ReportDataItem { GroupCaption = "Eftermiddag", DataPoint = "67%" },
                            new ReportDataItem { GroupCaption = "Natt", DataPoint = "69%" }
                        }
                    },
                    new ReportDataItem 
                    { 
                        GroupCaption = "Onsdag",
                        ReportDataItems = new List<ReportDataItem>
                        {
                            new ReportDataItem { GroupCaption = "Förmiddag", DataPoint = "33%" },
                            new ReportDataItem { GroupCaption = "Eftermiddag", DataPoint = "44%" },
                            new ReportDataItem { GroupCaption = "Natt", DataPoint = "100%" }
                        }
                    },
                    new ReportDataItem 
                    { 
                        GroupCaption = "Torsdag",
                        ReportDataItems = new List<ReportDataItem>
                        {
                            new ReportDataItem { GroupCaption = "Förmiddag", DataPoint = "65%" },
                            new ReportDataItem { GroupCaption = "Eftermiddag", DataPoint = "100%" },
                            new ReportDataItem { GroupCaption = "Natt", DataPoint = "24%" }
                        }
                    },
                    new ReportDataItem 
                    { 
                        GroupCaption = "Fredag",
                        ReportDataItems = new List<ReportDataItem>
                        {
                            new ReportDataItem { GroupCaption = "Förmiddag", DataPoint = "55%" },
                            new ReportDataItem { GroupCaption = "Eftermiddag", DataPoint = "100%" },
                            new ReportDataItem { GroupCaption = "Natt", DataPoint = "86%" }
                        }
                    }
                };
            }
        }
    }
}
