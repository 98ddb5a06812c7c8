/*
 * Acts as a report filter that attaches the application state object, taken from the Unity
 * container, to the Payload of every item in its source. ApplyFilter makes sure there is at least
 * one item to carry the payload, resolves the state, assigns it to each item and then passes the
 * same items on unchanged as the filtered output. The filter runs when the view model wakes up,
 * and also when a report loads if ExecuteOnReportLoaded is set.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public class ApplicationStateToPayloadFilterViewModel : FilterViewModelBase
    {
        #region Fields

        private ALNEVIO.RSProduction.Framework.IApplicationState _appState;

        #endregion Fields

        #region Constructor

        public ApplicationStateToPayloadFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context) : base(container, dispatcherHelper, item, context, true)
        {
            // Default size and hidden rendering are applied only to a backend instance that is
            // new, so saved settings from an existing report are kept.
            if (HasBackend == true)
            {
                if (BackendInstance.IsNew)
                {
                    this.Width = 150;
                    this.Height = 72;
                    this.VisibleDuringRendering = false;
                }
            }
        }

        #endregion Constructor

        #region Properties

        public override string Name => "AppState (to payload)";

        #endregion Properties

        #region Overrides

        /// <summary>
        /// Reapplies the payload on every wake-up, so items pick up the state object resolved at
        /// that moment.
        /// </summary>
        protected override void WakingUp()
        {
            ExecuteFilter();
        }

        internal override void OnReportLoaded()
        {
            base.OnReportLoaded();
            if (this.ExecuteOnReportLoaded == true)
            {
                ExecuteFilter();
            }
        }

        protected override void GoingToSleep()
        {
        }

        protected override void ApplyFilter()
        {
            // A null or empty source gets a single blank item, so there is still one item that can
            // carry the state payload.
            if (Source == null || Source.Count() == 0)
            {
                List<ALNEVIO.RSProduction.Framework.Data.Model.ReportDataItem> items = new List<ALNEVIO.RSProduction.Framework.Data.Model.ReportDataItem>();
                items.Add(new ALNEVIO.RSProduction.Framework.Data.Model.ReportDataItem());
                this.Source = items;
            }

            // If resolution throws, the exception is swallowed and each item gets a null payload
            // instead.
            try
            {
                _appState = container.Resolve<ALNEVIO.RSProduction.Framework.IApplicationState>();
            }
            catch
            {
                _appState = null;
            }

            if (this.Source.Count() == 0)
            {
                this.Source.ToList().Add(new ALNEVIO.RSProduction.Framework.Data.Model.ReportDataItem());
            }


            foreach (var item in this.Source)
            {
                item.Payload = _appState;
            }


            // No items are removed: the filtered output is the same sequence as the source, now
            // carrying the payload.
            FilteredSource = Source;
        }

        #endregion Overrides
    }
}
