/*
 * Backs a wizard step for editing a flat list of scrap reasons, capped at MaximumScrapReasons.
 * WakingUp loads the reasons of a single schedule without child schedules into
 * ScrapReasonContainers, or forces the advanced UI when the data does not fit that shape. The add
 * and remove commands change the list, and removing a container disables its stored reason at
 * once. GoingToSleep writes named containers back as new or updated reasons and disables stored
 * reasons whose name was cleared. OnNotifyPropertyChanged builds the advanced view model lazily
 * from a stored page item.
 */
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.Model.Wizard;
using Microsoft.Practices.Unity;
using Module.WPFUI.Framework.Services;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    /// <summary>
    /// Scrap reason step viewmodel
    /// </summary>
    public class ScrapReasonStepViewModel : WizardStepViewModelBase
    {
        private readonly IDataModel model;
        /// <summary>
        /// Hides the base class member so this class logs through the logger it was given.
        /// </summary>
        private readonly new ILog log;
        private readonly IViewModelService viewModelService;

        public RelayCommand AddScrapReasonContainerCommand { get; set; }
        public RelayCommand<ScrapReasonContainer> RemoveScrapReasonContainerCommand { get; set; }
        public RelayCommand<string> SelectedReasonCommand { get; set; }
        public int MaximumScrapReasons { get; } = 12;
        public ObservableCollection<ScrapReasonContainer> ScrapReasonContainers { get; set; } = new ObservableCollection<ScrapReasonContainer>();

        public ScrapReasonStepViewModel(IUnityContainer container, IDataModel model, ILog log, IViewModelService viewModelService)
            : base(container)
        {
            this.viewModelService = viewModelService;
            this.model = model;
            this.log = log;
            AdvancedUIAvailable = true;
            AddScrapReasonContainerCommand = new RelayCommand(AddScrapReasonContainer);
            RemoveScrapReasonContainerCommand = new RelayCommand<ScrapReasonContainer>(RemoveScrapReasonContainer);
        }

        /// <summary>
        /// Subscribed only on containers created by the add command, so edits to them re-run
        /// validation.
        /// </summary>
        private void Sr_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ValidateConfiguration();
        }

        public bool ScrapReasonLimitReached
        {
            get { return ScrapReasonContainers.Count >= MaximumScrapReasons; }
        }

        /// <summary>
        /// Ignores the request once the cap is reached. With 11 containers a 12th is added and
        /// ScrapReasonLimitReached becomes true, which blocks any further adds.
        /// </summary>
        private void AddScrapReasonContainer()
        {
            if (ScrapReasonContainers.Count < MaximumScrapReasons)
            {
                var sr = new ScrapReasonContainer()
                {
                    Name = "",
                    Color = Colors.Blue
                };
                sr.PropertyChanged += Sr_PropertyChanged;
                ScrapReasonContainers.Add(sr);
            }
            // Raised even when nothing was added, so bindings always re-read the limit state.
            NotifyPropertyChanged(nameof(ScrapReasonLimitReached));
        }

        private void RemoveScrapReasonContainer(ScrapReasonContainer container)
        {
            // Unhooked first so a removed container no longer triggers validation.
            container.PropertyChanged -= Sr_PropertyChanged;
            ScrapReasonContainers.Remove(container);
            // A container backed by a stored reason is disabled and saved, not deleted. A
            // container never saved is simply dropped.
            if(container.ScrapReason != null)
            {
                container.ScrapReason.Disabled = true;
                model.Save(container.ScrapReason);
            }
            NotifyPropertyChanged(nameof(ScrapReasonLimitReached));
        }

        protected override void OnNotifyPropertyChanged()
        {
            // Built only once, from a stored item looked up by a fixed identifier. Its dynamic
            // URL, PageType, ViewContent and ID are copied into a PageMenuItem.
            if (AdvancedViewModel == null)
            {
                dynamic div = model.GetItem(new System.Guid("9a7a2a8d-876e-444a-9578-0ce52f4575b4"));
                Framework.UI.Model.PageMenuItem item = new Framework.UI.Model.PageMenuItem()
                {
                    URL = div.URL,
                    ViewType = (Framework.UI.Model.PageType)div.PageType,
                    ViewContent = div.ViewContent,
                    ID = div.ID
                };
                AdvancedViewModel = viewModelService.GetViewModelFromPage(item);
            }
            base.OnNotifyPropertyChanged();
        }

       

        protected override void WakingUp()
        {
            // Cleared first so that waking the step again does not duplicate the containers.
            ScrapReasonContainers.Clear();
            PopulateScrapReasonContainers();
            base.WakingUp();
        }

        private void PopulateScrapReasonContainers()
        {
            var schedule = model.GetItems(DataRepositoryShared.RSEntityTypes.RSScrapReasonSchedule).Cast<dynamic>();
            // The simple list is used only for exactly one schedule with no child schedules and
            // fewer reasons than the cap. For example, 11 reasons load, while 12 reasons, zero
            // schedules or two schedules fall through to the advanced UI.
            if (schedule.Count() == 1 && schedule.First().ScrapReasonScheduleChilds.Count == 0 && schedule.First().ScrapReasons.Count < MaximumScrapReasons)
            {
                var scrapReasonContainers = new List<ScrapReasonContainer>();
                foreach (var reason in schedule.First().ScrapReasons)
                    scrapReasonContainers.Add(new ScrapReasonContainer(reason));
                ScrapReasonContainers.AddRange(scrapReasonContainers);
            }
            else
            {
                // Enabled and forced together, so the user cannot switch back to the simple list
                // for data it cannot represent.
                AdvancedUIEnabled = true;
                AdvancedUIForced = true;
            }
        }

        protected override void GoingToSleep()
        {
            // Stays null unless no schedule exists or exactly one schedule without children
            // exists. Only then are the containers written back.
            dynamic _SRSchedule = null;
            var schedules = model.GetItems(DataRepositoryShared.RSEntityTypes.RSScrapReasonSchedule).Cast<dynamic>();
            // If there is no scrap reason schedule then first create it with the name "Default folder"
            if (!schedules.Any())
            {
                _SRSchedule = model.CreateNew(DataRepositoryShared.RSEntityTypes.RSScrapReasonSchedule);
                _SRSchedule.Name = "Default folder";
                model.Save(_SRSchedule);
            }
            else if (schedules.Count() == 1 && schedules.First().ScrapReasonScheduleChilds.Count == 0)
            {
                _SRSchedule = schedules.First();
            }

            if(_SRSchedule != null)
            {
                // Each container has a blank name or a name. A blank name with a stored reason
                // disables that reason, and a blank name without one is skipped.
                foreach (var sr in ScrapReasonContainers)
                {
                    if(!string.IsNullOrEmpty(sr.Name))
                    {
                        //New reason!
                        if(sr.ScrapReason == null)
                        {
                            dynamic reason = model.CreateNew(DataRepositoryShared.RSEntityTypes.RSScrapReason);
                            reason.ReasonName = sr.Name;
                            reason.Color = sr.Color;
                            // Links the new reason to the chosen schedule before it is saved.
                            reason.ScrapReasonSchedule.Add(_SRSchedule);
                            // Kept on the container so the next save updates this reason instead
                            // of creating another one.
                            sr.ScrapReason = reason;
                        }
                        //Just update
                        else
                        {
                            // The name and color are copied back for an existing reason.
                            sr.ScrapReason.ReasonName = sr.Name;
                            sr.ScrapReason.Color = sr.Color;
                        }
                        model.Save(sr.ScrapReason);
                    }
                    else
                    {
                        if(sr.ScrapReason != null)
                        {
                            sr.ScrapReason.Disabled = true;
                            model.Save(sr.ScrapReason);
                        }
                    }
                }
            }
            else
            {
                // Reached when there are several schedules or a schedule with children. The edits
                // in the list are then not persisted.
                log.Information("Could not save reasons as the current configuration is to advanced.", "ScrapReasonStep");
            }
            // Called after the saves so the base step goes to sleep with the data already stored.
            base.GoingToSleep();
        }
    }
}
