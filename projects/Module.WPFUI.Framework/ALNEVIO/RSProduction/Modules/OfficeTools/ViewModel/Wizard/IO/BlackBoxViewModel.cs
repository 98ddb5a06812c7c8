/*
 * Switches a measure point's stop registration between the I/O interface and manual entry for one
 * wizard step. The constructor fetches the two menu items from the data model once. Initialize
 * must be called with a MeasurePointContainer before IOInterfaceToggledCommand runs, because the
 * toggle dereferences that container. When toggled, the view model edits the container's footer
 * menu list and start page, then updates the container's two flags so they are always opposite.
 */
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.Model.Wizard.IO;
using DataRepositoryShared;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Practices.Unity;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Wizard.IO
{
    public class BlackBoxViewModel: ViewModelBase
    {
        private readonly IDataModel model;
        private IEnumerable<BlackBoxContainer> blackBoxContainers;
        private BlackBoxContainer selectedBlackBoxContainer;
        private InputContainer selectedInput;
        /// <summary>
        /// Typed dynamic, so the Contains, Add and Remove calls that take these items are bound at
        /// runtime rather than checked when compiling.
        /// </summary>
        private readonly dynamic stopMenu;
        private readonly dynamic manualStopMenu;
        private MeasurePointContainer measurePointContainer;
        private bool iOInterfaceEnabled;

        public IEnumerable<BlackBoxContainer> BlackBoxContainers
        {
            get { return blackBoxContainers; }
            // Notifies on every assignment, even the same value, unlike SelectedInput and
            // IOInterfaceEnabled, which notify only on a change.
            set { blackBoxContainers = value; NotifyPropertyChanged("BlackBoxContainers"); }
        }

        public BlackBoxContainer SelectedBlockBoxContainer
        {
            get { return selectedBlackBoxContainer; }
            set { selectedBlackBoxContainer = value; NotifyPropertyChanged("SelectedBlockBoxContainer"); }
        }

        public InputContainer SelectedInput
        {
            get { return selectedInput; }
            set
            {
                if (selectedInput != value)
                {
                    selectedInput = value;
                    NotifyPropertyChanged("SelectedInput");
                }
            }
        }

        public bool IOInterfaceEnabled
        {
            get { return iOInterfaceEnabled; }
            set
            {
                if (iOInterfaceEnabled != value)
                {
                    iOInterfaceEnabled = value;
                    NotifyPropertyChanged("IOInterfaceEnabled");
                }
            }
        }

        public RelayCommand IOInterfaceToggledCommand { get; }

        public BlackBoxViewModel(IUnityContainer container, IDataModel model) : base(container)
        {
            this.model = model;
            // Both menu items are looked up here once and reused by every toggle, so the footer
            // list gains and loses these same instances.
            stopMenu = model.GetItem(RSInstances.OPMenuStops);
            manualStopMenu = model.GetItem(RSInstances.OPMenuManualStopRegistration);
            IOInterfaceToggledCommand = new RelayCommand(IOInterfaceToggled);
        }

        public void Initialize(MeasurePointContainer measurePointContainer)
        {
            this.measurePointContainer = measurePointContainer;
            // Goes through the property setter, so a change is announced to the view, but the
            // footer menu is not rebuilt here; only IOInterfaceToggled changes it.
            IOInterfaceEnabled = this.measurePointContainer.IOInterfaceConfigured;
        }

        /// <summary>
        /// Reads IOInterfaceEnabled as it stands when the command runs, so the property must
        /// already hold the new state for the menu to match it.
        /// </summary>
        private void IOInterfaceToggled()
        {
            if (IOInterfaceEnabled)
            {
                // check if I/O interface is added to OP Menu and add if not
                if (!measurePointContainer.MeasurePoint.ProducingUnitConfiguration.FooterMenuItems.Contains(stopMenu))
                {
                    // The Contains guard keeps the stop menu in the footer at most once, so
                    // repeated toggles to enabled add nothing further.
                    measurePointContainer.MeasurePoint.ProducingUnitConfiguration.FooterMenuItems.Add(stopMenu);
                }
                // remove manual registration if exist
                if (measurePointContainer.MeasurePoint.ProducingUnitConfiguration.FooterMenuItems.Contains(manualStopMenu))
                {
                    // The manual item is removed so only one way of registering stops stays in the
                    // footer.
                    measurePointContainer.MeasurePoint.ProducingUnitConfiguration.FooterMenuItems.Remove(manualStopMenu);
                }
                // set default startpage
                measurePointContainer.MeasurePoint.ProducingUnitConfiguration.StartPageMenuItem = stopMenu;
            }
            else
            {
                // add manual registration if not exist
                if (!measurePointContainer.MeasurePoint.ProducingUnitConfiguration.FooterMenuItems.Contains(manualStopMenu))
                {
                    // This mirrors the enabled branch. For example, starting from a footer that
                    // holds only the stop menu, a toggle to off leaves only the manual item, which
                    // also becomes the start page.
                    measurePointContainer.MeasurePoint.ProducingUnitConfiguration.FooterMenuItems.Add(manualStopMenu);
                }
                // remove I/O interface from OP menu if exist
                if (measurePointContainer.MeasurePoint.ProducingUnitConfiguration.FooterMenuItems.Contains(stopMenu))
                {
                    measurePointContainer.MeasurePoint.ProducingUnitConfiguration.FooterMenuItems.Remove(stopMenu);
                }
                // set default startpage
                measurePointContainer.MeasurePoint.ProducingUnitConfiguration.StartPageMenuItem = manualStopMenu;
            }
            // Both flags come from one bool, so after any toggle exactly one of
            // IOInterfaceConfigured and ManualConfigured is true.
            measurePointContainer.IOInterfaceConfigured = IOInterfaceEnabled;
            measurePointContainer.ManualConfigured = !IOInterfaceEnabled;
        }
    }
}
