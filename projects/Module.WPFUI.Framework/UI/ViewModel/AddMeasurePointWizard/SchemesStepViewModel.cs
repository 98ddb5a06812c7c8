/*
 * Backs a wizard step where a measure point's default schedule and its stop, scrap and rework
 * reason schedules are picked. The constructor copies the measure point's current four schedules
 * into the selection properties, fills four option lists from the data model sorted by caption,
 * and sets a visibility flag for each of the four choices through the product feature handler.
 * WakingUp reloads the selections from the measure point and raises change notifications.
 * GoingToSleep writes them back, so the measure point object is the state both directions share.
 */
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using Microsoft.Practices.Unity;
using System;
using System.Linq;
using System.Collections.ObjectModel;
using ALNEVIO.RSProduction.Framework.Data.Model;
using DataRepositoryShared;
using System.Collections.Generic;
using ALNEVIO.RSProduction.Utils;
using ALNEVIO.RSProduction.Framework.Infrastructure.Services;

namespace Module.WPFUI.Framework.UI.ViewModel.AddMeasurePointWizard
{
    public class SchemesStepViewModel : WizardStepViewModelBase
    {
        /// <summary>
        /// The four option lists are filled once in the constructor; WakingUp does not reload them,
        /// so items added to the model later do not appear here.
        /// </summary>
        public ObservableCollection<object> StopReasonSchedules { get; set; } = new ObservableCollection<object>();

        public ObservableCollection<object> DefaultSchedules { get; set; } = new ObservableCollection<object>();

        public ObservableCollection<object> ScrapReasonSchedules { get; set; } = new ObservableCollection<object>();

        public ObservableCollection<object> ReworkReasonSchedules { get; set; } = new ObservableCollection<object>();
        /// <summary>
        /// Each of these labels is read fresh from the model's folder item on every get, through
        /// dynamic dispatch, and no change notification is ever raised for it.
        /// </summary>
        public string StopReasonScheduleName { get => ((dynamic)model).GetItem(RSEntityTypes.RSStopReasonFolder).Name; }

        public string ScrapReasonScheduleName { get => ((dynamic)model).GetItem(RSEntityTypes.RSScrapReasonFolder).Name; }
        public string ScheduleName { get => ((dynamic)model).GetItem(RSEntityTypes.RSStandardSchedule).Name; }

        public string ReworkReasonScheduleName { get => ((dynamic)model).GetItem(RSEntityTypes.RSReworkReasonFolder).Name; }

        /// <summary>
        /// The selections are plain auto-properties, so assigning them raises no change
        /// notification by itself, which is why WakingUp notifies explicitly.
        /// </summary>
        public object StopReasonSchedule { get; set; }

        public bool StopReasonScheduleVisibility { get; set; }


        public object DefaultSchedule { get; set; }

        public bool DefaultScheduleVisibility { get; set; }

        public object ScrapReasonSchedule { get; set; }

        public bool ScrapReasonScheduleVisibility { get; set; }

        public object ReworkReasonSchedule { get; set; }

        public bool ReworkReasonScheduleVisibility { get; set; }

        private readonly IDataModel model;
        private readonly IEnvironment environment;
        /// <summary>
        /// Bound at runtime: the object must expose DefaultSchedule and a
        /// ProducingUnitConfiguration with the three reason schedules, or member access fails when
        /// it runs.
        /// </summary>
        private dynamic measurePoint;
        public SchemesStepViewModel(object measurePoint, IUnityContainer container, IDataModel model, IEnvironment environment, IMeasurePointService measurePointService) : base(container)
        {
            this.model = model;
            this.environment = environment;
            this.measurePoint = measurePoint;

            DefaultSchedule = this.measurePoint.DefaultSchedule;
            StopReasonSchedule = this.measurePoint.ProducingUnitConfiguration.StopReasonSchedule;
            ScrapReasonSchedule = this.measurePoint.ProducingUnitConfiguration.ScrapReasonSchedule;
            ReworkReasonSchedule = this.measurePoint.ProducingUnitConfiguration.ReworkReasonSchedule;

            // Ordering by Caption gives the lists a stable alphabetical order, independent of the
            // order the model returns.
            StopReasonSchedules.AddRange(model.GetItems(RSEntityTypes.RSStopReasonSchedule, true).OrderBy(x => x.Caption));
            ScrapReasonSchedules.AddRange(model.GetItems(RSEntityTypes.RSScrapReasonSchedule, true).OrderBy(x => x.Caption));

            DefaultSchedules.AddRange(model.GetItems(RSEntityTypes.RSScheduleTemplate, true).OrderBy(x => x.Caption));
            ReworkReasonSchedules.AddRange(model.GetItems(RSEntityTypes.RSReworkReasonSchedule, true).OrderBy(x => x.Caption));

            var productFeatureHandler = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.ProductFeatureHandler;
            // Each flag wraps one folder item in a single-element list and is true only if the
            // feature filter keeps it, so a filtered-out feature hides that choice.
            this.StopReasonScheduleVisibility = productFeatureHandler.Filter(new System.Collections.Generic.List<IRSProxyItem> { model.GetItem(RSEntityTypes.RSStopReasonFolder) }).Count() > 0;
            this.ScrapReasonScheduleVisibility = productFeatureHandler.Filter(new System.Collections.Generic.List<IRSProxyItem> { model.GetItem(RSEntityTypes.RSScrapReasonFolder) }).Count() > 0;
            this.DefaultScheduleVisibility = productFeatureHandler.Filter(new System.Collections.Generic.List<IRSProxyItem> { model.GetItem(RSEntityTypes.RSStandardSchedule) }).Count() > 0;
            this.ReworkReasonScheduleVisibility = productFeatureHandler.Filter(new System.Collections.Generic.List<IRSProxyItem> { model.GetItem(RSEntityTypes.RSReworkReasonFolder) }).Count() > 0;


        }
        /// <summary>
        /// Runs when the step becomes active, so selections reflect changes other steps made to the
        /// measure point since construction.
        /// </summary>
        protected override void WakingUp()
        {

            DefaultSchedule = measurePoint.DefaultSchedule;
            StopReasonSchedule = measurePoint.ProducingUnitConfiguration.StopReasonSchedule;
            ScrapReasonSchedule = measurePoint.ProducingUnitConfiguration.ScrapReasonSchedule;
            ReworkReasonSchedule = measurePoint.ProducingUnitConfiguration.ReworkReasonSchedule;
            // Names must match the property names exactly, because the string is all that
            // identifies the changed property to bindings.
            NotifyPropertyChanged("DefaultSchedule");
            NotifyPropertyChanged("StopReasonSchedule");
            NotifyPropertyChanged("ScrapReasonSchedule");
            NotifyPropertyChanged("ReworkReasonSchedule");
        }

        /// <summary>
        /// Runs when the step is left; this is the only place the user's selections reach the
        /// measure point, so leaving the step by another path keeps the old values.
        /// </summary>
        protected override void GoingToSleep()
        {

            // Assignment goes through TypeHelper.SetProperty by property name, so the name string
            // must match the measure point's property exactly.
            TypeHelper.SetProperty(measurePoint, "DefaultSchedule", DefaultSchedule);
            TypeHelper.SetProperty(measurePoint.ProducingUnitConfiguration, "StopReasonSchedule", StopReasonSchedule);
            TypeHelper.SetProperty(measurePoint.ProducingUnitConfiguration, "ScrapReasonSchedule", ScrapReasonSchedule);
            TypeHelper.SetProperty(measurePoint.ProducingUnitConfiguration, "ReworkReasonSchedule", ReworkReasonSchedule);


        }
    }
}
