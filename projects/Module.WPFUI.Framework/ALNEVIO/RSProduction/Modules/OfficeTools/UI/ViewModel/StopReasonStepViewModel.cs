/*
 * Lets a wizard step edit stop reasons as a flat list of named, coloured containers, backed by one
 * stop reason schedule in the data model. On waking, it reads the schedules and forces the
 * advanced UI unless there is exactly one schedule that has no child schedules and fewer reasons
 * than the limit. It then loads that schedule's reasons into containers. Going to sleep or
 * switching to the advanced UI writes the containers back as new, updated or disabled reasons.
 * Switching back to the simple UI reloads them from the model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.Model.Wizard;
using Microsoft.Practices.Unity;
using Module.WPFUI.Framework.Services;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class StopReasonStepViewModel : WizardStepViewModelBase
    {
        private readonly IDataModel model;
        private readonly ILog log;
        private readonly IViewModelService viewModelService;
        public StopReasonStepViewModel(IUnityContainer container, IDataModel model, ILog log, IViewModelService viewModelService)
            : base(container)
        {
            this.viewModelService = viewModelService;
            this.model = model;
            this.log = log;
            // Only offers the advanced view here; WakingUp decides whether it is forced.
            this.AdvancedUIAvailable = true;
            this.random = new Random();

            this.AddStopReasonContainerCommand = new GalaSoft.MvvmLight.Command.RelayCommand(this.AddStopReasonContainer);
            this.RemoveStopReasonContainerCommand = new GalaSoft.MvvmLight.Command.RelayCommand<StopReasonContainer>(this.RemoveStopReasonContainer);
        }

        /// <summary>
        /// Attached to each container made in AddStopReasonContainer and detached in
        /// RemoveStopReasonContainer, so any edit to such a container reruns step validation.
        /// </summary>
        private void Sr_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.ValidateConfiguration();
        }

        public ObservableCollection<StopReasonContainer> StopReasonContainers { get; set; } = new ObservableCollection<StopReasonContainer>();

        public GalaSoft.MvvmLight.Command.RelayCommand AddStopReasonContainerCommand { get; set; }
        public GalaSoft.MvvmLight.Command.RelayCommand<StopReasonContainer> RemoveStopReasonContainerCommand { get; set; }
        public GalaSoft.MvvmLight.Command.RelayCommand<string> SelectedReasonCommand { get; set; }

        /// <summary>
        /// Caps the simple list at 12 entries; WakingUp also uses this cap to force the advanced UI
        /// when the stored schedule already holds that many reasons.
        /// </summary>
        public int MaximumStopReasons { get; } = 12;

        /// <summary>
        /// Changes to the collection do not raise this property, so add, remove and populate each
        /// notify it by name; for example, 12 containers make it true.
        /// </summary>
        public bool StopReasonLimitReached
        {
            get
            {
                return this.StopReasonContainers.Count >= this.MaximumStopReasons;
            }
        }

        private Random random;

        private System.Windows.Media.Color GetRandomColor()
        {
            // Next(0, 5) yields 0 to 4, so the value 4 lands on the default branch and each of the
            // five colours is equally likely.
            switch (this.random.Next(0, 5))
            {
                case 0:
                    return (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#2A5B0B");
                case 1:
                    return (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#296639");
                case 2:
                    return (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#0C6E54");
                case 3:
                    return (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#2E3576");
                default:
                    return (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#113F6A");
            }
        }

        private void AddStopReasonContainer()
        {
            // At the limit nothing is added, but the notification below still runs so the view
            // reflects the cap.
            if (this.StopReasonContainers.Count < this.MaximumStopReasons)
            {
                // Starts with an empty name, which GenerateDataFromContainers skips until the user
                // types one.
                StopReasonContainer sr = new StopReasonContainer() { Name = "", Color = this.GetRandomColor() };
                sr.PropertyChanged += this.Sr_PropertyChanged;
                this.StopReasonContainers.Add(sr);
            }
            this.NotifyPropertyChanged("StopReasonLimitReached");
        }

        private void RemoveStopReasonContainer(StopReasonContainer container)
        {
            container.PropertyChanged -= this.Sr_PropertyChanged;
            this.StopReasonContainers.Remove(container);
            // A container loaded from or already saved to the model is disabled and saved at once
            // rather than deleted; an unsaved container simply disappears.
            if (container.StopReason != null)
            {
                container.StopReason.Disabled = true;
                this.model.Save(container.StopReason);
            }

            this.NotifyPropertyChanged("StopReasonLimitReached");
        }

        protected override void OnNotifyPropertyChanged()
        {
            // Builds the advanced view model only once, from a fixed model item whose fields are
            // copied into a PageMenuItem for the view model service.
            if (this.AdvancedViewModel == null)
            {
                dynamic temp = this.model.GetItem(new Guid("{9A7A2A8D-876E-444A-9578-0CE52F4575B4}"));
                PageMenuItem item = new PageMenuItem()
                {
                    URL = temp.URL,
                    ViewType = temp.PageType,
                    ViewContent = temp.ViewContent,
                    ID = temp.ID
                };

                this.AdvancedViewModel = this.viewModelService.GetViewModelFromPage(item);
            }

            base.OnNotifyPropertyChanged();
        }

        protected override void WakingUp()
        {
            IEnumerable<dynamic> reasonSchedules = this.model.GetItems(RSEntityTypes.RSStopReasonSchedule, true).Cast<dynamic>();
            // The simple UI can round-trip only a single schedule without children and below the
            // reason cap; zero or several schedules force the advanced UI.
            if (reasonSchedules.Count() == 1)
            {
                bool hasChildSchedules = reasonSchedules.First().StopReasonScheduleChilds.Count > 0;
                bool reasonLimitReached = reasonSchedules.First().StopReasons.Count >= this.MaximumStopReasons;
                this.AdvancedUIForced = hasChildSchedules | reasonLimitReached;
            }
            else
            {
                this.AdvancedUIForced = true;
            }

            // When not forced, the current AdvancedUIEnabled choice is left unchanged.
            if (this.AdvancedUIForced)
            {
                this.AdvancedUIEnabled = true;
            }

            this.PopulateStopReasonContainers();

            base.WakingUp();
        }

        private void PopulateStopReasonContainers()
        {
            // Cleared first so that repeated wake-ups or toggles do not duplicate entries.
            this.StopReasonContainers.Clear();

            IEnumerable<dynamic> reasonSchedules = this.model.GetItems(RSEntityTypes.RSStopReasonSchedule, true).Cast<dynamic>();

            List<StopReasonContainer> containers = new List<StopReasonContainer>();
            // Reads the first schedule's reasons ordered by SortOrder. With no schedule, the list
            // stays empty.
            foreach (IRSProxyItem item in (reasonSchedules.Any() ? reasonSchedules.First().StopReasons as IEnumerable<IRSProxyItem> : Enumerable.Empty<IRSProxyItem>()).OrderBy(x => ((dynamic)x).SortOrder))
            {
                // Wrapping the existing proxy item sets the container's StopReason, so a later
                // save updates this reason instead of creating another.
                containers.Add(new StopReasonContainer(item));
            }

            this.StopReasonContainers.AddRange(containers);

            this.NotifyPropertyChanged("StopReasonLimitReached");
        }

        protected override void GoingToSleep()
        {
            // Persists the simple list before the base step goes to sleep.
            this.GenerateDataFromContainers();
            base.GoingToSleep();
        }

        private void GenerateDataFromContainers()
        {
            dynamic reasonSchedule = null;

            IEnumerable<dynamic> reasonSchedules = this.model.GetItems(RSEntityTypes.RSStopReasonSchedule, true).Cast<dynamic>();
            // Picks the target schedule: one is created when none exists, the only one is reused
            // if it has no children, and otherwise it stays null so nothing is written.
            if (!reasonSchedules.Any())
            {
                // Schedule does not already exist, create one.
                reasonSchedule = this.model.CreateNew(RSEntityTypes.RSStopReasonSchedule);
                reasonSchedule.Name = "Default folder";
                this.model.Save(reasonSchedule);
            }
            else if (reasonSchedules.Count() == 1 && reasonSchedules.First().StopReasonScheduleChilds.Count == 0)
            {
                reasonSchedule = reasonSchedules.First();
            }

            if (reasonSchedule != null)
            {
                foreach (StopReasonContainer item in this.StopReasonContainers)
                {
                    // A blank name leaves a new container unsaved but disables an existing reason;
                    // for example, clearing the name of a loaded reason disables it on the next
                    // save.
                    if (!string.IsNullOrEmpty(item.Name))
                    {
                        if (item.StopReason == null)
                        {
                            dynamic stopReason = this.model.CreateNew(RSEntityTypes.RSStopReason);
                            stopReason.ReasonName = item.Name;
                            stopReason.Color = item.Color;
                            // Links the new reason to the target schedule, so it is loaded with
                            // that schedule next time.
                            stopReason.StopReasonSchedule.Add(reasonSchedule);
                            item.StopReason = stopReason;
                        }
                        else
                        {
                            // The name and colour are written back for existing reasons.
                            item.StopReason.ReasonName = item.Name;
                            item.StopReason.Color = item.Color;
                        }

                        // Saving the same item again on a later pass updates it, because
                        // StopReason was set on first creation.
                        this.model.Save(item.StopReason);
                    }
                    else if (item.StopReason != null)
                    {
                        item.StopReason.Disabled = true;
                        this.model.Save(item.StopReason);
                    }
                }
            }
            else
            {
                // Reached when several schedules exist or the only one has child schedules;
                // container edits are then not written.
                this.log.Information("Could not save reasons as the current configuration is to advanced.", "StopReasonStep");
            }
        }

        protected override void OnAdvancedUIToggled()
        {
            // Entering the advanced UI flushes the simple edits to the model first; leaving it
            // reloads the containers so that changes made in the advanced view show up.
            if (this.AdvancedUIEnabled)
            {
                this.GenerateDataFromContainers();
            }
            else
            {
                this.PopulateStopReasonContainers();
            }
            base.OnAdvancedUIToggled();
        }
    }
}
