/*
 * Collects filter instances of one exact type from a grid layout and everything nested inside it.
 * The static crawler walks report data items depth-first, taking matching filters from each item's
 * AppliedFilters and then recursing into its child items. GetFilters applies that crawler to the
 * grid's own cell content. It then descends either into its tabs or, when there are no tabs, into
 * every cell, and finally removes duplicates.
 */
using GalaSoft.MvvmLight.Command;
using ALNEVIO.JaldaVia.Framework;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters;
using Microsoft.Practices.Unity;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SLPropertyGrid;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Layout
{
    public partial class GridLayoutViewModel : ViewModelBase, ILayout, IPrintObjectContentProvider
    {
        #region Static Methods

        /// <summary>
        /// The match is by exact runtime type, so subclasses of typeToGet are not returned.
        /// Example: item A holds filter F1 of the requested type and has child B holding F2 of that
        /// type, which yields [F1, F2], with each item's own filters listed before its children's.
        /// </summary>
        public static List<object> CrawlAndGetItems(IEnumerable<ReportDataItem> items, Type typeToGet)
        {
            List<object> matchingFilters = new List<object>();
            if (items != null)
            {
                foreach (ReportDataItem item in items)
                {

                    if (item.AppliedFilters != null)
                    {
                        foreach (var filter in item.AppliedFilters)
                        {

                            if (filter.GetType() == typeToGet)
                            {
                                matchingFilters.Add(filter);
                            }
                        }
                    }

                    // Recursion goes only into non-empty child lists, and a null items argument
                    // returns an empty list.
                    if (item.ReportDataItems != null && item.ReportDataItems.Count > 0)
                    {
                        matchingFilters.AddRange(CrawlAndGetItems(item.ReportDataItems, typeToGet));
                    }
                }
            }
            return matchingFilters;

        }

        #endregion Static Methods



        #region Methods

        /// <summary>
        /// Tabs and cells are mutually exclusive here: when HasTabs is true the Cells grid is not
        /// visited at all.
        /// </summary>
        public List<object> GetFilters(Type typeToGet)
        {
            List<object> filters = new List<object>();

            //Add this components filter
            if (CellContent != null)
            {
                filters.AddRange(CrawlAndGetItems(CellContent.Source, typeToGet));
            }

            // Crawl tabs
            if (HasTabs)
            {
                foreach (var tab in Tabs)
                {
                    if (tab != null)
                    {
                        filters.AddRange(tab.GetFilters(typeToGet));
                    }
                }
            }
            // Crawl cells
            else
            {
                if (this.Cells != null)
                {
                    foreach (var list in this.Cells)
                    {
                        if (list != null)
                        {
                            foreach (var item in list)
                            {
                                filters.AddRange(item.GetFilters(typeToGet));
                            }
                        }
                    }
                }
            }

            // Clean duplicates and return
            return filters.Distinct().ToList();
        }

        /// <summary>
        /// Records only the display name and the full type name, which is enough to identify the
        /// filter type later without keeping the instance.
        /// </summary>
        private void AddFilterItem(IFilterViewModel filter)
        {
            AvailableFilters.Add(new FilterItem()
            {
                DisplayName = filter.Name,
                TypeName = filter.GetType().FullName,
            });
        }

        #endregion Methods
    }
}
