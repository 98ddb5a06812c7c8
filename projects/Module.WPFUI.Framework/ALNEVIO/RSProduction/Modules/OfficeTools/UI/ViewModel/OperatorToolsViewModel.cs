/*
 * Hosts the operator tools screen by handing its lifecycle to an inner view model that is resolved
 * from a separately loaded module and whose view this class exposes for binding. The constructor
 * loads the module if needed, resolves the inner view model from that module's own container and
 * takes its view. On wake-up, navigation parameters are turned into a list of producing units.
 * That list picks a menu template and fills the inner view model's menu before the inner view
 * model is woken, and sleep is forwarded the same way.
 */
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Framework.UI.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.View;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Modules.OfficeTools.Model;
using ALNEVIO.RSProduction.Framework.UI.View;
using System.Windows;
using Module.WPFUI.Framework;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class OperatorToolsViewModel : ViewModelBase
    {
        #region Fields
        /// <summary>
        /// Inner view model that does the actual work; every lifecycle call and the producing unit
        /// menu setup are forwarded to it.
        /// </summary>
        private readonly IOperatorToolsMainViewModel operatorToolsViewModel;

        private object operatorToolsView;
        private readonly IUnityContainer container;
        private readonly IEnvironment environment;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OperatorToolsViewModel" /> class.
        /// </summary>
        /// <param name="container">The Unity container.</param>
        /// <param name="model">The data model.</param>
        /// <param name="environment">The environment.</param>
        /// <param name="view">IOperatorToolsView; The view for this ViewModel</param>
        public OperatorToolsViewModel(IUnityContainer container, IDataModel model, IEnvironment environment, IOperatorToolsView view)
            : base(container)
        {
            this.container = container;
            this.environment = environment;

            //// it has been reported that this doesn't get loaded when it should without the following loadmodule        
            if (!container.IsRegistered<IOperatorToolsModule>())
            {
                // Loads the module by name when its interface is not yet registered, so that the
                // resolve on the next line can succeed.
                container.Resolve<Prism.Modularity.ModuleManager>().LoadModule("RSPOperatorToolsModule");
            }

            var mod = container.Resolve<IOperatorToolsModule>();
            // Resolved from the module's own container rather than from the container passed to
            // this constructor.
            operatorToolsViewModel = mod.Container.Resolve<IOperatorToolsMainViewModel>();



            //create new user control and assign it to a viewmodel
            OperatorToolsView = this.operatorToolsViewModel.View;

        }

        protected override void WakingUp()
        {
            // Taken before the inner view model wakes, so it can be compared with the application
            // state afterwards.
            var pu = environment.ApplicationState.ProducingUnit;
            IRSProxyItem selectedProducingUnit = null;

            // When there are no parameters, the menu and the selection are left untouched.
            if (Parameters.Count > 0)
            {
                List<IRSProxyItem> selectedProducingUnits = new List<IRSProxyItem>();
                foreach (var param in Parameters)
                {
                    // A Guid value, or a string that parses as one, is looked up in the model, and
                    // IDs with no matching item are skipped.
                    if (param.Value is Guid)
                    {
                        var item = environment.Model.GetItem((Guid)param.Value);
                        if (item != null)
                        {
                            selectedProducingUnits.Add(item);
                        }
                    }
                    else if (param.Value is string && Guid.TryParse((param.Value as string), out Guid guid))
                    {
                        var item = environment.Model.GetItem(guid);
                        if (item != null)
                        {
                            selectedProducingUnits.Add(item);
                        }
                    }
                    else if (param.Value is IRSProxyItem && ((param.Value as IRSProxyItem).EntityTypeID == RSEntityTypes.RSProducingUnit
                        || (param.Value as IRSProxyItem).BaseTypeID == RSEntityTypes.RSProducingUnit))
                    {
                        // Proxy items are accepted directly only when their entity type or base
                        // type is a producing unit.
                        selectedProducingUnits.Add((param.Value as IRSProxyItem));
                    }
                    else
                    {
                        // Any other value is read through a dynamic DefaultValue member and added
                        // without a null check.
                        selectedProducingUnits.Add((param.Value as dynamic).DefaultValue);
                    }
                }
                // Exactly one resolved unit becomes the selection, and the list is replaced by all
                // producing units so the dropdown still offers the others. For example, a single
                // Guid parameter selects that unit while the menu shows every unit.
                if (selectedProducingUnits.Count == 1)
                {
                    selectedProducingUnit = selectedProducingUnits.First();
                    //get all PU in environemnt and not only those selected to make dropdown available
                    selectedProducingUnits = environment.Model.GetItems(RSEntityTypes.RSProducingUnit, true).ToList();
                }

                // Counted after that expansion, so a single selection picks the template based on
                // the total number of producing units, not on one. A list of five or more units
                // uses the first template, and four or fewer use the second.
                if (selectedProducingUnits.Count > 4)
                {
                    dynamic template = environment.Model.GetItem(new Guid("2331edb1-10ca-42d8-b18d-50c518a2752d"));
                    (operatorToolsViewModel as dynamic).ProducingUnitMenuTemplate = XamlService.CreateUserControl(template.XAMLSource.Value);
                }
                else
                {
                    dynamic template = environment.Model.GetItem(new Guid("97ba8801-6a11-4714-814f-5abc2db4e75a"));
                    (operatorToolsViewModel as dynamic).ProducingUnitMenuTemplate = XamlService.CreateUserControl(template.XAMLSource.Value);
                }

                operatorToolsViewModel.PopulateProducingUnitsMenu(selectedProducingUnits);
            }

            // Set only in the single-unit case, since otherwise no selection was taken from the
            // parameters.
            if (selectedProducingUnit != null)
            {
                operatorToolsViewModel.SelectedProducingUnit = selectedProducingUnit;
            }


            // Prevents waking the inner view model a second time if it is already awake.
            if (!operatorToolsViewModel.IsAwake)
            {
                operatorToolsViewModel.Wakeup();
            }

            // The UI is refreshed only when the producing unit existed before wake-up and still
            // has the same ID afterwards.
            if (pu != null &&
                environment.ApplicationState.ProducingUnit != null &&
                environment.ApplicationState.ProducingUnit.ID == pu.ID)
            {
                (operatorToolsViewModel as dynamic).RefreshUIAfterPUChange();
            }

            base.WakingUp();
        }

        protected override void GoingToSleep()
        {
            // The inner view model is put to sleep before this view model's own sleep handling
            // runs.
            operatorToolsViewModel.Sleep();
            base.GoingToSleep();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the operator tools view
        /// </summary>
        /// <value>The operator tools view.</value>
        public object OperatorToolsView
        {
            get { return operatorToolsView; }
            // Raises change notification so that a view bound to this property picks up the new
            // view.
            set
            {
                operatorToolsView = value;
                NotifyPropertyChanged(() => OperatorToolsView);
            }
        }

        #endregion


    }
}
