/*
 * Runs a screen's filter chain over report data and gives each cell its own result. ApplyFilter
 * passes the external source to ExecuteCells, which narrows the data through the cached filters,
 * stores it as FilteredSource and runs each selected cell over it. SetSources then copies each
 * cell's result into that cell. ScreenView builds the screen's displayed control from its stored
 * XAML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SLPropertyGrid;
using ALNEVIO.RSProduction.Framework.Data.Model;
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.Services;
using System.Windows;
using Library.Reports.Service;
using DataRepositoryShared;
namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    #region SCREENS
    public partial class ScreensViewModel : FilterViewModelBase
    {
       
        public override string Name
        {
            get { return "Screen"; }

        }
        [Browsable(false)]
        private RSXAMLString XamlContent { get; set; }

        Dictionary<Guid, List<ReportDataItem>> ExecuteCells(List<ReportDataItem> externalSource, bool allCells)
        {
       
            Dictionary<Guid, List<ReportDataItem>> results = new Dictionary<Guid, List<ReportDataItem>>();

            List<ReportDataItem> baseSource = externalSource;
            
            // A null or empty source means nothing was passed in, so the interval filter's output
            // becomes the base data instead.
            if (externalSource == null || externalSource.Count == 0)
            {
              
             
                baseSource = this.cachedIntervalFilter.RunFilters();

            }

            // The forms filter runs only when at least one is cached, while the dimension filter
            // runs on every call.
            if (this.cachedFormsFilter != null && this.cachedFormsFilter.Count > 0)            
                baseSource = this.cachedFormsFilter.RunFilters(baseSource);


            baseSource = this.cachedDimensionFilter.RunFilters(baseSource);
            this.FilteredSource = baseSource;
            foreach (var cell in this.Cells)
            {
                
                // With allCells false this skips cells whose OwnRefreshInterval is true, so such a
                // cell is left out of ApplyFilter's run; with allCells true every cell runs.
                if (!allCells && !(allCells || cell.OwnRefreshInterval == false))
                   continue;

               var cellSource = ExecuteCell(cell, baseSource);

               // A null result gets no entry, so SetSources leaves that cell's existing Source
               // unchanged.
               if(cellSource !=null)
                results[cell.ID]=cellSource;
            }

            return results;

        }

        void SetSources(Dictionary<Guid, List<ReportDataItem>> results)
        {
            foreach (var cell in this.Cells)
            {
                if (results.ContainsKey(cell.ID))
                {
                    cell.Source = results[cell.ID];

                }

               

            }

        }

      
        [Browsable(false)]
        public List<dynamic> Cells
        {

            get
            {
                // Each get builds a new list ordered by Index, or an empty list while no cells
                // have been cloned.
                if (_clonedCells == null)
                    return new List<object>();
                return _clonedCells.OrderBy(x => ((dynamic)x).Index).ToList();
            }

        }

        [Browsable(false)]
        public object ScreenView
        {
            get
            {
                try
                {
                    // Stored XAML is wrapped in a UserControl and Grid that declare the namespaces
                    // it may use; with no content, an empty transparent control is returned.
                    if (XamlContent != null && !string.IsNullOrEmpty(XamlContent.Value))
                        return XamlService.CreateUserControl("<UserControl xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:telerik=\"http://schemas.telerik.com/2008/xaml/presentation\" xmlns:gs=\"http://schemas.goodsolutions.se/2011/xaml/presentation\"><Grid>" + XamlContent.Value + "</Grid></UserControl>", true, "");


                    return XamlService.CreateUserControl("<UserControl xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"><Border BorderThickness=\"0\" Background=\"Transparent\"><Grid></Grid></Border></UserControl>", true, "");

                }
                catch (Exception e)
                {
                    // A failure while building the control is shown as the exception message
                    // inside a control rather than thrown.
                    return XamlService.CreateUserControl("<UserControl xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"><Grid><TextBlock>" + e.Message.ToString() + "</TextBlock></Grid></UserControl>", true, "");
                }


            }
        }


        protected override void ApplyFilter()
        {
            // The timestamp is updated only when an external source with items triggered the run.
            if (Source != null && Source.Count() > 0)
                lastExternallyTriggeredCalculation = DateTime.Now;
            SetSources(this.ExecuteCells(Source != null ? Source.ToList() : null, false));
        }



    }
    #endregion
}
