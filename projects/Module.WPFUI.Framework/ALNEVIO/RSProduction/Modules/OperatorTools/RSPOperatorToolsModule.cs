using System;
using System.Collections.Generic;
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.View;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OperatorTools.View;
using ALNEVIO.RSProduction.Modules.OperatorTools.ViewModel;
using Microsoft.Practices.Unity;
using Module.WPFUI.Framework;
using Prism.Modularity;
using Prism.Regions;

namespace ALNEVIO.RSProduction.Modules.OperatorTools
{
    /// <summary>
    /// The operator tools module: registers itself on the root container as IOperatorToolsModule and
    /// its views and view models in its own child container, whose main view model the office
    /// tools' operator views show.
    /// </summary>
    public class RSPOperatorToolsModule : IModule, IOperatorToolsModule
    {
        private readonly IRegionManager regionManager;
        private IViewModelBase mainViewModel;

        public IUnityContainer Container { get; }

        /// <summary>The operator panel, resolved from the module's container when first asked for.</summary>
        public IViewModelBase MainViewModel => mainViewModel ?? (mainViewModel = Container.Resolve<IOperatorToolsMainViewModel>());

        public RSPOperatorToolsModule(IRegionManager regionManager, IUnityContainer container)
        {
            this.regionManager = regionManager;

            // Add to root container, otherwise it will be inaccessible from other modules
            container.RegisterInstance<IOperatorToolsModule>(this);
            this.Container = container.CreateChildContainer();
        }

        /// <summary>
        /// Registers the views and view models; the view models take their views in their constructors.
        /// </summary>
        public void Initialize()
        {
            Container.RegisterType<IOperatorToolsMainView, OperatorToolsMainView>();
            Container.RegisterType<IGenericHierarchyPickerView, GenericHierarchyPickerView>();
            Container.RegisterType<IScrapCategorizeHeaderView, ScrapCategorizeHeaderView>();
            Container.RegisterType<IOperatorToolsMainViewModel, OperatorToolsMainViewModel>();
            Container.RegisterType<GenericHierarchyPickerViewModel>();
            Container.RegisterType<ScrapCategorizeHeaderViewModel>();
            Container.RegisterType<ReworkManagerViewModel>();
        }

        public void PopulateProducingUnitsMenu(Guid terminalID)
        {
            ((IOperatorToolsMainViewModel)MainViewModel).PopulateProducingUnitsMenu(terminalID);
        }

        public void PopulateProducingUnitsMenu(IEnumerable<IRSProxyItem> pus)
        {
            ((IOperatorToolsMainViewModel)MainViewModel).PopulateProducingUnitsMenu(pus);
        }

        public void PopulateProducingUnitsMenu(IRSProxyItem pu)
        {
            ((IOperatorToolsMainViewModel)MainViewModel).PopulateProducingUnitsMenu(pu);
        }

        /// <summary>Replaces the view that the shell's region shows with the given one.</summary>
        public void SwitchShellRegion(IView view)
        {
            var region = regionManager.Regions["ShellRegion"];
            foreach (var current in new List<object>(region.Views))
            {
                region.Remove(current);
            }
            regionManager.AddToRegion("ShellRegion", view);
        }
    }
}
