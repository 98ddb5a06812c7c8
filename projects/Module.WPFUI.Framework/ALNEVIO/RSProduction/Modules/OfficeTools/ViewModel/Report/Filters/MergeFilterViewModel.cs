/*
 * Collapses every group in Source into one report item by joining the group captions and summing
 * their data and display points, then publishes that one-item list as FilteredSource. The
 * constructor gives a newly created backend a compact size.
 */
using System.Collections.Generic;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public class MergeFilterViewModel : FilterViewModelBase
    {
        public MergeFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context) 
            : base(container, dispatcherHelper, item, context, true)
        {
            // Only a new backend is resized, so an existing one keeps its current size.
            if (HasBackend && BackendInstance.IsNew)
            {
                Padding = new System.Windows.Thickness(0);
                Width = 150;
                Height = 50;
            }
        }

        public override string Name { get { return "Merge filter"; } }
        

        protected override void ApplyFilter()
        {
            var merged = new List<ReportDataItem>();
            var item = new ReportDataItem();
            foreach (var group in Source)
            {
                // Nulls are set to zero before each addition so the running totals start from 0.
                if (item.DataPoint == null) item.DataPoint = 0;
                if (item.DisplayPoint == null) item.DisplayPoint = 0;

                // Every caption gets a trailing space, so groups "A" and "B" give "A B ".
                item.GroupCaption = item.GroupCaption + group.GroupCaption + " ";
                item.DataPoint = item.DataPoint + group.DataPoint;
                item.DisplayPoint = item.DisplayPoint + group.DisplayPoint;
            }
            // The item is added even when Source is empty, keeping whatever values a new
            // ReportDataItem holds.
            merged.Add(item);
            FilteredSource = merged;
        }
    }
}
