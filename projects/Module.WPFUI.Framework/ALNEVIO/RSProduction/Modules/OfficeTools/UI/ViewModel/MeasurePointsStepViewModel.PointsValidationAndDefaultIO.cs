using System;
using System.ComponentModel;
using System.Linq;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.Model.Wizard.MeasurePoint;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    // Members the step's other pieces call: adding a point, the default IO gateway and its input
    // names, and the check that runs when a point is edited.
    public partial class MeasurePointsStepViewModel : WizardStepViewModelBase
    {
        internal const String cycleSignalDefaultName = "Cycle signal";
        internal const String onOffSignalDefaultName = "On/off signal";

        /// <summary>Adds an empty point with a random theme, counted as an OEE point.</summary>
        private void AddMeasurePointContainer()
        {
            var measurePointContainer = new MeasurePointContainer { Name = "", ProductionType = "", Theme = GetRandomTheme(), IsOEEMeasurePoint = true };
            measurePointContainer.PropertyChanged += Mp_PropertyChanged;
            MeasurePointContainers.Add(measurePointContainer);
            ValidateConfiguration();
        }

        private void Mp_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ValidateConfiguration();
        }

        /// <summary>The step is configured when it names at least one point and no name twice.</summary>
        public override bool IsConfigured()
        {
            var names = MeasurePointContainers.Where(x => !string.IsNullOrEmpty(x.Name)).Select(x => x.Name).ToList();
            errorMessage = names.Count == 0 ? "WIZARD_MEASURE_POINT_NAME_MISSING" : names.Count != names.Distinct().Count() ? "WIZARD_MEASURE_POINT_NAME_TAKEN" : null;
            return errorMessage == null;
        }

        /// <summary>The web service IO gateway the new inputs are attached to, created once.</summary>
        private dynamic CreateDefaultIOSettings()
        {
            dynamic gateway = model.GetItems(RSEntityTypes.RSWebServiceIoGateway, true).FirstOrDefault();
            if (gateway == null)
            {
                gateway = model.CreateNew(RSEntityTypes.RSWebServiceIoGateway);
                gateway.Name = webServiceIOGatewayDefaultName;
                model.Save(gateway);
            }
            return gateway;
        }

        /// <summary>
        /// The menu items the points are given (stops, latest stops, forms, operators) are shipped
        /// instances that GoingToSleep reads by id, so there is nothing to create here.
        /// </summary>
        private void CreateDefaultMenuSettings()
        {
        }

        internal static string GetInputName(string signalName, string measurePointName)
        {
            return measurePointName + " - " + signalName;
        }
    }
}
