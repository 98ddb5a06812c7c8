/*
 * Wraps a proxy entity as a view model: it binds to a view, runs workflow activities as commands
 * and refreshes itself periodically. Initialize resolves services once and registers a continuous
 * GUI refresh task whose calculation result is handed to Refresh. It then exposes each
 * command-proxy property as a relay command and runs the initialize workflow. Commands and the
 * initialize workflow both go through ExecuteCommand, which binds the argument and this view model
 * onto the created component. Sleep and Wakeup disable and enable that task and manage the view's
 * Loaded hook. Dispose unregisters the task and detaches handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows;
using System.ComponentModel.DataAnnotations;
using DataRepositoryShared;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Event;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI;
using ALNEVIO.RSProduction.Framework.UI.View;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Framework.Workflow;
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;
using ALNEVIO.RSProduction.Utils;
using Microsoft.Practices.Unity;
using IComponent = ALNEVIO.RSProduction.Framework.Workflow.ComponentModel.IComponent;

namespace ALNEVIO.RSProduction.Framework.Data.Model
{
    /// <summary>
    /// Base class for view models. Wraps up the view model for entity and ensures we continue to have calculated properties working.
    /// </summary>	
    [DataContract]
    public class RSViewModelProxyItem : RSProxyItem, IRSViewModelProxyItem, IViewModelBase, IDisposable
    {
        /// <summary>
        /// Enables legacy code to work with new framework descriptors
        /// </summary>
        [Display(AutoGenerateField = false)]
        public bool LegacyMode { get; set; }

        /// <summary>
        /// Calculated-field notifications from the base run only when LegacyMode is set; otherwise
        /// this override raises nothing.
        /// </summary>
        public override void RaisePropertyChangedOnCalculatedFields()
        {
            if (LegacyMode)
                base.RaisePropertyChangedOnCalculatedFields();
        }

        Dictionary<string, object> _parameters = new Dictionary<string, object>();
        [Browsable(false)]
        public Dictionary<string, object> Parameters
        {
            get
            {
                // A null assigned through the setter is replaced lazily here, so readers never
                // receive null.
                if (_parameters == null)
                    _parameters = new Dictionary<string, object>();
                return _parameters;
            }
            set
            {
                _parameters = value;
            }
        }

        /// <summary>
        /// The shape checks below are independent, so an object matching several shapes contributes
        /// entries from each. Entries go in through Add, so a key already present throws
        /// ArgumentException and stops the fill part-way.
        /// </summary>
        public void TrySetParameters(object fromObj)
        {
            if (fromObj != null 
                && fromObj is IRSProxyItem 
                && (fromObj as IRSProxyItem).BaseTypeID == RSEntityTypes.RSPage)
            {
                // PageParameters is bound dynamically at run time, and each page parameter is
                // keyed by its Caption.
                IEnumerable<dynamic> pageParameters = ((dynamic)fromObj).PageParameters;
                if (pageParameters != null && pageParameters.Count() > 0)
                    foreach (var item in pageParameters)
                        Parameters.Add(item.Caption, item);
            }

            if (fromObj is IEnumerable<IRSProxyItem>)
                foreach (IRSProxyItem item in fromObj as IEnumerable<IRSProxyItem>)
                    Parameters.Add(item.Caption, item);
            
            // Only List<object> or a subclass matches, so a List<string> does not. Keys come from
            // ToString, so two items with the same text collide.
            if (fromObj is List<object>)
                foreach (object item in fromObj as List<object>)
                    Parameters.Add(item.ToString(), item);

            if (fromObj is IDictionary)
            {
                IDictionary iDict = fromObj as IDictionary;
                // Keys are stored as text, e.g. an int key 5 becomes "5".
                foreach (var key in iDict.Keys)
                    Parameters.Add(key.ToString(), iDict[key]);
            }
        }

        /// <summary>
        /// An unknown name gives null. A stored page-parameter proxy yields its current GetValue()
        /// result, and any other value is returned as stored.
        /// </summary>
        public object GetParameterValue(string name)
        {
            if (Parameters.ContainsKey(name))
            {
                var p = Parameters[name];
                if (p is IRSProxyItem && (p as IRSProxyItem).BaseTypeID == RSEntityTypes.RSPageParameter)
                {
                    return ((dynamic)p).GetValue();
                }
                return p;
            }
            else
                return null;
        }

        public IUnityContainer Container { get; private set; }
        public string Caption { get; set; }

        IExecutor _executor;
        IComponentFactory _compFactory;
        ILog _log;
        Guid _refreshTaskID;
        IEventDispatcher _dispatcher;
        bool _initialized = false;
        IView _view;
        IPopupService _popupService;
        bool _isAwake = false;

        public void Initialize(IUnityContainer container)
        {
            // The flag is set before any resolution, so a later call returns at once even if an
            // earlier one threw part-way.
            if (_initialized)
                return;

            _initialized = true;

            _executor = container.Resolve<IExecutor>();
            _compFactory = container.Resolve<IComponentFactory>();
            _log = container.Resolve<ILog>();
            _dispatcher = container.Resolve<IEventDispatcher>();
            // The refresh interval is read once here, so a GetRefreshInterval override takes
            // effect only at registration.
            _refreshTaskID = _dispatcher.RegisterContinuousGuiTask("VM Refresh", RefreshCalculationAction, RefreshAction, null, GetRefreshInterval());

            Container = container;

            var resolver = container.Resolve<ITypeResolver>();
            // The command proxy type is found by a full type name built from the enum member's
            // name.
            string baseProxyTypeCommand = "ALNEVIO.RSProduction.Framework.Data.ProxyTypes." + RSEntityTypes.RSViewModelCommand.ToString();
            Type typeofCommand = resolver.Resolve(baseProxyTypeCommand);
            var props = this.GetPropertiesOfType(typeofCommand, false);
            // Each command-typed property gets a relay published on the sibling property with a
            // Command suffix, e.g. Save gives SaveCommand. A failure on one property is logged and
            // the loop continues.
            foreach (PropertyInfo comm in props)
            {
                try
                {
                    // The command object is captured now, but its Workflow.Activity.Value is read
                    // each time the relay executes.
                    dynamic commandValue = comm.GetValue(this, null);
                    var command = new RelayCommand<object>(obj => ExecuteCommand(commandValue.Workflow.Activity.Value, obj));
                    this.SetProperty(comm.Name + "Command", command);
                }
                catch (Exception x)
                {
                    _log.UnhandledException(x, "Initialize");
                }
            }

            // InitializeWorkflow is read from the immediate base type, and when set it runs with
            // this view model as its parameter.
            dynamic initWorkflow = GetType().BaseType.GetProperty("InitializeWorkflow").GetValue(this, null);
            if (initWorkflow != null)
                ExecuteCommand(initWorkflow.Activity.Value, this);
        }

        void ExecuteCommand(string workflowActivity, object parameter)
        {
            IComponent component = null;
            try
            {
                var args = new List<IProperty>();

                component = _compFactory.CreateComponent("root", workflowActivity);

                if (parameter != null)
                {
                    // The first component property whose declared type accepts the argument
                    // receives it. A null argument binds nothing.
                    var param = component.Properties.FirstOrDefault(p => p.DataType.IsAssignableFrom(parameter.GetType()));
                    if (param != null)
                    {
                        param.Value = parameter;
                        args.Add(param);
                    }
                }

                // The first property able to hold this view model receives it, giving the workflow
                // access to the view model.
                var vmomponent = component.Properties.FirstOrDefault(p => p.DataType.IsAssignableFrom(this.GetType()));

                if (vmomponent != null)
                {
                    vmomponent.Value = this;
                    args.Add(vmomponent);
                }
                
                if (args.Count > 0)
                    _executor.Execute(component, args.ToArray());
                else
                    _executor.Execute(component);

                // A failure the component records instead of throwing is logged here, while thrown
                // ones are caught below.
                if (component.UnhandledException != null)
                    _log.UnhandledException(component.UnhandledException, "ExecuteCommand");
            }
            catch (Exception ex)
            {
                _log.UnhandledException(ex, "ExecuteCommand");
            }
        }

        bool _disposed = false;

        /// <summary>
        /// The _disposed flag makes repeat calls no-ops. The refresh task is unregistered before
        /// the subclass hook runs, and errors from that hook are logged, not rethrown, so messenger
        /// and handler cleanup still happen.
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                _dispatcher.UnregisterContinuousGuiTask(_refreshTaskID, true);

                try
                {
                    Dispose(true);
                }
                catch (Exception ex)
                {
                    _log.UnhandledException(ex, "Dispose");
                }

                _container.Resolve<IMessenger>().Unregister(this);
                RemoveAllEventHandlers();
                if (_view != null)
                {
                    _container.Resolve<IDispatcherHelper>().Invoke(new Action(() => { _view = null; }));
                    if (_view != null)
                        ((FrameworkElement)_view).Loaded -= View_Loaded;
                }
                _popupService = null;
                _disposed = true;
            }
        }

        /// <summary>
        /// Subclass cleanup hook, called with true only from Dispose().
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        #region Sleep/Wakeup
        /// <summary>
        /// Clears the awake flag, disables the refresh task and detaches the Loaded handler before
        /// calling GoingToSleep.
        /// </summary>
        public void Sleep()
        {
            _isAwake = false;
            _dispatcher.DisableContinuousGuiTask(_refreshTaskID, false);
            if (View is FrameworkElement)
                ((FrameworkElement)View).Loaded -= View_Loaded;
            GoingToSleep();
        }

        public virtual void GoingToSleep()
        {
        }

        /// <summary>
        /// Runs the Sleep steps in reverse. The handler is attached and the flag set before
        /// WakingUp, and the refresh task is enabled only after that hook returns.
        /// </summary>
        public void Wakeup()
        {
            if (View is FrameworkElement)
                ((FrameworkElement)View).Loaded += View_Loaded;
            _isAwake = true;
            WakingUp();
            _dispatcher.EnableContinuousGuiTask(_refreshTaskID, true);
        }

        public virtual void WakingUp()
        {
        }
        #endregion

        /// <summary>
        /// Default interval passed to the refresh task registration in Initialize.
        /// </summary>
        public virtual int GetRefreshInterval()
        {
            return 10000;
        }

        void RefreshAction(IContinuousTaskResult obj)
        {
            Refresh(obj);
        }

        /// <summary>
        /// A non-null result that is not an IContinuousTaskResult fails the cast and is logged as a
        /// warning with the view model's Caption. Both that case and the default null result return
        /// null.
        /// </summary>
        IContinuousTaskResult RefreshCalculationAction(object obj)
        {
            var result = RefreshCalculation();
            if (result != null)
            {
                try
                {
                    return (IContinuousTaskResult)result;
                }
                catch (Exception ex)
                {
                    _log.Warning("Wrong return type from RefreshCalculation in the viewmodel named " + Caption + " current return type is " + result.GetType(), ex, "RefreshCalculationAction");
                }
            }
            return null;
        }

        /// <summary>
        /// Receives whatever the task delivers from the calculation step, which may be null.
        /// </summary>
        public virtual void Refresh(object obj)
        {
        }

        public virtual object RefreshCalculation()
        {
            return null;
        }

        [Display(AutoGenerateField = false)]
        public object ChildView { get; set; }


        [Display(AutoGenerateField = false)]
        public IView View
        {
            get { return _view; }
            // The value must not be null, since its DataContext is set to this view model
            // immediately.
            set
            {
                _view = value;
                _view.DataContext = this;
                RaisePropertyChanged("View");
            }
        }

        /// <summary>
        /// The handler detaches itself after ViewLoaded, so the hook runs at most once per Wakeup.
        /// </summary>
        void View_Loaded(object sender, RoutedEventArgs e)
        {
            ViewLoaded();
            if (View is FrameworkElement)
                ((FrameworkElement)View).Loaded -= View_Loaded;
        }

        public virtual void ViewLoaded()
        {
        }

        public IPopupService PopupService
        {
            get
            {
                return _popupService;
            }
            set
            {
                _popupService = value;
            }
        }

        /// <summary>
        /// True from Wakeup until the next Sleep, and false before the first Wakeup.
        /// </summary>
        public bool IsAwake
        {
            get
            {
                return _isAwake;
            }
        }
    }
}
