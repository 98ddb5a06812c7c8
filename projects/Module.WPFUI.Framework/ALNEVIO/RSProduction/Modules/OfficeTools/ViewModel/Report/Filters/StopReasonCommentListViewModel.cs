/*
 * Report filter view model that narrows a report's data to a set of items chosen by the user, or
 * leaves it unfiltered. Assigning the selection immediately calls the base ExecuteFilter. The
 * ApplyFilter override then picks either the selection or the whole Source as FilteredSource. A
 * new backend also gets a default 400 by 300 size.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;
using Microsoft.Practices.Unity;
using SLPropertyGrid;
using System.Collections.Generic;
using System.Linq;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public class StopReasonCommentListViewModel : FilterViewModelBase
    {
        #region C'tor

        /// <summary>
        /// Null until a selection is assigned; null and empty both mean no filtering.
        /// </summary>
        private IEnumerable<ReportDataItem> _selectedItems = null;
        public StopReasonCommentListViewModel(IUnityContainer container,
            IDispatcherHelper dispatcherHelper,
            IRSProxyItem item, RenderContext context) :
            base(container, dispatcherHelper, item, context, true)
        {
            // Only a new backend gets the default size, so existing ones keep theirs.
            if (HasBackend)
            {
                if (BackendInstance.IsNew)
                {
                    this.Width = 400;
                    this.Height = 300;
                }
            }
        }
       
        #endregion

        #region Properties

        [Browsable(false)]
        public IEnumerable<ReportDataItem> SelectedItems
        {
            get
            {
                return _selectedItems;
            }
            set
            {
                _selectedItems = value;
                // Every assignment, including null, re-runs the filter at once.
                ExecuteFilter();
            }
        }

        public override string Name
        {
            get
            {
                return "Stop Comments List";
            }
        }
        #endregion

        #region Impl.

        protected override void ApplyFilter()
        {
            // With three selected items FilteredSource becomes those three; with none, it falls
            // back to the full Source.
            if (_selectedItems != null && _selectedItems.Count() > 0)
                FilteredSource = _selectedItems;
            else
                this.FilteredSource = this.Source;
        }
        #endregion
    }
}
