/*
 * Holds the options for a stop-data report filter as plain boolean settings. At construction it
 * resolves the report model from the Unity container and loads two localized labels into static
 * fields shared by every instance. When the backing instance is new, it also applies a default
 * size and border. Each setting is a simple get/set over its own field and raises no change
 * notification in this class, so setting one has no other effect here.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Printing;
using ALNEVIO.RSProduction.Framework.Data;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Microsoft.Practices.Unity;
using System.Windows;
using Environment = ALNEVIO.RSProduction.Framework.UI.Model.Environment;
#endregion

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class StopDataFilterViewModel : FilterViewModelBase
    {
        #region Static Fields

        /// <summary>
        /// Shared by all instances and filled by the first constructor that finds either label
        /// still null.
        /// </summary>
        private static string _locUncategorizedStops;
        private static string _locMicroStops;

        #endregion

        #region Instance Fields

        /// <summary>
        /// Resolved from the container once per instance in the constructor.
        /// </summary>
        private IReportModel _reportModel;

        private bool _getCountOfStops;
        private bool _groupByStopReasonSchedule;
        private bool _addSubGroups;
        /// <summary>
        /// Grouping by stop reason starts switched on, while every other option starts false.
        /// </summary>
        private bool _groupByStopReason = true;
        private bool _groupByStation;
        private bool _groupByInterruptReasonCategory;
        private bool _singleStops;
        private bool _discardFutureStops;

        #endregion

        #region Constructors and Destructors

        public StopDataFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
            : base(container, dispatcherHelper, item, context, true)
        {
            _reportModel = container.Resolve<IReportModel>();

            // Both labels are tested and reassigned together, so if either is still null both are
            // reloaded.
            if (_locUncategorizedStops == null || _locMicroStops == null)
            {
                // The full key string, fallback texts included, is passed as written with true,
                // and the returned text is cached for later instances.
                _locMicroStops = Environment.Current.GetLanguageString("OT_REPORT_STOPFILTER_MICRO_STOPS:sv-SE|Mikrostopp|en-EN|Micro stops", true);
                _locUncategorizedStops = Environment.Current.GetLanguageString("OT_REPORT_STOPFILTER_UNCATEGORIZED_STOPS:sv-SE|Kod saknas|en-EN|Reason code needed", true);
            }

            // The layout defaults below are applied only when there is a backend and its instance
            // is new, so existing instances keep whatever size and border they already have.
            if (HasBackend)
            {
                if (BackendInstance.IsNew)
                {
                    // A new filter starts at 150 by 50 with a 1-unit border and corners rounded by
                    // 2.
                    Width = 150;
                    Height = 50;

                    BorderThickness = new Thickness(1);
                    CornerRadius = new CornerRadius(2);
                }
            }
        }

        #endregion

        #region Public Properties

        [FilterSetting]
        [Category("Data")]
        [Description("Groups by stop reason")]
        public bool GroupByStopReason
        {
            get
            {
                return _groupByStopReason;
            }
            set
            {
                _groupByStopReason = value;
            }
        }

        [FilterSetting]
        [Category("Data")]
        [Description("Groups by station")]
        public bool GroupByStation
        {
            get
            {
                return _groupByStation;
            }
            set
            {
                _groupByStation = value;
            }
        }

        [FilterSetting]
        [Category("Data")]
        [Description("Appends additional groups to existing groups")]
        public bool AddSubGroups
        {
            get
            {
                return _addSubGroups;
            }
            set
            {
                _addSubGroups = value;
            }
        }

        /// <summary>
        /// Browsable(false) hides this option from property browsing, but it keeps the
        /// FilterSetting attribute like the visible options.
        /// </summary>
        [FilterSetting]
        [Browsable(false)]
        [Category("Data")]
        [Description("Groups by stop reason schedule")]
        public bool GroupByStopReasonSchedule
        {
            get
            {
                return _groupByStopReasonSchedule;
            }
            set
            {
                _groupByStopReasonSchedule = value;
            }
        }

        [FilterSetting]
        [Category("Data")]
        [Description("Groups by interrupt reason category")]
        public bool GroupByInterruptReasonCategory
        {
            get
            {
                return _groupByInterruptReasonCategory;
            }
            set
            {
                _groupByInterruptReasonCategory = value;
            }
        }

        /// <summary>
        /// The public name StopCount is backed by _getCountOfStops. When true, the description says
        /// stops are counted instead of their durations being summed.
        /// </summary>
        [FilterSetting]
        [Category("Data")]
        [Description("Calculate stop count, not duration")]
        public bool StopCount
        {
            get
            {
                return _getCountOfStops;
            }
            set
            {
                _getCountOfStops = value;
            }
        }

        /// <summary>
        /// Per its description, this outputs every stop on its own instead of grouped results.
        /// </summary>
        [FilterSetting]
        [Category("Data")]
        [Description("Just output all stops")]
        public bool SingleStops
        {
            get
            {
                return _singleStops;
            }
            set
            {
                _singleStops = value;
            }
        }

        [FilterSetting]
        [Category("Data")]
        [Description("Discard stops in the future")]
        public bool DiscardFutureStops
        {
            get
            {
                return _discardFutureStops;
            }
            set
            {
                _discardFutureStops = value;
            }
        }

        /// <summary>
        /// A fixed display name that is the same for every instance and ignores all settings.
        /// </summary>
        public override string Name
        {
            get
            {
                return @"Stop Data Calculator";
            }
        }

        #endregion
    }
}
