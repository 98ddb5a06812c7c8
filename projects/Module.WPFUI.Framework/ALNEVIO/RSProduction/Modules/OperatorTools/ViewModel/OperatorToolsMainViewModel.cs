using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.Services;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Modules.OperatorTools.View;
using ALNEVIO.RSProduction.Utils;
using Microsoft.Practices.Unity;
using Module.WPFUI.Framework;

namespace ALNEVIO.RSProduction.Modules.OperatorTools.ViewModel
{
    /// <summary>
    /// The operator panel: the producing units menu (a terminal's units, a list or one unit) and the
    /// unit chosen in it, which becomes the operator tools' producing unit; from it the operator
    /// opens the rework manager.
    /// </summary>
    public class OperatorToolsMainViewModel : ViewModelBase, IOperatorToolsMainViewModel
    {
        private readonly IUnityContainer container;
        private readonly IEnvironment environment;
        private readonly IOperatorToolsApplicationState applicationState;
        private List<IRSProxyItem> producingUnits = new List<IRSProxyItem>();
        private UserControl producingUnitMenuTemplate;

        public OperatorToolsMainViewModel(IUnityContainer container, IEnvironment environment, IOperatorToolsApplicationState applicationState, IOperatorToolsMainView view)
            : base(container)
        {
            View = view;
            this.container = container;
            this.environment = environment;
            this.applicationState = applicationState;
            ShowReworkManager = new RelayCommand(() => ShowPopup(container.Resolve<ReworkManagerViewModel>()));
        }

        public RelayCommand ShowReworkManager { get; private set; }

        /// <summary>A modal popup of the office tools' window service, which the operator panel is shown in.</summary>
        private void ShowPopup(IViewModelBase viewModel)
        {
            container.Resolve<IOfficeToolsModule>().Container.Resolve<IWindowService>().ShowViewPopup(viewModel, true);
        }

        /// <summary>The units of the producing units menu.</summary>
        public List<IRSProxyItem> ProducingUnits
        {
            get { return producingUnits; }
            private set
            {
                producingUnits = value;
                NotifyPropertyChanged(() => ProducingUnits);
            }
        }

        public UserControl ProducingUnitMenuTemplate
        {
            get { return producingUnitMenuTemplate; }
            set
            {
                producingUnitMenuTemplate = value;
                NotifyPropertyChanged(() => ProducingUnitMenuTemplate);
            }
        }

        public object SelectedProducingUnit
        {
            get { return applicationState.ProducingUnit; }
            set
            {
                applicationState.ProducingUnit = value;
                NotifyPropertyChanged(() => SelectedProducingUnit);
            }
        }

        /// <summary>Fills the menu with the units of the terminal with the given ID; an unknown terminal empties it.</summary>
        public void PopulateProducingUnitsMenu(Guid terminalID)
        {
            var terminal = environment.Model.GetItem(terminalID);
            PopulateProducingUnitsMenu(TypeHelper.PropertyExists(terminal, "ProducingUnits")
                ? ((IEnumerable<IRSProxyItem>)((dynamic)terminal).ProducingUnits)
                : Enumerable.Empty<IRSProxyItem>());
        }

        public void PopulateProducingUnitsMenu(IEnumerable<IRSProxyItem> pus)
        {
            ProducingUnits = pus.ToList();
        }

        public void PopulateProducingUnitsMenu(IRSProxyItem pu)
        {
            PopulateProducingUnitsMenu(new[] { pu });
        }

        /// <summary>Shows the producing unit again after it was chosen anew.</summary>
        public void RefreshUIAfterPUChange()
        {
            NotifyPropertyChanged(() => SelectedProducingUnit);
        }
    }
}
