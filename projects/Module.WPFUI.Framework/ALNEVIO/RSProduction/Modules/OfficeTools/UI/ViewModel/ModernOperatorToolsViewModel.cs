/*
 * Hosts the operator tools main view inside this view. The constructor loads the operator tools
 * module if needed, gets the main view model, gives it a producing unit menu and shows its View.
 * WakingUp refills that menu from the model's producing units and wakes the main view model only
 * if it is asleep. GoingToSleep puts it to sleep only if it is awake.
 */
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using Microsoft.Practices.Unity;
using Prism.Modularity;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Module.WPFUI.Framework;
using ALNEVIO.RSProduction.Framework;
using DataRepositoryShared;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class ModernOperatorToolsViewModel : ViewModelBase
    {
        #region Privates
        private readonly IUnityContainer container;
        private readonly IEnvironment environment;
        private readonly IOperatorToolsMainViewModel operatorToolsViewModel;

        /// <summary>
        /// This field is static, so every instance shares it. When it is set, the constructor
        /// reuses it instead of resolving a new main view model.
        /// </summary>
        private static IOperatorToolsMainViewModel operatorToolsMainViewModel;

        #endregion

        #region Properties
        private object operatorToolsView;
        public object OperatorToolsView
        {
            get { return this.operatorToolsView; }
            set
            {
                this.operatorToolsView = value;
                NotifyPropertyChanged(() => OperatorToolsView);
            }
        }

        #endregion

        public ModernOperatorToolsViewModel(IUnityContainer container, IDataModel model, IEnvironment environment)
            : base(container)
        {
            this.container = container;
            this.environment = environment;



            //just to load OpToolsModule
            if (!container.IsRegistered<IOperatorToolsModule>())
            {
                container.Resolve<ModuleManager>().LoadModule("RSPOperatorToolsModule");
            }

            var modern = container.Resolve<IOperatorToolsModule>();
            if (operatorToolsMainViewModel == null)
            {
                // The view model is resolved from the module's own container, not the one passed
                // in. It gets a new menu whose DataContext is that view model.
                this.operatorToolsViewModel = modern.Container.Resolve<IOperatorToolsMainViewModel>();
                var toolsMenu = new Library.GUIControls.Controls.Touch.OfficeToolsProducingUnitMenu();
                toolsMenu.DataContext = this.operatorToolsViewModel;
                this.operatorToolsViewModel.ProducingUnitMenuTemplate = toolsMenu;
            }
            else
            {
                this.operatorToolsViewModel = operatorToolsMainViewModel;
            }

            this.OperatorToolsView = this.operatorToolsViewModel.View;
        }

        protected override void WakingUp()
        {
            // The producing unit list is read again and the menu refilled on every wake-up, even
            // when the main view model is already awake.
            var pus = this.environment.Model.GetItems(RSEntityTypes.RSProducingUnit, true);

            this.operatorToolsViewModel.PopulateProducingUnitsMenu(pus);

            if (!this.operatorToolsViewModel.IsAwake)
            {
                this.operatorToolsViewModel.Wakeup();
            }
            base.WakingUp();

        }

        protected override void GoingToSleep()
        {
            if (this.operatorToolsViewModel.IsAwake)
            {
                this.operatorToolsViewModel.Sleep();
            }
            base.GoingToSleep();
        }
    }
}
