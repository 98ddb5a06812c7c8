/*
 * Passes report data through unchanged: each new Source immediately triggers ExecuteFilter, and
 * ApplyFilter hands Source on as FilteredSource.
 */
using System.Collections.Generic;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters {

    public class ExternalDestinationViewModel : FilterViewModelBase {
        public ExternalDestinationViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item,
            RenderContext context)
            : base(container, dispatcherHelper, item, context) {

            if (HasBackend) {
                // Only a new backend instance gets this 60 by 60 default size.
                if (BackendInstance.IsNew) {
                    Width = 60;
                    Height = 60;
                }
            }
        }

        #region FilterHandler stuff

        public override string Name {
            get {
                return "External Destination";
            }
        }

        public override IEnumerable<ReportDataItem> Source {
            get { return base.Source; }
            // Setting Source runs the filter straight away, so the output follows each new input.
            set {
                base.Source = value;
                ExecuteFilter();
            }
        }

        protected override void ApplyFilter() {
            FilteredSource = Source;
        }

        #endregion
    }
}
