/*
 * Passes its input through as a list of copies of the items it is given. Setting Source runs the
 * filter at once. If the report is still loading, setting Source also flags a second run.
 * OnReportLoaded performs that second run once and clears the flag, so the filter runs again after
 * loading completes.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using Microsoft.Practices.Unity;
using System.Collections.Generic;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public class ExternalSourceViewModel : FilterViewModelBase, IExternalSourceViewModel
    {
        private bool ExecuteOnLoaded = false;

        public ExternalSourceViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
            : base(container, dispatcherHelper, item, context, true)
        {
            if (HasBackend)
            {
                // Only a newly created backend instance gets this 60 by 60 default size.
                if (BackendInstance.IsNew)
                {
                    Width = 60;
                    Height = 60;
                }
            }
        }

        public override string Name
        {
            get
            {
                return "External Source";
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
                base.Source = value;
                if (IsLoading)
                    ExecuteOnLoaded = true;

                ExecuteFilter();
            }
        }


        protected override void ApplyFilter()
        {
            // Each item is wrapped in a new ReportDataItem built from it, so FilteredSource is a
            // fresh list rather than the Source sequence itself.
            FilteredSource = new List<ReportDataItem>();
            foreach (ReportDataItem item in Source)
            {
                (FilteredSource as List<ReportDataItem>).Add(new ReportDataItem(item));
            }
        }


        internal override void OnReportLoaded()
        {
            base.OnReportLoaded();
            if (ExecuteOnLoaded)
            {
                ExecuteOnLoaded = false;
                ExecuteFilter();
            }
        }
    }
}
