/*
 * Builds the editable list of measure point containers for a wizard step from the data model's
 * producing-unit items. Each container copies the item's caption and theme, takes its OEE and Act
 * flags from the measure point service, and is subscribed to Mp_PropertyChanged. If the model
 * yields no items, one container is added so the list is never empty. A relay command lets the
 * user add more containers later.
 */
using System;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Services;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Modules.OfficeTools.Model;
using ALNEVIO.RSProduction.Modules.OfficeTools.Model.Wizard;
using ALNEVIO.RSProduction.Modules.OfficeTools.Model.Wizard.MeasurePoint;
using Microsoft.Practices.Unity;
using Telerik.Windows.Controls;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public partial class MeasurePointsStepViewModel : Framework.UI.ViewModel.WizardStepViewModelBase
    {
        const String webServiceIOGatewayDefaultName = "Web Service IO gateway";

        readonly IDataModel model;
        readonly IEnvironment environment;
        private readonly Random random = new Random();

        public MeasurePointsStepViewModel(IUnityContainer container,
                                          IDataModel model,
                                          IEnvironment environment,
                                          IMeasurePointService measurePointService)
            : base(container)
        {
            this.model = model;
            this.environment = environment;

            // Items are read once, during construction, so later changes in the model do not reach
            // this list.
            var measurePoints = model.GetItems(DataRepositoryShared.RSEntityTypes.RSProducingUnit, true);
            // Caption and Theme are bound at run time through dynamic; an item lacking either
            // member throws a RuntimeBinderException here.
            foreach (dynamic measurePoint in measurePoints)
            {
                var measurePointContainer = new MeasurePointContainer();
                measurePointContainer.Name = measurePoint.Caption;
                measurePointContainer.ProductionType = "";
                measurePointContainer.MeasurePoint = measurePoint;
                measurePointContainer.Theme = measurePoint.Theme;
                measurePointContainer.IsOEEMeasurePoint = measurePointService.GetIsOEEMeasurePoint(measurePoint);
                measurePointContainer.IsActMeasurePoint = measurePointService.GetIsActMeasurePoint(measurePoint);

                var newMeasurePointContainer = measurePointContainer;
                // Subscribing before Add means every loaded container reports its edits through
                // the same handler.
                newMeasurePointContainer.PropertyChanged += Mp_PropertyChanged;

                MeasurePointContainers.Add(newMeasurePointContainer);
            }

            // Example: a model with zero producing units still leaves one container after this
            // check.
            if (MeasurePointContainers.Count == 0)
            {
                AddMeasurePointContainer();
            }

            AddMeasurePointContainerCommand = new RelayCommand(AddMeasurePointContainer);
        }

        /// <summary>
        /// The property initializer runs before the constructor body, so the collection already
        /// exists when the loop adds to it.
        /// </summary>
        public ObservableCollection<MeasurePointContainer> MeasurePointContainers { get; set; } = new ObservableCollection<MeasurePointContainer>();
        
        public RelayCommand AddMeasurePointContainerCommand { get; set; }

        private object setupReason;
        private object noProductionReason;
        private object noWorkTimeReason;
        private string errorMessage;
    }
}
