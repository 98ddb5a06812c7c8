namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    using ALNEVIO.RSProduction.Framework.Data.Model;
    using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
    using Microsoft.Practices.Unity;
    using System.Collections.Generic;

    /// <summary>
    /// Merger for IntervakReports
    /// </summary>
    public class IntervalMergerFilterViewModel : FilterViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IntervalMergerFilterViewModel"/> class.
        /// </summary>
        public IntervalMergerFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
            : base(container, dispatcherHelper, item, context, true)
        {
            // Defaults apply only to a newly created backend instance. An existing one keeps its
            // stored size and visibility, and without a backend nothing is set here.
            if (this.HasBackend && this.BackendInstance.IsNew)
            {
                // A fresh filter starts at 150 by 72 and stays hidden while the report renders.
                this.Width = 150;
                this.Height = 72;
                this.VisibleDuringRendering = false;
            }
        }

        /// <summary>
        /// Gets the name of the filter
        /// </summary>
        public override string Name { get { return "IntervalMergerFilterViewModel"; } }

        /// <summary>
        /// Apply filter
        /// </summary>
        protected override void ApplyFilter()
        {
            var dest = new List<ReportDataItem>();
            var source = this.Source;


            this.FilteredSource = dest;
        }

    }
}
