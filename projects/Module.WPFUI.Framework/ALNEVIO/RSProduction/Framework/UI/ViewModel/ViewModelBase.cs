using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.Model;
using ALNEVIO.RSProduction.Framework.UI.View;
using ALNEVIO.RSProduction.Framework.Workflow;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Framework.UI.ViewModel
{
    /// <summary>
    /// Provides basic functionality for a WPF view model
    /// </summary>
    public abstract class ViewModelBase : PropertyChangedBase, IDisposable, IViewModelBase
    {
        private IUnityContainer _container;
        private bool _disposed;
        private bool _isBusy;
        private IPopupService _popupService;
        private IView _view;
        public RelayCommand<string> ExecuteWorkflow;
        private ILog _log;
        public IDispatcherHelper DispatcherHelper;
        private bool _isAwake;

        protected ViewModelBase(IUnityContainer container)
        {
            DispatcherHelper = container.Resolve<IDispatcherHelper>();

            _container = container;

            //Attach the relaycommand for workflow excution
            ExecuteWorkflow = new RelayCommand<string>(ExecuteWorkflowAction);

            //Resolve the logger
            _log = container.Resolve<ILog>();
        }

        /// <summary>
        /// Run a workflow by its unique identifier
        /// </summary>
        /// <param name="guid"></param>
        private void ExecuteWorkflowAction(string guid)
        {
            Guid workflowId;
            // Workflow execution is silently skipped when the executor or component factory is not
            // registered, or when the argument is not a valid Guid.
            if (_container.IsRegistered<IExecutor>() && _container.IsRegistered<Workflow.ComponentModel.IComponentFactory>() &&
                Guid.TryParse(guid, out workflowId))
            {
                // The workflow is looked up as an item under an empty parent id; the parse above
                // ensures only a well-formed id reaches the data model.
                var activityItem = ((dynamic)_container.Resolve<IDataModel>().GetItem(Guid.Empty, workflowId, false)).Activity;

                var root = _container.Resolve<ALNEVIO.RSProduction.Framework.Workflow.ComponentModel.IComponentFactory>().CreateComponent("root", activityItem);
                _container.Resolve<IExecutor>().Execute(root);
            }
        }

        /// <summary>
        /// For now... simply dispatch the NotifyPropertyChanged from the expression. This is a simple wrapper around
        /// dispatching the call.
        /// </summary>
        /// <param name="propertyExpression">Expression passed to the standard implementation</param>
        public virtual void NotifyPropertyChangedGUI(System.Linq.Expressions.Expression<Func<object>> propertyExpression)
        {

            // Property change notifications are marshalled to the UI thread so bindings update
            // safely from background work.
            DispatcherHelper.Invoke(() =>
            {
                NotifyPropertyChanged(propertyExpression);
            });
        }
        /// <summary>
        /// The typed form of the expression overload, dispatched the same way.
        /// </summary>
        public virtual void NotifyPropertyChangedGUI<T>(System.Linq.Expressions.Expression<Func<T>> propertyExpression)
        {
            DispatcherHelper.Invoke(() =>
            {
                NotifyPropertyChanged(propertyExpression);
            });
        }
        /// <summary>
        /// For now... simply dispatch the NotifyPropertyChanged from the property name... This is a simple wrapper around
        /// dispatching the call.
        /// </summary>
        /// <param name="propertyName">Property name</param>
        public virtual void NotifyPropertyChangedGUI([CallerMemberName] string propertyName = null)
        {
            DispatcherHelper.Invoke(() =>
            {
                NotifyPropertyChanged(propertyName);
            });

        }

        /// <summary>
        /// Object to represent the menu item this view model is linked to
        /// </summary>
        public dynamic MenuItem { get; set; }


        /// <summary>
        /// Gets or sets the busy indicator status
        /// </summary>
        /// <value></value>
        [Browsable(false)]
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }

            set
            {
                // Notification fires only on a real change, avoiding redundant binding updates.
                if (_isBusy != value)
                {
                    _isBusy = value;
                    NotifyPropertyChanged(() => IsBusy);
                }
            }
        }


        /// <summary>
        /// Called once the popup service is attached.
        /// </summary>
        protected virtual void PopupServiceAttached()
        {
        }

        /// <summary>
        /// Gets or sets the caption.
        /// </summary>
        /// <value></value>
        [Browsable(false)]
        public virtual string Caption { get; set; }

        /// <summary>
        /// Gets or sets the popaup service.
        /// </summary>
        /// <value>The popaup service.</value>
        [Browsable(false)]
        public IPopupService PopupService
        {
            get { return _popupService; }
            set
            {
                _popupService = value;
                // The attach hook runs only for a non-null service, so clearing the service does
                // not call it.
                if (value != null) PopupServiceAttached();
            }
        }

        /// <summary>
        /// Gets or sets the view.
        /// </summary>
        /// <value></value>
        [Browsable(false)]
        public IView View
        {
            get { return _view; }
            set
            {
                _view = value;

                if (_view != null)
                {
                    // Setting the DataContext binds the view to this instance; each assignment
                    // adds another Loaded handler, so assigning the same view twice raises
                    // ViewLoaded twice.
                    _view.DataContext = this;

                    if (View is FrameworkElement)
                    {
                        ((FrameworkElement)View).Loaded += ViewModelBase_Loaded;

                    }
                }
            }
        }

        public event EventHandler ViewLoaded;

        void ViewModelBase_Loaded(object sender, RoutedEventArgs e)
        {
            if (ViewLoaded != null) ViewLoaded(this, new EventArgs());
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            // The cast assumes the view is a FrameworkElement, which the View setter only checks
            // before subscribing; a cast failure here throws before Dispose(true) runs.
            if (View != null)
            {
                ((FrameworkElement)View).Loaded -= ViewModelBase_Loaded;
            }

            Dispose(true);
        }

        /// <summary>
        /// Gets a value indicating whether this instance is awake.
        /// </summary>
        /// <value><c>true</c> if this instance is awake; otherwise, <c>false</c>.</value>
        [Browsable(false)]
        public bool IsAwake
        {
            get { return _isAwake; }
        }

        public void Sleep()
        {
            // The subclass hook runs while IsAwake is still true; the flag changes only after it
            // returns.
            GoingToSleep();
            _isAwake = false;
        }

        public void Wakeup()
        {
            // call the virtual method for subclasses
            WakingUp();
            // WakingUp runs while IsAwake is still false, so subclasses can still see the previous
            // state.
            _isAwake = true;
        }

        /// <summary>
        /// Disposes the specified disposing.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    try
                    {
                        // Unregistering from the messenger first stops further messages from
                        // reaching a view model that is being torn down.
                        _container.Resolve<IMessenger>().Unregister(this);
                        RemoveAllEventHandlers();

                        if (_view != null)
                        {
                            //Look for a public Dispose method on the view
                            System.Reflection.MethodInfo mi = _view.GetType().GetMethod("Dispose");

                            if (mi != null)
                            {
                                try
                                {
                                    mi.Invoke(_view, null);
                                }
                                catch(Exception ex)
                                {
                                    TryLogException(ex);
                                }

                            }

                            // The view field is cleared through the dispatcher so the change
                            // happens on the UI thread that owns the view.
                            _container.Resolve<IDispatcherHelper>().Invoke(() => { _view = null; });
                        }
                    }
                    catch (Exception ex)
                    {
                        TryLogException(ex);
                    }

                    _popupService = null;
                }
                // The flag makes repeated Dispose calls harmless for the cleanup above.
                _disposed = true;
            }
        }

        /// <summary>
        /// Logs an exception if this class had a default log
        /// </summary>
        /// <param name="ex">Exception</param>
        private void TryLogException(Exception ex)
        {
            // Logging is attempted only when a logger is registered, so exceptions during disposal
            // are dropped when none is available.
            if (_container.IsRegistered<ILog>())
            {
                _container.Resolve<ILog>().UnhandledException(ex, "TryLogException");
            }
        }


        /// <summary>
        /// Called so subclasses can handle going to sleep
        /// </summary>
        protected virtual void GoingToSleep()
        {
        }

        #region Parameter Management


        private Dictionary<string, object> _parameters = new Dictionary<string, object>();

        [Browsable(false)]
        public System.Collections.Generic.Dictionary<string, object> Parameters
        {
            get
            {
                // The setter accepts null, so the getter recreates an empty dictionary rather than
                // returning null.
                if (_parameters == null)
                {
                    _parameters = new Dictionary<string,object>();
                }
                return _parameters;
            }

            set
            {
                _parameters = value;
            }

        }

        public void TrySetParameters(object fromObj)
        {
            dynamic proxyItem = fromObj;

            // The dynamic access to BaseTypeID runs only after the IRSProxyItem check succeeds,
            // because && short-circuits; any other object skips this branch without a runtime
            // binder error.
            if (fromObj is IRSProxyItem && proxyItem.BaseTypeID == DataRepositoryShared.RSEntityTypes.RSPage)
            {
                IEnumerable<dynamic> pageParameters = proxyItem.PageParameters;

                if (pageParameters != null && pageParameters.Count() > 0)
                {
                    foreach (var dm in pageParameters)
                    {
                        // Dictionary.Add throws ArgumentException on a duplicate key, so two page
                        // parameters with the same caption, or a caption already in Parameters,
                        // abort the rest of the loop; a null caption throws ArgumentNullException.
                        Parameters.Add(dm.Caption, dm);
                    }
                }
            }

            // These checks are independent ifs, so an object matching more than one shape adds its
            // entries once per matching branch.
            if (fromObj is IEnumerable<IRSProxyItem>)
            {
                foreach (var o in (fromObj as IEnumerable<IRSProxyItem>))
                {
                    Parameters.Add(o.Caption, o);
                }
            }

            if (fromObj is System.Collections.Generic.List<object>)
            {
                foreach (var o in (fromObj as System.Collections.Generic.List<object>))
                {
                    // Entries are keyed by ToString(), so two items with equal text collide and
                    // the second Add throws.
                    Parameters.Add(o.ToString(), o);
                }
            }

            if (fromObj is System.Collections.IDictionary)
            {
                System.Collections.IDictionary kvps = fromObj as System.Collections.IDictionary;

                foreach (var o in kvps.Keys)
                {
                    // Keys keep only their string form; two distinct keys with the same text cause
                    // a duplicate-key exception here.
                    Parameters.Add(o.ToString(), kvps[o]);
                }
            }

        }

        public object GetParameterValue(string name)
        {
            if (Parameters.ContainsKey(name))
            {
                object p = Parameters[name];


                if (p is IRSProxyItem)
                {
                    if ((p as IRSProxyItem).BaseTypeID == DataRepositoryShared.RSEntityTypes.RSPageParameter)
                    {
                        // Page parameters stored as proxy items are unwrapped to their current
                        // value; any other stored object, including proxy items of another type,
                        // is returned as is.
                        return ((dynamic)p).GetValue();
                    }
                }
                return p;
            }

            // A missing name yields null, which callers cannot tell apart from a parameter stored
            // with a null value.
            return null;
        }


        #endregion

        /// <summary>
        /// Called so subclasses can handle waking up
        /// </summary>
        protected virtual void WakingUp()
        {

        }
    }
}
