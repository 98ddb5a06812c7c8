/*
 * Flattens grouped report hierarchies: each leaf under a grouped top-level item becomes a copy
 * whose GroupCaption is the backslash-joined path of captions. Ungrouped top-level items are
 * dropped.
 */
using System.Collections.Generic;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
	public class FlattenOutDimensionIntervalsFilterViewModel : FilterViewModelBase
	{
		public override string Name
		{
			get
			{
				return "Flatten out dimension intervals";
			}
		}

		private List<ReportDataItem> FlattendReportDataItems = new List<ReportDataItem>();

		public FlattenOutDimensionIntervalsFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
			: base(container, dispatcherHelper, item, context, true)
		{
			if (HasBackend)
			{
				if (BackendInstance.IsNew)
				{
					Width = 150;
					Height = 72;
					// A new instance also starts hidden while the report renders.
					VisibleDuringRendering = false;
				}
			}
		}

		protected override void WakingUp()
		{
			ExecuteFilter();
		}

		protected override void GoingToSleep()
		{
			base.GoingToSleep();
		}

		protected override void ApplyFilter()
		{
			FlattendReportDataItems.Clear();
			foreach (ReportDataItem item in Source)
			{
				if (item.IsGrouped)
				{
					FlattenReportDataItem(item, item.GroupCaption, item.GroupSortKey);
				}
			}
			// FilteredSource refers to this same list instance, so the next ApplyFilter clears the
			// list that the previous result points to.
			FilteredSource = FlattendReportDataItems;
		}

		private void FlattenReportDataItem(ReportDataItem dataItem, string path, System.IComparable sortKey)
		{
			// Example: A (key 1) holds B (key 2), which holds leaf C (key 3); the result is one
			// item captioned A\B\C with sort key "32". Each step joins the child's key text with
			// its parent's own key, so only the last two levels appear.
			if (dataItem.ReportDataItems.Count > 0)
			{
				foreach (ReportDataItem item in dataItem.ReportDataItems)
				{
					string parentSortKey = "";
					if (item.GroupSortKey != null) parentSortKey += item.GroupSortKey.ToString();
					if (dataItem.GroupSortKey != null) parentSortKey += dataItem.GroupSortKey.ToString();
					FlattenReportDataItem(item, path + @"\" + item.GroupCaption, parentSortKey);
				}
			}
			else
			{
				ReportDataItem item = new ReportDataItem(dataItem);
				item.GroupCaption = path;
				item.IsGrouped = true;
				item.GroupSortKey = sortKey;
				FlattendReportDataItems.Add(item);
			}
		}
	}
}
