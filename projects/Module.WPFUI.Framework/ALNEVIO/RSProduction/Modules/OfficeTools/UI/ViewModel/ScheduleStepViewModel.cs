/*
 * A wizard step where the user picks a shift pattern (24 hours, day shift, two shifts or three
 * shifts), shift start and end times and week days, and turns that choice into a schedule template
 * in the data model. The constructor builds the day list and the four options, then calls
 * LoadCurrentSettings. If schedule templates already exist, that method forces the advanced UI on;
 * otherwise it preselects the first option and every day. WakingUp reloads those settings and
 * subscribes to the days, so each day change re-runs validation. GoingToSleep saves the template
 * only in basic mode and only when IsConfigured passes, then unsubscribes.
 */
using Microsoft.Practices.Unity;
using Module.WPFUI.Framework.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using DataRepositoryShared;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Services;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Utils.Time;
using Library.Logic;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class ScheduleStepViewModel : WizardStepViewModelBase
    {
        #region Properties and Fields

        public override string BasicUIUnavailableInformation =>
            "WIZARD_SCHEDULESTEP_ONLY_ADVANCED_AVAILABLE";

        /// <summary>
        /// Filled once in the constructor in the order 24 hours, day, two, three;
        /// LoadCurrentSettings takes First() as the default, so reordering changes the preselected
        /// pattern.
        /// </summary>
        public List<ShiftTypeOption> ShiftTypeOptions { get; } = new List<ShiftTypeOption>();
        /// <summary>
        /// One entry per weekday; IsSelected decides which days receive shifts on save and whether
        /// IsConfigured finds any day chosen.
        /// </summary>
        public List<DayContainer> Days { get; } = new List<DayContainer>();

        /// <summary>
        /// Bound to SelectedShiftTypeOptionChanged, which presets the times; the
        /// SelectedShiftTypeOption setter itself never touches the times, so defaults appear only
        /// when this command runs.
        /// </summary>
        public RelayCommand<ShiftTypeOption> SelectedShiftTypeOptionChangedCommand { get; }

        private readonly IDataModel model;
        private readonly IEnvironment environment;
        private readonly IUnityContainer container;
        private readonly IConfigService configService;
        private readonly IViewModelService viewModelService;

        private ShiftTypeOption selectedShiftTypeOption;

        /// <summary>
        /// The four visibility flags are derived from this value, so the setter raises their change
        /// notifications too. Assigning the option that is already selected does nothing, not even
        /// validation.
        /// </summary>
        public ShiftTypeOption SelectedShiftTypeOption
        {
            get { return selectedShiftTypeOption; }
            set
            {
                if (selectedShiftTypeOption != value)
                {
                    selectedShiftTypeOption = value;
                    NotifyPropertyChanged("SelectedShiftTypeOption");
                    NotifyPropertyChanged("TwentyFourHourVisible");
                    NotifyPropertyChanged("DayShiftVisible");
                    NotifyPropertyChanged("TwoShiftVisible");
                    NotifyPropertyChanged("ThreeShiftVisible");

                    ValidateConfiguration();
                }
            }
        }

        /// <summary>
        /// With no option selected the null-conditional yields null, which never equals an enum
        /// value, so all four flags are false.
        /// </summary>
        public bool TwentyFourHourVisible
        {
            get { return SelectedShiftTypeOption?.ShiftType == ShiftType.TwentyFourHour; }
        }

        public bool DayShiftVisible
        {
            get { return SelectedShiftTypeOption?.ShiftType == ShiftType.DayShift; }
        }

        public bool TwoShiftVisible
        {
            get { return SelectedShiftTypeOption?.ShiftType == ShiftType.TwoShift; }
        }

        public bool ThreeShiftVisible
        {
            get { return SelectedShiftTypeOption?.ShiftType == ShiftType.ThreeShift; }
        }

        /// <summary>
        /// Times are offsets from midnight. The first pair is used by the day, two-shift and
        /// three-shift patterns, the second by two and three shifts, the third only by three
        /// shifts. Unlike SelectedShiftTypeOption, each time setter validates and notifies even
        /// when the value is unchanged.
        /// </summary>
        private TimeSpan firstSelectedStartTime;

        public TimeSpan FirstSelectedStartTime
        {
            get { return firstSelectedStartTime; }
            set
            {
                firstSelectedStartTime = value;
                ValidateConfiguration();
                NotifyPropertyChanged("FirstSelectedStartTime");
            }
        }

        private TimeSpan secondSelectedStartTime;

        public TimeSpan SecondSelectedStartTime
        {
            get { return secondSelectedStartTime; }
            set
            {
                secondSelectedStartTime = value;
                ValidateConfiguration();
                NotifyPropertyChanged("SecondSelectedStartTime");
            }
        }

        private TimeSpan thirdSelectedStartTime;

        public TimeSpan ThirdSelectedStartTime
        {
            get { return thirdSelectedStartTime; }
            set
            {
                thirdSelectedStartTime = value;
                ValidateConfiguration();
                NotifyPropertyChanged("ThirdSelectedStartTime");
            }
        }

        private TimeSpan firstSelectedEndTime;

        public TimeSpan FirstSelectedEndTime
        {
            get { return firstSelectedEndTime; }
            set
            {
                firstSelectedEndTime = value;
                ValidateConfiguration();
                NotifyPropertyChanged("FirstSelectedEndTime");
            }
        }

        private TimeSpan secondSelectedEndTime;

        public TimeSpan SecondSelectedEndTime
        {
            get { return secondSelectedEndTime; }
            set
            {
                secondSelectedEndTime = value;
                ValidateConfiguration();
                NotifyPropertyChanged("SecondSelectedEndTime");
            }
        }

        private TimeSpan thirdSelectedEndTime;

        public TimeSpan ThirdSelectedEndTime
        {
            get { return thirdSelectedEndTime; }
            set
            {
                thirdSelectedEndTime = value;
                ValidateConfiguration();
                NotifyPropertyChanged("ThirdSelectedEndTime");
            }
        }

        #endregion Properties and Fields

        #region Constructors and Destructors

        /// <summary>
        /// Days and ShiftTypeOptions must be filled before LoadCurrentSettings runs, because it
        /// reads ShiftTypeOptions.First() and sets IsSelected on every day.
        /// </summary>
        public ScheduleStepViewModel(IUnityContainer container, IDataModel model, IEnvironment environment,
            IConfigService configService, IViewModelService viewModelService) : base(container)
        {
            this.model = model;
            this.environment = environment;
            this.container = container;
            this.configService = configService;
            this.viewModelService = viewModelService;
            SelectedShiftTypeOptionChangedCommand =
                new RelayCommand<ShiftTypeOption>(SelectedShiftTypeOptionChanged);

            // Only marks the advanced UI as offered; LoadCurrentSettings decides whether it is
            // forced, and OnAdvancedUIToggled builds it.
            AdvancedUIAvailable = true;

            // Days follow the order GetDaysOrdered returns for the current culture and start
            // unselected. No change handler is attached here, so setting IsSelected during
            // construction does not trigger DayC_PropertyChanged.
            IList<DayOfWeek> allDaysM = DateTimeExtensions.GetDaysOrdered(CultureInfo.CurrentCulture);

            foreach (DayOfWeek day in allDaysM)
            {
                var dayContainer = new DayContainer
                {
                    Day = day,
                    IsSelected = false
                };

                Days.Add(dayContainer);
            }

            // The trailing numbers 0 to 3 match each option's position in the list.
            ShiftTypeOptions.Add(new ShiftTypeOption(
                environment.GetLanguageString("WIZARD_SCHEDULESTEP_TWENTYFOUR_SHIFT"), ShiftType.TwentyFourHour, 0));
            ShiftTypeOptions.Add(new ShiftTypeOption(
                environment.GetLanguageString("WIZARD_SCHEDULESTEP_DAY_SHIFT"), ShiftType.DayShift, 1));
            ShiftTypeOptions.Add(new ShiftTypeOption(
                environment.GetLanguageString("WIZARD_SCHEDULESTEP_TWO_SHIFT"), ShiftType.TwoShift, 2));
            ShiftTypeOptions.Add(new ShiftTypeOption(
                environment.GetLanguageString("WIZARD_SCHEDULESTEP_THREE_SHIFT"), ShiftType.ThreeShift, 3));

            LoadCurrentSettings();
        }

        /// <summary>
        /// Each assignment goes through a property setter, so validation runs once per time set.
        /// The 24-hour case leaves the times untouched because saving uses a fixed 00:00–24:00.
        /// Three shifts preset 06–14, 14–22 and 22–06; the last one wraps past midnight, which
        /// IsConfigured accepts because for this pattern it only rejects zero-length shifts.
        /// </summary>
        private void SelectedShiftTypeOptionChanged(ShiftTypeOption obj)
        {
            switch (obj.ShiftType)
            {
                case ShiftType.TwentyFourHour:
                    break;

                case ShiftType.DayShift:
                    FirstSelectedStartTime = new TimeSpan(7, 00, 00);
                    FirstSelectedEndTime = new TimeSpan(16, 00, 00);
                    break;

                case ShiftType.TwoShift:
                    FirstSelectedStartTime = new TimeSpan(06, 00, 00);
                    FirstSelectedEndTime = new TimeSpan(14, 00, 00);
                    SecondSelectedStartTime = new TimeSpan(14, 00, 00);
                    SecondSelectedEndTime = new TimeSpan(22, 00, 00);
                    break;

                case ShiftType.ThreeShift:
                    FirstSelectedStartTime = new TimeSpan(06, 00, 00);
                    FirstSelectedEndTime = new TimeSpan(14, 00, 00);
                    SecondSelectedStartTime = new TimeSpan(14, 00, 00);
                    SecondSelectedEndTime = new TimeSpan(22, 00, 00);
                    ThirdSelectedStartTime = new TimeSpan(22, 00, 00);
                    ThirdSelectedEndTime = new TimeSpan(06, 00, 00);
                    break;
            }
        }

        #endregion Constructors and Destructors

        #region Methods

        /// <summary>
        /// Attached to every day in WakingUp, so any property change on a day, such as ticking
        /// IsSelected, re-runs validation.
        /// </summary>
        private void DayC_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ValidateConfiguration();
        }

        /// <summary>
        /// Any existing schedule template means this step must not build one in basic mode. Forcing
        /// and enabling the advanced UI makes GoingToSleep skip SaveScheduleSettingsToModel, and
        /// the selection and days are left as they are.
        /// </summary>
        private void LoadCurrentSettings()
        {
            IList<IRSProxyItem> entries = model.GetItems(RSEntityTypes.RSScheduleTemplate, true);
            if (entries.Any())
            {
                // if schedule settings already exist, Advanced UI needs to be forced
                AdvancedUIForced = true;
                AdvancedUIEnabled = true;
            }
            else
            {
                if (entries.Count == 0)
                {
                    // The setter updates visibility and validates. The times are not preset
                    // because the command is not invoked, but the first option is the 24-hour
                    // pattern, which ignores them.
                    SelectedShiftTypeOption = ShiftTypeOptions.First();
                    // select all days
                    foreach (DayContainer day in Days)
                    {
                        day.IsSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Creates one template named after the option's display text and adds shifts only for
        /// selected days, so a day left unticked gets no shifts. If no option is selected, nothing
        /// is created or changed.
        /// </summary>
        private void SaveScheduleSettingsToModel()
        {
            if (SelectedShiftTypeOption != null)
            {
                var scheduleService = new ScheduleService(model);
                dynamic template =
                    scheduleService.CreateScheduleTemplate(SelectedShiftTypeOption.Name, DayOfWeek.Monday, 7);

                // create schedule template from settings
                foreach (DayContainer day in Days)
                {
                    if (day.IsSelected)
                    {
                        switch (SelectedShiftTypeOption.ShiftType)
                        {
                            case ShiftType.TwentyFourHour:
                                // The 24-hour pattern always spans 00:00 to 24:00 with the label
                                // "24h", whatever the time properties hold.
                                scheduleService.AddShiftTemplateToScheduleTemplate(template, day.Day,
                                    new TimeSpan(), new TimeSpan(24, 0, 0), "24h");
                                break;

                            case ShiftType.DayShift:
                                scheduleService.AddShiftTemplateToScheduleTemplate(template, day.Day, FirstSelectedStartTime,
                                    FirstSelectedEndTime, environment.GetLanguageString("WIZARD_SCHEDULESTEP_DAY_SHIFT"));
                                break;

                            case ShiftType.TwoShift:
                                // Shift names are the localized shift word plus " 1", " 2" or "
                                // 3", so the shifts on one day are told apart by number.
                                scheduleService.AddShiftTemplateToScheduleTemplate(template, day.Day, FirstSelectedStartTime,
                                    FirstSelectedEndTime, environment.GetLanguageString("OT_SCHEDULEMANAGER_SHIFT") +
                                                          " 1");
                                scheduleService.AddShiftTemplateToScheduleTemplate(template, day.Day, SecondSelectedStartTime,
                                    SecondSelectedEndTime, environment.GetLanguageString("OT_SCHEDULEMANAGER_SHIFT") +
                                                           " 2");
                                break;

                            case ShiftType.ThreeShift:
                                scheduleService.AddShiftTemplateToScheduleTemplate(template, day.Day, FirstSelectedStartTime,
                                    FirstSelectedEndTime, environment.GetLanguageString("OT_SCHEDULEMANAGER_SHIFT") +
                                                          " 1");
                                scheduleService.AddShiftTemplateToScheduleTemplate(template, day.Day, SecondSelectedStartTime,
                                    SecondSelectedEndTime, environment.GetLanguageString("OT_SCHEDULEMANAGER_SHIFT") +
                                                           " 2");
                                scheduleService.AddShiftTemplateToScheduleTemplate(template, day.Day, ThirdSelectedStartTime,
                                    ThirdSelectedEndTime, environment.GetLanguageString("OT_SCHEDULEMANAGER_SHIFT") +
                                                          " 3");
                                break;
                        }

                    }
                }

                // set created schedule as factory schedule
                scheduleService.SetDefaultFactorySchedule(template);
            }
        }

        /// <summary>
        /// The advanced view model is built only on the first toggle and reused afterwards. A page
        /// item is loaded by a fixed ID, its URL, page type, content and ID are copied into a
        /// PageMenuItem, the view model service resolves the view model, and the view is given a
        /// fixed height. The base class then performs the toggle itself.
        /// </summary>
        protected override void OnAdvancedUIToggled()
        {
            if (AdvancedViewModel == null)
            {
                dynamic page = model.GetItem(new Guid("{9d3d9650-571a-41ed-9908-cb925cfb3910}"));
                var pageMenuItem = new PageMenuItem()
                {
                    URL = page.URL,
                    ViewType = (PageType)page.PageType,
                    ViewContent = page.ViewContent,
                    ID = page.ID
                };
                AdvancedViewModel = viewModelService.GetViewModelFromPage(pageMenuItem);
                (AdvancedViewModel.View as FrameworkElement).Height = 1500;
            }
            base.OnAdvancedUIToggled();
        }

        /// <summary>
        /// Settings are reloaded on every activation, so templates created since the last visit
        /// force the advanced UI. Day handlers are attached only after loading, so selecting every
        /// day in LoadCurrentSettings does not fire one validation per day.
        /// </summary>
        protected override void WakingUp()
        {
            LoadCurrentSettings();
            foreach (DayContainer day in Days)
            {
                day.PropertyChanged += DayC_PropertyChanged;
            }
            base.WakingUp();
        }

        /// <summary>
        /// Saves only when the advanced UI is neither forced nor enabled and IsConfigured passes.
        /// The handlers are then removed to mirror WakingUp, so repeated wake and sleep cycles do
        /// not stack handlers on the days.
        /// </summary>
        protected override void GoingToSleep()
        {
            if (!AdvancedUIForced && !AdvancedUIEnabled)
            {
                if (IsConfigured())
                {
                    SaveScheduleSettingsToModel();
                }
            }

            foreach (DayContainer day in Days)
            {
                day.PropertyChanged -= DayC_PropertyChanged;
            }

            base.GoingToSleep();
        }

        /// <summary>
        /// Removes the day handlers again, so disposing while the step is awake leaves no handler
        /// attached to the days.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            foreach (DayContainer day in Days)
            {
                day.PropertyChanged -= DayC_PropertyChanged;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The config service first runs SchedulingExistsValidator; if every result is valid, which
        /// includes an empty result, the step counts as configured whatever the inputs are.
        /// Otherwise at least one day must be selected and each shift the pattern uses must have a
        /// non-zero length. With no option selected the result is false.
        /// </summary>
        public override bool IsConfigured()
        {
            var test = configService.ValidateConfiguration(
                new SchedulingExistsValidator(model,environment)
            );
            bool isConfigured = test.All(x => x.IsValid);

            if (isConfigured)
            {
                return isConfigured;
            }

            if (SelectedShiftTypeOption != null)
            {
                switch (SelectedShiftTypeOption.ShiftType)
                {
                    case ShiftType.TwentyFourHour:
                        return Days.Any(x => x.IsSelected);

                    case ShiftType.DayShift:
                        if (Days.Any(x => x.IsSelected))
                        {
                            // A non-zero difference means start and end differ. The day shift also
                            // needs start before end: 07:00–16:00 passes, but 16:00–07:00 fails,
                            // while the two-shift and three-shift patterns accept such overnight
                            // ranges.
                            if ((FirstSelectedStartTime - FirstSelectedEndTime).TotalSeconds != 0)
                            {
                                return FirstSelectedStartTime < FirstSelectedEndTime;
                            }
                        }
                        return false;

                    case ShiftType.TwoShift:
                        if (Days.Any(x => x.IsSelected))
                        {
                            if ((FirstSelectedStartTime - FirstSelectedEndTime).TotalSeconds != 0)
                            {
                                if ((SecondSelectedStartTime - SecondSelectedEndTime).TotalSeconds != 0)
                                {
                                    return true;
                                }
                            }
                        }
                        return false;

                    case ShiftType.ThreeShift:
                        if (Days.Any(x => x.IsSelected))
                        {
                            if ((FirstSelectedStartTime - FirstSelectedEndTime).TotalSeconds != 0)
                            {
                                if ((SecondSelectedStartTime - SecondSelectedEndTime).TotalSeconds != 0)
                                {
                                    if ((ThirdSelectedStartTime - ThirdSelectedEndTime).TotalSeconds != 0)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                        return false;
                }
            }
            return isConfigured;
        }

        #endregion Methods
    }
}
