/*
 * Declares helpers nested in the filter base: event arguments carrying filtered report items with
 * the filter that produced them, empty arguments for execution requests, and a tree node pairing a
 * filter with child nodes.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters;
using Microsoft.Practices.Unity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.Linq.Expressions;
using System.Windows;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{
    public abstract partial class FilterViewModelBase : ReportItemViewModelBase, IFilterViewModel
    {
        /// <summary>
        /// A fixed Swedish culture, static so one instance is shared by all filters regardless of
        /// the current thread culture.
        /// </summary>
        public static CultureInfo saveCulture = new CultureInfo("sv-SE");

        public class FilteredSourceChangedArgs : EventArgs
        {
            public IEnumerable<ReportDataItem> FilteredSource { get; set; }
            public FilterViewModelBase Source { get; set; }
        }

        public class RequestExecutionEventArgs : EventArgs
        {
        }

        public class ExecutionItem
        {
            public ExecutionItem(FilterViewModelBase filter)
            {
                // Children starts as an empty list, so a new node is a leaf that callers can add
                // to without a null check.
                Children = new List<ExecutionItem>();
                Filter = filter;
            }

            public List<ExecutionItem> Children { get; set; }
            public FilterViewModelBase Filter { get; set; }
        }

        private static double totalParseSeconds;

    }
}
