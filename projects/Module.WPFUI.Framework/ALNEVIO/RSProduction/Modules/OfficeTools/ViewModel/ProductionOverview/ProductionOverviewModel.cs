/*
 * Builds the rows and the dimension-interval list for a production overview, rebuilding both
 * whenever the section selector raises SectionChanged. UpdateFilter clears Items in place and adds
 * one row per producing unit. With a section selected, the rows are that section's units; without
 * one, they are the data model's producing units that have no section. Each row then gets timeline
 * content from UpdateRowContent. UpdateFilter also narrows the report model's dimension intervals
 * by their section connection into FilteredDimensionIntervals.
 */
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using DataRepositoryShared;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.ProductionOverview
{
    public class ProductionOverviewModel : ViewModelBase
    {
        private IDataModel _model;
        private SectionSelectionViewModel sectionSelection;
        private TimeFilterViewModel timeFilter;
        private IReportModel _reportModel;

        public ObservableCollection<ProductionOverviewRow> Items { get; set; }

        /// <summary>
        /// Static, so every instance of this view model draws from the same generator.
        /// </summary>
        private static Random rnd = new Random();

        /// <summary>
        /// Dimensions is read once here. The SectionChanged subscription is the only shown path
        /// into UpdateFilter, so Items stays empty until the selection first changes.
        /// </summary>
        public ProductionOverviewModel(IUnityContainer container, IDataModel model, IReportModel reportModel)
            : base(container)
        {
            _reportModel = reportModel;
            _model = model;
            Dimensions = reportModel.AvailableDimensions;

            timeFilter = container.Resolve<TimeFilterViewModel>();
            sectionSelection = container.Resolve<SectionSelectionViewModel>();
            sectionSelection.SectionChanged += sectionSelection_SectionChanged;

            Items = new ObservableCollection<ProductionOverviewRow>();
        }

        public IEnumerable<Dimension> Dimensions { get; set; }

        public IEnumerable<DimensionInterval> FilteredDimensionIntervals { get; set; }

        public SectionSelectionViewModel SectionSelector
        {
            get
            {
                return sectionSelection;
            }
        }

        public TimeFilterViewModel TimeFilter
        {
            get
            {
                return timeFilter;
            }
        }

        void sectionSelection_SectionChanged(object sender, EventArgs e)
        {
            UpdateFilter();
        }

        /// <summary>
        /// A tree node: a header, its producing unit, its timeline pieces and nested child rows.
        /// The constructor creates both lists, so a new row never has null lists.
        /// </summary>
        public class ProductionOverviewRow
        {
            public string HeaderText { get; set; }

            public RSOEEDataItem OEE { get; set; }

            public Object ProducingUnit { get; set; }

            public List<RowContent> RowContents { get; set; }

            public List<ProductionOverviewRow> ChildItems { get; set; }

            public ProductionOverviewRow()
            {
                RowContents = new List<RowContent>();
                ChildItems = new List<ProductionOverviewRow>();
            }
        }

        /// <summary>
        /// A piece of row content placed between Start and End. UpdateRowContent uses positions 0
        /// to 100 in steps of ten.
        /// </summary>
        public class RowContent
        {
            public Object Content { get; set; }
            public int End { get; set; }
            public int Start { get; set; }
        }

        /// <summary>
        /// Discards the row's previous content and splits the range 0–100 into ten slots. Each slot
        /// is filled independently when rnd.Next(3) returns 0, a one-in-three chance. For example,
        /// slot i = 3 becomes Start 30, End 40. The method then recurses into ChildItems; rows
        /// built by UpdateFilter have no children.
        /// </summary>
        void UpdateRowContent(ProductionOverviewRow row)
        {
            row.RowContents = new List<RowContent>();
            for (int i = 0; i < 10; i++)
            {
                if (rnd.Next(3) == 0)
                {
                    // The Grid stacks the coloured rectangle and the header text in the same cell,
                    // so the text sits on top of the fill.
                    Grid content = new Grid();

                    content.Children.Add(new System.Windows.Shapes.Rectangle()
                        {
                            Fill = new System.Windows.Media.SolidColorBrush(new System.Windows.Media.Color[]{
                                System.Windows.Media.Colors.Blue,
                                System.Windows.Media.Colors.DarkGray,
                                System.Windows.Media.Colors.Yellow,
                                System.Windows.Media.Colors.Red
                            }[rnd.Next(4)])
                        }
                    );
                    content.Children.Add(new TextBlock()
                    {
                        Text = row.HeaderText
                    }
                    );

                    RowContent rowWidget = new RowContent() { Content = content, Start = i * 10, End = (i + 1) * 10 };

                    row.RowContents.Add(rowWidget);
                }
            }
            foreach (ProductionOverviewRow child in row.ChildItems)
            {
                UpdateRowContent(child);
            }
        }

        void UpdateFilter()
        {
            List<ProductionDataInterval> data = new List<ProductionDataInterval>();
            Items.Clear();

            if(SectionSelector.SelectedSection != null)
            {
                foreach (var workgroup in SectionSelector.SelectedSection.ProducingUnits)
                {
                    ProductionOverviewRow row = new ProductionOverviewRow();
                    row.ProducingUnit = workgroup;
                    row.HeaderText = workgroup.Name;

                    Items.Add(row);

                    // Items[Items.Count - 1] is the row added just above.
                    UpdateRowContent(Items[Items.Count - 1]);
                }
            }
            else
            {
                // The items are dynamic, so Section and Name are resolved at runtime, and an item
                // lacking either throws there. Only units whose Section is null become rows.
                foreach (dynamic workgroup in _model.GetItems(RSEntityTypes.RSProducingUnit, true))
                {
                    if (workgroup.Section == null)
                    {
                        Items.Add(new ProductionOverviewRow() { ProducingUnit = workgroup, HeaderText = workgroup.Name });
                        UpdateRowContent(Items[Items.Count - 1]);
                    }
                }
            }

            // With a section selected, an interval is kept only if its RSSection connections
            // contain that section's ID. Without a selection, it is kept only if it has no
            // RSSection key or an empty list for it. For example, an interval connected to
            // sections {4, 7} is kept for section 7 but dropped when nothing is selected.
            List<DimensionInterval> filteredIntervals = new List<DimensionInterval>();
            foreach (var item in _reportModel.DimensionIntervals)
            {
                bool addItem = false;
                //if a section is selected and the item is compatible with it then add
                if (SectionSelector.SelectedSection != null)
                {
                    if (item.ConnectedDimensions.ContainsKey(RSEntityTypes.RSSection) && item.ConnectedDimensions[RSEntityTypes.RSSection].Contains(SectionSelector.SelectedSection.ID))
                    {
                        addItem = true;
                    }
                }
                //if the item is not connected to any section then add it
                else if (!item.ConnectedDimensions.ContainsKey(RSEntityTypes.RSSection) || item.ConnectedDimensions[RSEntityTypes.RSSection].Count < 1)
                {
                    addItem = true;
                }
                if (addItem)
                {
                    filteredIntervals.Add(item);
                }
            }
            // A new list replaces the previous one rather than being updated in place.
            FilteredDimensionIntervals = filteredIntervals;
        }
    }
}
