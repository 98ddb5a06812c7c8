/*
 * Switches a measure point's operator menus between a manual stop registration entry and the
 * regular stops entry, driven by a bound toggle. The constructor fetches both menu items from the
 * data model. Initialize ties the view model to one MeasurePointContainer and seeds the toggle
 * from its ManualConfigured flag. The toggle command edits the footer list and start page item,
 * then records the chosen mode on the container, so Initialize must run first.
 */
using DataRepositoryShared;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.Model.Wizard.IO;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Wizard.IO
{
    public class ManualViewModel : ViewModelBase
    {
        private readonly object manualStopMenu;
        private readonly object stopMenu;
        private MeasurePointContainer measurePointContainer;
        private bool manualStopEnabled;

        public ManualViewModel(IUnityContainer container, IDataModel model)
            : base(container)
        {
            // The command takes no parameter; ManualStopToggled reads ManualStopEnabled, so the
            // binding must already have written the new state.
            ManualStopToggledCommand = new RelayCommand(ManualStopToggled);
            manualStopMenu = model.GetItem(RSInstances.OPMenuManualStopRegistration);
            stopMenu = model.GetItem(RSInstances.OPMenuStops);
        }

        public void Initialize(MeasurePointContainer measurePointContainer)
        {
            this.measurePointContainer = measurePointContainer;
            ManualStopEnabled = this.measurePointContainer.ManualConfigured;
        }

        private void ManualStopToggled()
        {
            if (ManualStopEnabled)
            {
                // The Contains checks keep a repeated toggle from adding a duplicate entry or
                // removing a missing one. The footer ends up with the chosen menu and without the
                // other.
                if (!((dynamic)measurePointContainer.MeasurePoint).ProducingUnitConfiguration.FooterMenuItems.Contains(manualStopMenu))
                    ((dynamic)measurePointContainer.MeasurePoint).ProducingUnitConfiguration.FooterMenuItems.Add(manualStopMenu);
                if (((dynamic)measurePointContainer.MeasurePoint).ProducingUnitConfiguration.FooterMenuItems.Contains(stopMenu))
                    ((dynamic)measurePointContainer.MeasurePoint).ProducingUnitConfiguration.FooterMenuItems.Remove(stopMenu);

                ((dynamic)measurePointContainer.MeasurePoint).ProducingUnitConfiguration.StartPageMenuItem = manualStopMenu;
            }
            else
            {
                if (((dynamic)measurePointContainer.MeasurePoint).ProducingUnitConfiguration.FooterMenuItems.Contains(manualStopMenu))
                    ((dynamic)measurePointContainer.MeasurePoint).ProducingUnitConfiguration.FooterMenuItems.Remove(manualStopMenu);
                if (!((dynamic)measurePointContainer.MeasurePoint).ProducingUnitConfiguration.FooterMenuItems.Contains(stopMenu))
                    ((dynamic)measurePointContainer.MeasurePoint).ProducingUnitConfiguration.FooterMenuItems.Add(stopMenu);

                ((dynamic)measurePointContainer.MeasurePoint).ProducingUnitConfiguration.StartPageMenuItem = stopMenu;
            }

            // The two flags always end up opposite: enabling manual stop clears
            // IOInterfaceConfigured, and disabling it sets it.
            measurePointContainer.ManualConfigured = ManualStopEnabled;
            measurePointContainer.IOInterfaceConfigured = !ManualStopEnabled;
        }

        public bool ManualStopEnabled
        {
            get { return manualStopEnabled; }
            set
            {
                // The event is raised only on a real change, so Initialize setting the value
                // already held notifies nothing.
                if (manualStopEnabled != value)
                {
                    manualStopEnabled = value;
                    NotifyPropertyChanged("ManualStopEnabled");
                }
            }
        }

        public RelayCommand ManualStopToggledCommand { get; }
    }
}
