/*
 * Drives a power and energy analysis screen: it holds a selected date range, five mutually
 * exclusive views and the aggregated results of a power calculation. Setting either selected date
 * schedules a short-delayed Calculate on the dispatcher. Calculate resolves a new IPowerCalculator
 * and runs its LoadData on a pool thread, passing LoadTotalDone as the callback. LoadTotalDone
 * returns to the dispatcher and drops results from any calculator that a newer load has replaced.
 * Otherwise it sums waste, production and totals, builds a "Total" node that parents every
 * producing unit, and raises change notifications. The selection commands later re-sum the chosen
 * power sources into their node.
 */
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Collections;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Effects;

namespace Module.WPFUI.Framework.UI.ViewModel
{
    public class PowerAnalyzerViewModel : ViewModelBase
    {
        /// <summary>
        /// Maximum interval between start and end dates before details are disabled.
        /// </summary>
        private TimeSpan MaxDetailInterval = new TimeSpan(7, 0, 0, 0);
        private IUnityContainer container;
        private IEnvironment environment;
        private IDispatcherHelper dispatcherHelper;
        private DateTime selectedEndDate;
        private DateTime selectedStartDate;
        /// <summary>
        /// Time of the last scheduled selection change. Calculate starts a load only when this is
        /// later than loadTotalDate, so switching views without a new selection reuses the current
        /// results.
        /// </summary>
        private DateTime selectionChangedDate;
        /// <summary>
        /// Debounce flag. It is true from the moment a recalculation is scheduled until the
        /// dispatcher runs it, so several date changes in that window lead to a single Calculate.
        /// </summary>
        private bool aboutToSendEvent = false;
        private TimePeriod selectedGroupByPeriod;
        private object busyLock = new object();
        private bool totalsVisible;
        private bool productionVisible;
        private bool wasteVisible;
        private bool priceAndEnergyVisible;

        private bool powerVisible;
        private int view;

        /// <summary>Last calculated totals date, used to check if calculation is necessary</summary>
        private DateTime loadTotalDate;
        private DateTime loadProductionDate;
        private DateTime loadWasteDate;

        private bool detailsEnabled;
        /// <summary>
        /// One shared instance, used as DetailsDisabledEffect whenever the selected range is longer
        /// than MaxDetailInterval.
        /// </summary>
        private readonly BlurEffect blur = new BlurEffect() { Radius = 20 };
        private Effect detailsDisabledEffect;
        private int busyCount;
        /// <summary>
        /// Calculator of the most recent load. LoadTotalDone compares its argument with this by
        /// reference, so a slower earlier load that finishes late cannot overwrite newer results.
        /// </summary>
        private IPowerCalculator activeCalculator;

        public List<TimePeriod> GroupByPeriods { get; set; }

        public string Currency
        {
            // An unset setting shows as "-". The empty setter lets two-way bindings write without
            // effect; the same pattern is used by EmissonLocation and DeliveryArea.
            get { return environment.Settings.EnergySettings.PriceCurrency?.ToString() ?? "-"; }
            set { }
        }

        public string EmissonLocation
        {
            get { return environment.Settings.EnergySettings.EmissionLocation?.ToString() ?? "-"; }
            set { }
        }
        public string DeliveryArea
        {
             get { return
                    environment
                    .Settings
                    .EnergySettings
                    .ElectricityDeliveryArea?.ToString() ?? "-";
            }
            set { } 
        }

        public string Amount { get => "pcs"; set { } }
        /// <summary>
        /// Built on every get from Currency, so with no currency set this reads "-/pcs".
        /// </summary>
        public string CurrencyPerAmount { get => Currency + "/" + Amount; set { } }
        public string CurrencyPerKWh { get => Currency + "/kWh"; set { } }
        /// <summary>
        /// PeriodStart and PeriodEnd bound the selectable range and are set once by the
        /// constructor. The visible range starts as the last month.
        /// </summary>
        public DateTime PeriodStart { get; set; }
        public DateTime PeriodEnd { get; set; }
        public DateTime VisiblePeriodStart { get; set; }
        public DateTime VisiblePeriodEnd { get; set; }

        public DateTime SelectedStartDate
        {
            get
            {
                return selectedStartDate;
            }
            set
            {
                // Both date setters store the value directly and schedule a debounced
                // recalculation, so two quick edits of start and end lead to one load.
                selectedStartDate = value;
                SendSelectionChangedEvent();               
            }
        }

        public DateTime SelectedEndDate
        {
            get
            {
                return selectedEndDate;
            }
            set
            {
                selectedEndDate = value;
                SendSelectionChangedEvent();
            }
        }

        public TimeSpan MinSelectionRange { get; set; }

        public PowerResults Data { get; set; }
        public ProducingUnitPowerData TotalPowerData { get; set; }
        public double TotalCO2e { get; set; }
        public double TotalCost { get; set; }
        public double TotalkWh { get; set; }
        public double TotalProductionCO2e { get; set; }
        public double TotalProductionCost { get; set; }
        public double TotalProductionkWh { get; set; }
        public double TotalWasteCO2e { get; set; }
        public double TotalWasteCost { get; set; }
        public double TotalWastekWh { get; set; }
        public double TotalPower { get; set; }
        public double AverageCO2eFactor { get; set; }
        public double AverageCost { get; set; }

        public List<DataLogValue> CostValues { get; set; }
        public List<DataLogValue> EmissonValues { get; set; }
        public List<ArticleDataCollection> ArticleData { get; set; } =
            new List<ArticleDataCollection>();

        public TimePeriod SelectedGroupByPeriod
        {
            get { return selectedGroupByPeriod; }
            // Calls Calculate at once, without the debounce the date setters use. Calculate itself
            // decides whether a load is due, and the period handed to the calculator comes from
            // GetPeriod, not from this value.
            set { selectedGroupByPeriod = value; Calculate(); }
        }

        public RelayCommand ShowTotals { get; private set; }
        public RelayCommand ShowProduction { get; private set; }
        public RelayCommand ShowWaste { get; private set; }
        public RelayCommand ShowPriceAndEnergy { get; private set; }
        public RelayCommand ShowPower { get; private set; }

        public RelayCommand<ProducingUnitPowerData> SelectionChangedCommand { get; private set; }

        public RelayCommand<ProducingUnitPowerData> ActivateStackToggled { get; private set; }

        public ObservableCollection<EnergyTypeSelection> EnergyTypes { get; set; } =
            new ObservableCollection<EnergyTypeSelection>();

        public bool HasValidRSOEELicense => environment.LicenseHandler.HasValidRSOEELicense;

        public bool DetailsEnabled
        {
            get => detailsEnabled;
            // This setter and the visibility setters below raise their notification on every
            // assignment, even when the value is unchanged.
            set { detailsEnabled = value; NotifyPropertyChanged(nameof(DetailsEnabled)); }
        }

        public Effect DetailsDisabledEffect
        {
            get => detailsDisabledEffect;
            set { detailsDisabledEffect = value; NotifyPropertyChanged(nameof(DetailsDisabledEffect)); }
        }


        public bool PowerVisible 
        { 
            get => powerVisible;
            set { powerVisible = value; NotifyPropertyChanged(nameof(PowerVisible)); }
        }
        public bool TotalsVisible
        {
            get => totalsVisible;
            set { totalsVisible = value; NotifyPropertyChanged(nameof(TotalsVisible)); }
        }

        public bool ProductionVisible
        {
            get => productionVisible;
            set { productionVisible = value; NotifyPropertyChanged(nameof(ProductionVisible)); }
        }
        public bool WasteVisible
        {
            get => wasteVisible;
            set { wasteVisible = value; NotifyPropertyChanged(nameof(WasteVisible)); }
        }
        public bool PriceAndEnergyVisible
        {
            get => priceAndEnergyVisible;
            set { priceAndEnergyVisible = value; NotifyPropertyChanged(nameof(PriceAndEnergyVisible)); }
        }

        /// <summary>
        /// Fixes the selectable period, the initial one-day selection, the energy type list and the
        /// commands, then shows view 1. That last call triggers the first load.
        /// </summary>
        public PowerAnalyzerViewModel(IUnityContainer container, IEnvironment environment) : base(container)
        {
            this.container = container;
            this.environment = environment;
            this.dispatcherHelper = container.Resolve<IDispatcherHelper>();

            // The start is today minus the license's history days, clamped to the fixed minimum
            // date. With 30 history days, and today more than 30 days after that minimum, the
            // start is 30 days ago. Any exception while reading the license, such as a missing
            // license object, falls back to the minimum date.
            long minDate = new DateTime(2023, 2, 22).Ticks;
            DateTime startDate;
            try
            {
                startDate = DateTime.Now.Date;
                startDate = startDate.AddDays(-environment.LicenseHandler.RSEnergyLicense.DataHistoryDays);
                startDate = new DateTime(Math.Max(startDate.Ticks, minDate));
            }
            catch (Exception)
            {
                startDate = new DateTime(minDate);

            }
            DateTime endDate = DateTime.Now.Date;
            PeriodStart = startDate;
            // The end is midnight tomorrow, so the whole of today can be selected.
            PeriodEnd = endDate.AddDays(1);
            VisiblePeriodStart = endDate.AddMonths(-1);
            VisiblePeriodEnd = endDate;

            MinSelectionRange = TimeSpan.FromHours(1);

            // Keeps the model items returned for the first identifier that have at least one power
            // source, plus the item with the second identifier even when it has none. Each becomes
            // a pre-selected EnergyTypeSelection. Because x is dynamic, PowerSources and ID are
            // resolved at run time, and an item without them throws here.
            foreach (var producingUnit 
                in from dynamic x 
                   in environment.Model.GetItems(new Guid("02e13860-79f9-48e8-b977-18ae4930854d"), true) 
                   where x.PowerSources.Count > 0 || x.ID == new Guid("c8752320-5917-4710-be3b-2f70b551e33c") 
                   select x)
            {
                var cb = new EnergyTypeSelection();
                cb.EnergyType = producingUnit;
                cb.IsSelected = true;
                this.EnergyTypes.Add(cb);
            }

            // The initial selection is today, from midnight to midnight tomorrow. It is written to
            // the fields so no debounce is scheduled. SwitchView(1) below then loads, because
            // selectionChangedDate is later than the unset loadTotalDate.
            selectedEndDate = DateTime.Now.Date.AddDays(1);
            selectedStartDate = selectedEndDate.AddDays(-1);
            selectionChangedDate = DateTime.Now;
            // Each command passes a view number from 1 to 5, matching the cases in SwitchView.
            ShowTotals = new RelayCommand(() => SwitchView(1));
            ShowProduction = new RelayCommand(() => SwitchView(2));
            ShowWaste = new RelayCommand(() => SwitchView(3));
            ShowPriceAndEnergy = new RelayCommand(() => SwitchView(4));
            ShowPower = new RelayCommand(() => SwitchView(5));
            this.SelectionChangedCommand = new RelayCommand<ProducingUnitPowerData>(SelectionChangedAction);
            this.ActivateStackToggled = new RelayCommand<ProducingUnitPowerData>(ActivateStackToggledAction);
            SwitchView(1);
        }

        /// <summary>
        /// Flips Stack on every direct source of the unit, then rebuilds SelectedPowerSources from
        /// the sources currently selected. If none is selected, SelectedPowerSources keeps its old
        /// contents. No change notification is raised here.
        /// </summary>
        private void ActivateStackToggledAction(ProducingUnitPowerData producingUnitPowerData)
        {
            foreach (var sources in producingUnitPowerData.PowerSources)
            {
                sources.Stack = !sources.Stack;
            }

            var selected = new List<ProducingUnitPowerData>(
                producingUnitPowerData
                    .PowerSources
                    .Where(x => x.IsSelected)
                    .ToList());
            if (selected.Count() == 0)
            {
                return;
            }
            producingUnitPowerData.SelectedPowerSources.Clear();
            producingUnitPowerData.SelectedPowerSources.AddRange(selected);
        }

        /// <summary>
        /// The sources to sum are the selected ones, or all sources when none is selected. A node
        /// with a parent, meaning a unit under Total, is summed from its own sources. For Total,
        /// the chosen units are first expanded to their sources, so its figures come from the leaf
        /// level. SelectedPowerSources ends as the chosen sources, or as the node itself when
        /// nothing was picked, so the node's own aggregate is shown.
        /// </summary>
        private void SelectionChangedAction(ProducingUnitPowerData selectionChanged)
        {
            var selected
                = new List<ProducingUnitPowerData>(
                    selectionChanged
                        .PowerSources
                        .Where(x => x.IsSelected)
                        .ToList());

            var noSelection = selected.Count() == 0;
            if (noSelection)
                selected.AddRange(selectionChanged.PowerSources);
            if (selectionChanged.Parent != null)
            {
                CalculateChangedItem(selectionChanged, selected);
                // Removing and reinserting at the same index raises collection-changed events, so
                // bound views refresh the item. This requires the node to be in
                // TotalPowerData.PowerSources; otherwise IndexOf gives -1 and Insert throws.
                var index = TotalPowerData.PowerSources.IndexOf(selectionChanged);
                TotalPowerData.PowerSources.Remove(selectionChanged);
                TotalPowerData.PowerSources.Insert(index, selectionChanged);
            }
            else
            {
                var temp = new List<ProducingUnitPowerData>();
                foreach (var x in selected)
                {
                    temp.AddRange(x.PowerSources);
                }

                CalculateChangedItem(selectionChanged, temp);
            }

            selectionChanged.SelectedPowerSources.Clear();
            selectionChanged.SelectedPowerSources.AddRange(noSelection ? new List<ProducingUnitPowerData>() { selectionChanged } : selected);

            NotifyChanges();
        }

        /// <summary>
        /// Adds watt values that share a timestamp: 100 W and 50.5 W at the same time give 150.5 W.
        /// MaxWatt is the largest sum and LastWatt the last dictionary entry, which is not sorted
        /// by time. Thresholds, kWh, CO2e and cost are plain sums. An empty fromItems gives zero
        /// for all of them.
        /// </summary>
        private void CalculateChangedItem(ProducingUnitPowerData sumItem, List<ProducingUnitPowerData> fromItems)
        {
            var tempList = new Dictionary<DateTime, double>();
            foreach (var itemValue in fromItems)
            {
                foreach (var dataValue in itemValue.WattValues)
                {
                    tempList[dataValue.Time] = tempList.ContainsKey(dataValue.Time) ? tempList[dataValue.Time] + dataValue.Value : dataValue.Value;
                }
            }
            sumItem.MaxWatt = tempList.Count > 0 ? Math.Round(tempList.Values.Max(), 2) : 0;
            sumItem.LastWatt = tempList.Count > 0 ? Math.Round(tempList.Values.Last(), 2) : 0;
            sumItem.WattHourThreshold = fromItems.Sum(x => x.WattHourThreshold);
            sumItem.WattThreshold = fromItems.Sum(x => x.WattThreshold);
            sumItem.TotalkWh = fromItems.Sum(x => x.TotalkWh);
            sumItem.TotalCO2e = fromItems.Sum(x => x.TotalCO2e);
            sumItem.TotalCost = fromItems.Sum(x => x.TotalCost);
        }

        /// <summary>
        /// Totals are reset to zero because LoadTotalDone adds onto them with +=. A new calculator
        /// is resolved for each load and recorded as active. loadTotalDate changes only when a load
        /// finishes, so a Calculate during a running load starts another one, and only the newest
        /// is kept.
        /// </summary>
        public void Calculate()
        {
            if (selectionChangedDate > loadTotalDate)
            {
                ArticleData = new List<ArticleDataCollection>();
                Data = new PowerResults();
                TotalkWh = 0;
                TotalCO2e = 0;
                TotalCost = 0;
                TotalProductionCO2e = 0;
                TotalProductionCost = 0;
                TotalProductionkWh = 0;
                TotalWasteCO2e = 0;
                TotalWasteCost = 0;
                TotalWastekWh = 0;
                TotalPower = 0;
                var calculator = container.Resolve<IPowerCalculator>();
                activeCalculator = calculator;
                IsBusy = true;
                // Arguments are evaluated left to right inside the task, so GetPeriod sets
                // DetailsEnabled before it is read, and the flag passed matches the current range.
                Task.Run(() => calculator.LoadData(selectedStartDate, selectedEndDate, GetPeriod(), DetailsEnabled, LoadTotalDone));
            }
        }

        /// <summary>
        /// Called by the calculator when its data is ready. All work runs through the dispatcher,
        /// so the properties bound to the view change on its thread.
        /// </summary>
        public void LoadTotalDone(IPowerCalculator calculator)
        {
            dispatcherHelper.Invoke(() =>
            {
                // Results of a load that a newer load has replaced are ignored.
                if (!ReferenceEquals(calculator, activeCalculator))
                    return;
                try
                {
                    // Stamped first, so later Calculate calls skip the reload until the next
                    // selection change.
                    loadTotalDate = DateTime.Now;
                    Data = calculator.Data;
                    // One collection gathers the articles of every power source. Articles is
                    // assigned the same growing list on each iteration.
                    var idc = new ArticleDataCollection();
                    var list = new List<ArticleData>();
                    foreach (var powerUnit in calculator.Data.ProducingUnitData)
                    {
                        foreach (var powerData in powerUnit.PowerSources)
                        {
                            list.AddRange(powerData.ArticleData);
                            idc.Articles = list;
                            // Production is total minus waste for each source: 10 kWh total with 2
                            // kWh waste adds 8 kWh to production. Waste is also added onto the
                            // values already in Data and in the owning unit.
                            TotalWasteCO2e += powerData.WasteTotalCO2e;
                            TotalWasteCost += powerData.WasteTotalCost;
                            TotalWastekWh += powerData.WasteTotalkWh;
                            TotalProductionCO2e += powerData.TotalCO2e - powerData.WasteTotalCO2e;
                            TotalProductionCost += powerData.TotalCost - powerData.WasteTotalCost;
                            TotalProductionkWh += (powerData.TotalkWh - powerData.WasteTotalkWh);

                            if (powerData.StopData.Count > 0)
                                Data.TotalStopData.AddRange(powerData.StopData);

                            Data.WasteTotalkWh += powerData.WasteTotalkWh;
                            Data.WasteTotalCO2e += powerData.WasteTotalCO2e;
                            Data.WasteTotalCost += powerData.WasteTotalCost;
                            powerUnit.WasteTotalkWh += powerData.WasteTotalkWh;
                            powerUnit.WasteTotalCost += powerData.WasteTotalCost;
                            powerUnit.WasteTotalCO2e += powerData.WasteTotalCO2e;
                            if (powerData.StopData.Count > 0)
                                powerUnit.StopData.AddRange(powerData.StopData);
                        }
                    }
                    // These += rely on Calculate having reset the totals to zero before the load.
                    TotalCO2e += calculator.Data.TotalCO2e;
                    TotalCost += calculator.Data.TotalCost;
                    TotalkWh += calculator.Data.TotalkWh;
                    CostValues = calculator.Data.CostValues;
                    EmissonValues = calculator.Data.EmissonValues;
                    TotalPower += calculator.Data.TotalMaxWatt;
                    AverageCost = calculator.Data.AverageCost;
                    AverageCO2eFactor = calculator.Data.AverageCO2eFactor;

                    // A fresh Total node is built on each load. Its sources are the producing
                    // units, and each unit gets Total as Parent below, which
                    // SelectionChangedAction uses to tell units from Total.
                    TotalPowerData = new ProducingUnitPowerData();
                    TotalPowerData.Name = "Total";
                    TotalPowerData.PowerSources = new ObservableCollection<ProducingUnitPowerData>(calculator.Data.ProducingUnitData);
                    TotalPowerData.MaxWatt = calculator.Data.TotalMaxWatt;
                    TotalPowerData.LastWatt = calculator.Data.LastWatt;

                    // Watt and hourly kWh series are summed per timestamp across units. The watt
                    // sums are appended in time order; the kWh sums are appended in dictionary
                    // order.
                    var tempWatt = new Dictionary<DateTime, double>();
                    var tempKW = new Dictionary<DateTime, double>();
                    foreach (var x in TotalPowerData.PowerSources)
                    {
                        // Each unit takes the status intervals of its first source, or null when
                        // it has no sources.
                        x.ProductionStatusIntervals = x.PowerSources.FirstOrDefault()?.ProductionStatusIntervals;
                        foreach (var y in x.WattValues)
                        {
                            if (tempWatt.ContainsKey(y.Time))
                            {
                                tempWatt[y.Time] += y.Value;
                            }
                            else
                            {
                                tempWatt[y.Time] = y.Value;
                            }
                        }

                        foreach (var y in x.KiloWattHourValuesPerHour)
                        {
                            if (tempKW.ContainsKey(y.Time))
                            {
                                tempKW[y.Time] += y.Value;
                            }
                            else
                            {
                                tempKW[y.Time] = y.Value;
                            }
                        }
                        
                        x.Parent = TotalPowerData;
                    }

                    foreach (var item in tempWatt.OrderBy(x => x.Key))
                    {
                        TotalPowerData.WattValues.Add(new DataLogValue(item.Key, item.Value));
                    }

                    foreach (var item in tempKW)
                    {
                        TotalPowerData.KiloWattHourValuesPerHour.Add(new DataLogValue(item.Key, item.Value));
                    }

                    // The initial selection follows the same rule as SelectionChangedAction: the
                    // selected units, or Total itself when none is selected.
                    var selected = new List<ProducingUnitPowerData>(
                       TotalPowerData
                           .PowerSources
                           .Where(x => x.IsSelected)
                           .ToList());
                    if (selected.Count() == 0)
                    {
                        selected.Add(TotalPowerData);
                    }

                    TotalPowerData.SelectedPowerSources = new RangeObservableCollection<ProducingUnitPowerData>();
                    TotalPowerData.SelectedPowerSources.AddRange(selected);

                    // The same rule is applied to each unit and its own sources.
                    foreach (var x in calculator.Data.ProducingUnitData)
                    {
                        var selected2
                            = new List<ProducingUnitPowerData>(
                                x
                                    .PowerSources
                                    .Where(y => y.IsSelected)
                                    .ToList());

                        if (selected2.Count() == 0)
                        {
                            selected2.Add(x);
                        }

                        x.SelectedPowerSources = new RangeObservableCollection<ProducingUnitPowerData>();
                        x.SelectedPowerSources.AddRange(selected2);
                    }

                    idc.ProductionTotalCost = calculator.Data.ProductionTotalCost;
                    idc.ProductionTotalkWh = calculator.Data.ProductionTotalkWh;
                    idc.ProductionTotalCO2e = calculator.Data.ProductionTotalCO2e;

                    ArticleData.Add(idc);

                    // Recomputes Total's MaxWatt, LastWatt and totals from the leaf sources,
                    // replacing the values copied from calculator data above.
                    // SelectionChangedAction already calls NotifyChanges.
                    SelectionChangedAction(TotalPowerData);
                    NotifyChanges();
                }
                finally
                {
                    // busyCount stays at zero in this class, so IsBusy is cleared after each load
                    // that is not dropped, even when aggregation throws. Dropped stale results
                    // return before this block.
                    if (busyCount > 0)
                        busyCount--;
                    if (busyCount == 0)
                        IsBusy = false;
                }
            });
        }

        /// <summary>
        /// Raises change notifications for every result property the view binds to. "PowerSources"
        /// is raised by name on this view model.
        /// </summary>
        private void NotifyChanges()
        {
            NotifyPropertyChanged(nameof(TotalCO2e));
            NotifyPropertyChanged(nameof(TotalCost));

            NotifyPropertyChanged(nameof(TotalProductionCO2e));
            NotifyPropertyChanged(nameof(TotalProductionCost));

            NotifyPropertyChanged(nameof(TotalWasteCO2e));
            NotifyPropertyChanged(nameof(TotalWasteCost));

            NotifyPropertyChanged(nameof(AverageCost));
            NotifyPropertyChanged(nameof(AverageCO2eFactor));
            NotifyPropertyChanged(nameof(CostValues));
            NotifyPropertyChanged(nameof(EmissonValues));
            NotifyPropertyChanged(nameof(TotalPower));

            NotifyPropertyChanged(nameof(Data));
            NotifyPropertyChanged(nameof(ArticleData));
            NotifyPropertyChanged(nameof(TotalWastekWh));
            NotifyPropertyChanged(nameof(TotalProductionkWh));
            NotifyPropertyChanged(nameof(TotalkWh));
            NotifyPropertyChanged(nameof(TotalPowerData));

            NotifyPropertyChanged("PowerSources");
        }

        /// <summary>
        /// Cases 1 to 5 make exactly one visibility flag true. Any other number stores the view but
        /// leaves the flags unchanged. Calculate runs in every case but reloads only after a new
        /// selection.
        /// </summary>
        private void SwitchView(int view)
        {
            this.view = view;
            switch (view)
            {
                case 1:
                    TotalsVisible = true;
                    ProductionVisible = false;
                    WasteVisible = false;
                    PriceAndEnergyVisible = false;
                    PowerVisible = false;
                    break;
                case 2:
                    TotalsVisible = false;
                    ProductionVisible = true;
                    WasteVisible = false;
                    PriceAndEnergyVisible = false;
                    PowerVisible = false;
                    break;
                case 3:
                    TotalsVisible = false;
                    ProductionVisible = false;
                    WasteVisible = true;
                    PriceAndEnergyVisible = false;
                    PowerVisible = false;
                    break;
                case 4:
                    TotalsVisible = false;
                    ProductionVisible = false;
                    WasteVisible = false;
                    PriceAndEnergyVisible = true;
                    PowerVisible = false;
                    break;
                case 5:
                    TotalsVisible = false;
                    ProductionVisible = false;
                    WasteVisible = false;
                    PriceAndEnergyVisible = false;
                    PowerVisible = true;
                    break;
            }

            Calculate();
        }

        /// <summary>
        /// With details enabled the effect is removed; with details disabled the shared blur is
        /// applied.
        /// </summary>
        private void SetStatus(bool value)
        {
            DetailsEnabled = value;
            DetailsDisabledEffect = value ? null : blur;
        }

        /// <summary>
        /// The grouping length in minutes is the range in whole days, rounded up and capped at 60.
        /// A one-day range gives 1 minute, 7.5 days gives 8 minutes and also disables details, and
        /// 90 days gives 60 minutes. As a side effect it updates the details status.
        /// </summary>
        private TimeSpan GetPeriod()
        {
            TimeSpan timespan = selectedEndDate - selectedStartDate;
            SetStatus(timespan <= MaxDetailInterval);
            return TimeSpan.FromMinutes(Math.Min(Math.Ceiling(timespan.TotalDays), 60));
        }

        /// <summary>
        /// The first change in a burst stamps the time and sets the flag. A pool task then sleeps
        /// about 10 ms, and the dispatcher runs Calculate and clears the flag. Changes made during
        /// that wait only update the fields, which Calculate reads when it runs.
        /// </summary>
        private void SendSelectionChangedEvent()
        {
            if (!aboutToSendEvent)
            {
                selectionChangedDate = DateTime.Now;
                aboutToSendEvent = true;
                Task.Factory.StartNew(() => Thread.Sleep(10)).ContinueWith(
                    x => dispatcherHelper.Invoke(() =>
                    {
                        Calculate();
                        aboutToSendEvent = false;
                    }
                    )
                );
            }
        }
    }
}
