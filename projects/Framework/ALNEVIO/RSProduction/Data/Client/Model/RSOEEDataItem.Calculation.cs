/*
 * Computes OEE totals for a set of production intervals and exposes them on this item. The factory
 * methods build an item from intervals, either cached per entity, built fresh from a list, or
 * built from one unit and one time window. The private constructor stitches the intervals and then
 * calls Calculate. Calculate groups the intervals by producing unit, prepares data through each
 * unit's report model, and runs OEEAsynchronCalculator on it. PopulateItemWithCalculatedData then
 * adds each unit's result into this item's _data fields and merges the per-production-unit and
 * per-work-time breakdowns. The static calculation switches are shared by every instance and call
 * ApplySettings(false) before each read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Library.DataProxy.Helpers;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Scripting;
using ALNEVIO.RSProduction.Framework.UI.Model;
using System.ComponentModel.DataAnnotations;
using System.Runtime.InteropServices;
using System.Collections.Specialized;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class RSOEEDataItem : IRSProxyItem, INotifyPropertyChanged
    {

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public Guid CreateScript { get { return Guid.Empty; } set { } }
        /// <summary>
        /// Not stored: each read returns the current RSDateTime.Now, so two reads can differ.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public DateTime EntityCreateDate { get { return RSDateTime.Now; } set { } }
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public IPythonHost Python { get; set; }
        /// <summary>
        /// Used for inspecting eventual intervals used to calculate values for this class.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public List<ProductionDataInterval> ProductionIntervals = new List<ProductionDataInterval>();
        /// <summary>
        /// Taken from the current environment when the item is constructed, not when it is read.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public IDataModel Model { get; set; } = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.Model;

        /// <summary>
        /// Uses DateTime.Now, while CalculatedDate uses RSDateTime.Now; the two clocks are not
        /// interchangeable in comparisons.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public DateTime LastModifiedDate { get; } = DateTime.Now;
        /// <summary>
        /// Set once at construction; GetRSOEEDataItem compares it against RSDateTime.Now to decide
        /// when a cached item is too old.
        /// </summary>
        private DateTime CalculatedDate = RSDateTime.Now;
        private List<PreparedProductionDataItem> ProductionDataItems = new List<PreparedProductionDataItem>();
        /// <summary>
        /// Lista med kalkylerat producerat antal per produktionsenhet under tiden som detta kalkylobjekt gäller.
        /// </summary>
        public RSReferenceCollectionBase CalculatedProductionUnits { get; set; } = new RSReferenceCollectionBase();
        /// <summary>
        /// Work-time breakdown keyed by WorkTime.ID, built up across all producing units in
        /// PopulateItemWithCalculatedData.
        /// </summary>
        private Dictionary<Guid, CalculatedWorkTime> calculatedWorkTimes = new Dictionary<Guid, CalculatedWorkTime>();
        private Dictionary<string,object> CachedResults =
            new Dictionary<string, object>();
        public RSOEEDataItem()
        {

        }
        /// <summary>
        /// Totals are computed here, so a constructed item is fully calculated before any caller
        /// sees it; GetPropertyChanged is not read.
        /// </summary>
        private RSOEEDataItem(List<ProductionDataInterval> Intervals, bool GetPropertyChanged,bool DisableCache=false)
        {
            // Intervals are stitched before grouping, so Calculate sees the merged list rather
            // than the raw one.
            ProductionIntervals.AddRange(StitchIntervals(Intervals));
            Calculate(false,DisableCache);
        }

        private List<ProductionDataInterval> StitchIntervals(List<ProductionDataInterval> intervals)
        {
            return IntervalHelper.StitchIntervals(intervals);
        }

        /// <summary>
        /// Static, so one value is shared by every RSOEEDataItem.
        /// </summary>
        public static bool ContainsAlternateUnits { get; set; } = false;

        /// <summary>
        /// Per-entity cached lookup. On first use, the item is built from the stitched intervals
        /// and stored under EntityID. On later calls, the stored item's intervals are replaced with
        /// the unstitched list passed in. When the stored item was calculated more than 10 seconds
        /// ago, a fresh item is built from the stitched intervals and stored in its place. Any
        /// exception results in an empty item with no calculated values.
        /// </summary>
        public static RSOEEDataItem GetRSOEEDataItem(Guid EntityID, List<ProductionDataInterval> Intervals, bool DisableCache=false)
        {
            // Any exception thrown while constructing or calculating is swallowed here, and the
            // caller gets the empty item at the end.
            try
            {
                if (!items.ContainsKey(EntityID))
                {
                    // DisableCache is not passed on this first-build path, so the constructor's
                    // default of false applies.
                    var rSOEEDataItem = new RSOEEDataItem(Intervals, true);
                    items.Add(EntityID, rSOEEDataItem);
                    return rSOEEDataItem;
                }
                else
                {
                    var rSOEEDataItem = items[EntityID];
                    // Inside the 10-second window, the returned item keeps the totals it was built
                    // with; only its interval list changes.
                    rSOEEDataItem.ProductionIntervals = Intervals;
                    // CalculatedDate is set when an item is created. Once the stored item is 10
                    // seconds old, a fresh item with new totals replaces it.
                    if (rSOEEDataItem.CalculatedDate < RSDateTime.Now.AddSeconds(-10))
                    {
                        // Example: an item built at T is reused for calls up to T+10s; a call at
                        // T+11s builds a new item, and the dictionary entry then points to it.
                        rSOEEDataItem = new RSOEEDataItem(Intervals, true, DisableCache);
                        items[EntityID] = rSOEEDataItem;
                    }
                    return rSOEEDataItem;
                }
            }
            catch (Exception ex)
            {

            }
            // Fallback with no intervals and no calculated values; every _data field keeps its
            // default.
            return new RSOEEDataItem();
        }

        /// <summary>
        /// Not cached: each call stitches and calculates again, so repeated calls cost a full
        /// calculation each time.
        /// </summary>
        public static RSOEEDataItem GetRSOEEDataItem(List<ProductionDataInterval> Intervals, bool DisableCache = false)
        {
            try
            {
                return new RSOEEDataItem(Intervals, false,DisableCache);
            }
            catch (Exception ex)
            {

            }
            return new RSOEEDataItem();
        }
        /// <summary>
        /// Wraps a single unit and time window as one interval; a null EndTime is later treated as
        /// "now" in Calculate.
        /// </summary>
        public static RSOEEDataItem GetRSOEEDataItem(object ProducingUnit, DateTime StartTime, DateTime? EndTime,bool DisableCache=false,bool AutomaticUpdate=false)
        {
            try
            {
                return new RSOEEDataItem(new List<ProductionDataInterval>()
                {
                    new ProductionDataInterval() {ProducingUnit = ProducingUnit, IntervalStart = StartTime, IntervalEnd = EndTime}
                }, false,DisableCache);
            }
            catch (Exception ex)
            {

            }
            return new RSOEEDataItem();
        }

        /// <summary>
        /// Recalculates first so the notifications that follow report the new values of Caption,
        /// OEE, Availability, Performance and Quality.
        /// </summary>
        private void RSOEEDataItem_ProducedUnits_PropertyChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Calculate();
            RaisePropertyChanged(nameof(Caption));
            RaisePropertyChanged(nameof(OEE));
            RaisePropertyChanged(nameof(Availability));
            RaisePropertyChanged(nameof(Performance));
            RaisePropertyChanged(nameof(Quality));
        }

        private void RSOEEDataItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

        }
        /// <summary>
        /// NoManualCalculation is not read; results are added into the current _data fields rather
        /// than replacing them.
        /// </summary>
        private void Calculate(bool NoManualCalculation = false, bool DisableCache = false)
        {
            // Captured once so every open interval in every group ends at the same instant.
            var now = RSDateTime.Now;
            // Groups by ProducingUnit equality; unit equals the group key. Example: intervals A1,
            // A2 and B1 give two groups, A with two intervals and B with one, so the calculator
            // runs twice and both results are added in.
            var allProducefromAllIntervalsGrouped = (from b in ProductionIntervals
                group b by b.ProducingUnit
                into g
                select new {Intervals = g, unit = g.FirstOrDefault().ProducingUnit}).ToList();

            foreach (var producingUnit in allProducefromAllIntervalsGrouped)
            {
                // Reading CalculateManualScrapInTime calls ApplySettings(false) first; its value
                // is inverted and passed as calculateManualProduction.
                PreparedProductionDataItem preparedData = PreparedProductionDataItem.PrepareDataUsingReportModel(
                    producingUnit.unit,
                    producingUnit.Intervals.ToList(),
                    producingUnit.unit.Model,
                    producingUnit.unit.Model.ReportModel,
                    calculateManualProduction: !CalculateManualScrapInTime, disableCache: DisableCache);

                // Open intervals (IntervalEnd null) are closed at now, so the calculator always
                // receives a concrete end time.
                var calculatedData = new OEEAsynchronCalculator(preparedData).Calculate(producingUnit.Intervals.Select(x =>
                    new PreparedIntervalDataItem()
                    {
                        IntervalStart = x.IntervalStart,
                        IntervalEnd = x.IntervalEnd ?? now
                    }).ToList());
                PopulateItemWithCalculatedData(calculatedData);
            }

            // Applied after all units are summed, so an override for "OEEDataItem" works on the
            // complete totals.
            if (IsOverride("OEEDataItem"))
            {
                CalculateOverrideValue("OEEDataItem");
            }
        }

        private static bool SettingsIsSet { get; set; } = false;

        /// <summary>
        /// Each getter below calls ApplySettings(false) before returning its backing field; setters
        /// write the field directly without calling it.
        /// </summary>
        public static bool CalculateManualScrapInTime
        {
            get
            {
                ApplySettings(false);
                return calculateManualScrapInTime;
            }
            set { calculateManualScrapInTime = value; }
        }

        public static bool CalculatePerformanceFromWeightedProducedUnits
        {
            get
            {
                ApplySettings(false);
                return calculatePerformanceFromWeightedProducedUnits;
            }
            set { calculatePerformanceFromWeightedProducedUnits = value; }
        }

        public static bool CalculateStopFromOptimalCycleTime
        {
            get
            {
                ApplySettings(false);
                return calculateStopFromOptimalCycleTime;
            }
            set { calculateStopFromOptimalCycleTime = value; }
        }

        public static bool DisableForcedStoppageWhenNoOrder
        {
            get
            {
                ApplySettings(false);
                return disableForcedStoppageWhenNoOrder;
            }
            set { disableForcedStoppageWhenNoOrder = value; }
        }

        public static bool MicrostopAsPerformanceLoss
        {
            get
            {
                ApplySettings(false);
                return microstopAsPerformanceLoss;
            }
            set { microstopAsPerformanceLoss = value; }
        }

        public static bool ReworkAsQualityLoss
        {
            get
            {
                ApplySettings(false);
                return reworkAsQualityLoss;
            }
            set { reworkAsQualityLoss = value; }
        }

        /// <summary>
        /// Most fields are summed across producing units. OptimalCycleTime_data and
        /// LongestCycleTime_data are overwritten instead, so the last unit processed decides their
        /// values.
        /// </summary>
        private void PopulateItemWithCalculatedData(CalculatedOEEDataItem data)
        {
            NoWorkTimeStopDuration_data += data.NoWorkTimeStopDuration_data;
            NumberOfMicroStops_data += data.NumberOfMicroStops_data;
            NumberOfNoWorkTimeStops_data += data.NumberOfNoWorkTimeStops_data;
            NumberOfProductionStops_data += data.NumberOfProductionStops_data;
            NumberOfSetupStops_data += data.NumberOfSetupStops_data;
            OptimalProducedUnits_data += data.OptimalProducedUnits_data;
            ProducedUnits_Scheduled_data += data.ProducedUnits_Scheduled_data;
            ProducedUnits_Total_data += data.ProducedUnits_Total_data;
            ProducedUnitsGoalValue_data += data.ProducedUnitsGoalValue_data;
            ProducedUnitsMaxValue_data += data.ProducedUnitsMaxValue_data;
            ReworkedUnits_Scheduled_data += data.ReworkedUnits_Scheduled_data;
            ReworkedUnits_Total_data += data.ReworkedUnits_Total_data;
            ScheduledDuration_data += data.ScheduledDuration_data;
            ScrappedUnits_Scheduled_data += data.ScrappedUnits_Scheduled_data;
            ScrappedUnits_Total_data += data.ScrappedUnits_Total_data;
            SetupStopDuration_data += data.SetupStopDuration_data;
            StopDuration_data += data.StopDuration_data;
            TotalDuration_data += data.TotalDuration_data;


            OptimalCycleTime_data = data.OptimalCycleTime_data;
            BreakDuration_data += data.BreakDuration_data;
            LongestCycleTime_data = data.LongestCycleTime_data;
            Cycles_Scheduled_data += data.Cycles_Scheduled_data;
            Cycles_Total_data += data.Cycles_Total_data;
            ExcludedDuration_data += data.ExcludedDuration_data;
            GoalValueTimeFactor_data += data.GoalValueTimeFactor_data;
            AssignedTime_data += data.AssignedTime_data;
            UsedEffectiveTime_data += data.UsedEffectiveTime_data;
            ScrappedEffectiveTime_data += data.ScrappedEffectiveTime_data;
            ReworkedEffectiveTime_data += data.ReworkedEffectiveTime_data;
            MicroStopDuration_data += data.MicroStopDuration_data;
            OptimalProducedUnitsNoMicroStop_data += data.OptimalProducedUnitsNoMicroStop_data;

            // Keeps the largest measured cycle time seen across all units.
            if (MaxCycleTime_data < data.LongestMeasuredCycleTime_data)
            {
                MaxCycleTime_data = data.LongestMeasuredCycleTime_data;
            }

            // Zero means "no measurement": it is never taken as a minimum, and a current minimum
            // of 0 is replaced by the first positive value. Example: 0, then 4.2 gives 4.2; then
            // 3.1 gives 3.1; then 0 leaves 3.1.
            if (data.ShortestMeasuredCycleTime_data > 0)
            {
                if (MinCycleTime_data == 0 || MinCycleTime_data > data.ShortestMeasuredCycleTime_data)
                {
                    MinCycleTime_data = data.ShortestMeasuredCycleTime_data;
                }
            }
            // Entries are matched on the ProductionUnit and Station pair. The first result for a
            // pair is added as it is; later results for the same pair add only the nine unit
            // counts below into it, and its other fields keep their first values.
            foreach (var cUnit in data.ProductionUnits)
            {
                var existingCalcUnit =
                    CalculatedProductionUnits.FirstOrDefault(x =>
                        ((CalculatedProductionUnit) x).ProductionUnit == cUnit.ProductionUnit &&
                        ((CalculatedProductionUnit) x).Station == cUnit.Station);
                if (existingCalcUnit == null)
                {
                    CalculatedProductionUnits.Add(cUnit);
                }
                else
                {
                    ((CalculatedProductionUnit) existingCalcUnit).OptimalProducedUnits_data +=
                        cUnit.OptimalProducedUnits_data;
                    ((CalculatedProductionUnit) existingCalcUnit).ProducedUnits_Scheduled_data +=
                        cUnit.ProducedUnits_Scheduled_data;
                    ((CalculatedProductionUnit) existingCalcUnit).ProducedUnits_Total_data +=
                        cUnit.ProducedUnits_Total_data;
                    ((CalculatedProductionUnit) existingCalcUnit).ProducedUnitsGoalValue_data +=
                        cUnit.ProducedUnitsGoalValue_data;
                    ((CalculatedProductionUnit) existingCalcUnit).ProducedUnitsMaxValue_data +=
                        cUnit.ProducedUnitsMaxValue_data;
                    ((CalculatedProductionUnit) existingCalcUnit).ReworkedUnits_Scheduled_data +=
                        cUnit.ReworkedUnits_Scheduled_data;
                    ((CalculatedProductionUnit) existingCalcUnit).ReworkedUnits_Total_data +=
                        cUnit.ReworkedUnits_Total_data;
                    ((CalculatedProductionUnit) existingCalcUnit).ScrappedUnits_Scheduled_data +=
                        cUnit.ScrappedUnits_Scheduled_data;
                    ((CalculatedProductionUnit) existingCalcUnit).ScrappedUnits_Total_data +=
                        cUnit.ScrappedUnits_Total_data;
                }
            }

            // Same merge rule keyed by WorkTime.ID: the first entry for an ID is stored, and later
            // entries with that ID add their nine unit counts into the stored one.
            foreach (var ct in data.WorkTimes.Values)
            {
                if (!calculatedWorkTimes.ContainsKey(ct.WorkTime.ID))
                {
                    calculatedWorkTimes.Add(ct.WorkTime.ID, ct);
                }
                else
                {
                    calculatedWorkTimes[ct.WorkTime.ID].OptimalProducedUnits_data += ct.OptimalProducedUnits_data;
                    calculatedWorkTimes[ct.WorkTime.ID].ProducedUnits_Scheduled_data += ct.ProducedUnits_Scheduled_data;
                    calculatedWorkTimes[ct.WorkTime.ID].ProducedUnits_Total_data += ct.ProducedUnits_Total_data;
                    calculatedWorkTimes[ct.WorkTime.ID].ProducedUnitsGoalValue_data += ct.ProducedUnitsGoalValue_data;
                    calculatedWorkTimes[ct.WorkTime.ID].ProducedUnitsMaxValue_data += ct.ProducedUnitsMaxValue_data;
                    calculatedWorkTimes[ct.WorkTime.ID].ReworkedUnits_Scheduled_data += ct.ReworkedUnits_Scheduled_data;
                    calculatedWorkTimes[ct.WorkTime.ID].ReworkedUnits_Total_data += ct.ReworkedUnits_Total_data;
                    calculatedWorkTimes[ct.WorkTime.ID].ScrappedUnits_Scheduled_data += ct.ScrappedUnits_Scheduled_data;
                    calculatedWorkTimes[ct.WorkTime.ID].ScrappedUnits_Total_data += ct.ScrappedUnits_Total_data;
                }
            }
        }
    }
}
