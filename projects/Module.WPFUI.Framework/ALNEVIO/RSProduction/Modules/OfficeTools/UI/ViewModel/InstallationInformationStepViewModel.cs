/*
 * A wizard step that edits the installation's name and industrial classification by writing
 * straight to the shared environment object. The classification choices come from the data model,
 * sorted by Code. Each setter writes only when the value differs, then raises change notification
 * and revalidates. Leaving the step may create a first section named after the installation, then
 * switches a forced-stoppage setting and applies settings. The step counts as configured once a
 * name is entered.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using Microsoft.Practices.Unity;
using System;
using System.Linq;
using System.Collections.Generic;
using ALNEVIO.RSProduction.Data.Client.Model;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class InstallationInformationStepViewModel : WizardStepViewModelBase
    {
        private readonly IEnvironment environment;
        private readonly IDataModel model;

        public InstallationInformationStepViewModel(IUnityContainer container, IDataModel model, IEnvironment environment)
            : base(container)
        {
            this.environment = environment;
            this.model = model;

            // Loaded once at construction, so later changes to these items are not picked up here;
            // each item must expose a Code member for the sort.
            this.IndustrialClassifications = model.GetItems(new Guid("368ba907-c1b9-4ae7-86cf-968bfad00ba3"), true).Cast<dynamic>().OrderBy(x => x.Code).ToList();
        }

        public string InstallationName
        {
            get
            {
                return this.environment.Installation.Name;
            }
            set
            {
                if (this.environment.Installation.Name != value)
                {
                    this.environment.Installation.Name = value;
                    this.NotifyPropertyChanged("InstallationName");
                    // Revalidation runs after the name is stored, so IsConfigured sees the new
                    // value.
                    this.ValidateConfiguration();
                }
            }
        }

        public IList<object> IndustrialClassifications { get; }

        public dynamic IndustrialClassification
        {
            get
            {
                return environment.Installation.SNI;
            }
            set
            {
                if (environment.Installation.SNI != value)
                {
                    environment.Installation.SNI = value;
                    this.NotifyPropertyChanged("IndustrialClassification");
                    this.ValidateConfiguration();
                }
            }
        }

        protected override void GoingToSleep()
        {
            // A section is created only when none exist and the license check fails, so leaving
            // the step again adds no duplicate.
            if (!model.GetItems(RSEntityTypes.RSSection, true).Any() 
                && !environment.LicenseHandler.HasValidRSOEETrackLicense)
            {
                dynamic section = model.CreateNew(RSEntityTypes.RSSection);
                section.Name = environment.Installation.Name;
                model.Save(section);
            }
            // Set before ApplySettings runs, so that call sees the changed setting.
            this.environment.Settings.OEECalculationSettings.DisableForcedStoppageWhenNoOrder = true;
            RSOEEDataItem.ApplySettings(true);
            base.GoingToSleep();
        }

        public override bool IsConfigured()
        {
            // A name made only of spaces still counts as configured.
            return !string.IsNullOrEmpty(this.InstallationName);
        }
    }
}
