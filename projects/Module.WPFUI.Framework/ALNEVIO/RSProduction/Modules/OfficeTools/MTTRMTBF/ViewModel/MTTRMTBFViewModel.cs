/*
 * Computes mean time between failures and mean time to repair for each producing unit, using
 * machine-related categorized stops that fall inside the time filter's selected range. The
 * constructor resolves the time filter, subscribes to its change event and runs an initial
 * calculation. Each recalculation clears the shared result list, adds one dynamic row per unit and
 * pushes the list to the grid through RefreshList.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.MTTRMTBF.View;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;
using ALNEVIO.RSProduction.Utils.Time;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.Data.Model;
using DataRepositoryShared;
using Environment = ALNEVIO.RSProduction.Framework.UI.Model.Environment;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.MTTRMTBF.ViewModel
{
    public class MTTRMTBFViewModel : ViewModelBase
    {
        private TimeFilterViewModel _timeFilter;
        private Environment _environment;

        private List<object> _MTTRMTBFObjects;

        public TimeFilterViewModel TimeFilter
        {
            get { return _timeFilter; }
            set { _timeFilter = value; }
        }

        /// <summary>
        /// The time filter must be resolved and the list created before HookUpEventHandlers and
        /// UpdateFilters run, because both use them.
        /// </summary>
        public MTTRMTBFViewModel(IUnityContainer container, Environment environment)
            : base(container)
        {           
            TimeFilter = container.Resolve<TimeFilterViewModel>();
            _MTTRMTBFObjects = new List<object>();
            _environment = environment;

            HookUpEventHandlers();
            UpdateFilters();
        }

        #region Event Handling  ###########################################################################################

        private void HookUpEventHandlers()
        {
            _timeFilter.TimeFilterChanged += TimeFilter_TimeFilterChanged;
        }

        private void View_Loaded(object sender, EventArgs args)
        {
            UpdateFilters();
        }

        private void TimeFilter_TimeFilterChanged(object sender, EventArgs e)
        {
            UpdateFilters();
        }

        #endregion

        /// <summary>
        /// Rebuilds the rows in place in the same list instance; units with no qualifying stops get
        /// no row.
        /// </summary>
        private void UpdateFilters()
        {
            MTTRMTBFObjects.Clear();

            DateTime start = TimeFilter.SelectionStartDate;
            DateTime end = TimeFilter.SelectionEndDate;

            foreach (dynamic producingUnit in _environment.Model.GetItems(RSEntityTypes.RSProducingUnit, true))
            {
                RSStopItemCollection producingUnitStops = producingUnit.RSStopItemCollection;

                // Only stops lying strictly inside the range count; a stop that starts exactly at
                // the selection start, or ends exactly at the selection end, is excluded.
                var categerizedStopsPU = _environment.Model.GetItems(RSEntityTypes.RSCategorizedStop, true).Where(x => ((dynamic)x).ProducingUnit == producingUnit && ((dynamic)x).IntervalStart > start && ((dynamic)x).IntervalEnd < end).ToList();

                List<dynamic> tics = new List<dynamic>();
                
                if (categerizedStopsPU != null && categerizedStopsPU.Count() > 0)
                {
                    foreach (dynamic cs in categerizedStopsPU)
                    {
                        if (cs.StopReason != null)
                        {
                            if (cs.StopReason.IsMachineRelated)
                            {
                                tics.Add(cs);
                            }
                        }
                    }

                    //Beräkningar
                    if (tics.Count() > 0)
                    {

                        // After sorting by end, the span runs from the first stop's start to the
                        // last stop's end.
                        tics = tics.OrderBy(x => x.IntervalEnd).ToList();

                        var first = tics[0].IntervalStart;
                        var last = tics[tics.Count() - 1].IntervalEnd;

                        var diff = last - first;

                        // A default DateTime has zero ticks, so it works here as a running total
                        // of stop durations.
                        DateTime at = new DateTime();

                        foreach (var ti in tics)
                        {
                            // Subtracting every stop duration from the span leaves the running
                            // time between stops; e.g. stops 10:00–10:30 and 12:00–12:15 give
                            // 2h15m − 45m = 1h30m.
                            diff -= (ti.IntervalEnd - ti.IntervalStart);
                            at += (ti.IntervalEnd - ti.IntervalStart);
                        }

                        // Both means divide by the stop count; in the example, MTBF = 1h30m / 2 =
                        // 45m and MTTR = 45m / 2 = 22m30s.
                        var mtbf = new System.TimeSpan(diff.Ticks / tics.Count());
                        var mttr = new System.TimeSpan(at.Ticks / tics.Count());

                        dynamic mttrmtbf = new ExpandoObject();
                        ((IDictionary<String, Object>)mttrmtbf).Add("Mätpunkt", producingUnit);
                        // A single stop leaves zero running time, so MTBF is shown as "-" instead
                        // of a zero duration.
                        if (mtbf.Ticks == 0)
                        {((IDictionary<String, Object>)mttrmtbf).Add("MTBF", "-");}
                        else { ((IDictionary<String, Object>) mttrmtbf).Add("MTBF", mtbf.FormatTimeSpan());}
                        ((IDictionary<String, Object>)mttrmtbf).Add("MTTR", mttr.FormatTimeSpan());
                        MTTRMTBFObjects.Add(mttrmtbf);
                    }
                }
            }
            RefreshList();
        }

        /// <summary>
        /// Raises the change notification, then resets the grid if the view is an MTTRMTBFView.
        /// </summary>
        private void RefreshList()
        {
            NotifyPropertyChanged(() => MTTRMTBFObjects);

            var view = base.View as MTTRMTBFView;
            if (view != null)
            {
                // The list object never changes, only its contents, so ItemsSource is cleared and
                // rebound before the same list is assigned again to make the grid rebuild its
                // rows.
                view.grid.ItemsSource = null;
                view.grid.Rebind();

                view.grid.ItemsSource = MTTRMTBFObjects;
                view.grid.Rebind();
            }
        }

        #region binded Properties #########################################################################################

        public List<object> MTTRMTBFObjects
        {
            get { return _MTTRMTBFObjects; }
            // Assigning a new list refreshes the grid immediately; a null list would make the next
            // UpdateFilters throw on Clear.
            set
            {
                _MTTRMTBFObjects = value;
                RefreshList();
            }
        }

        #endregion
    }
}
