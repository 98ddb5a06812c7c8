/*
 * Records client statistics into a single ClientStatistic instance that the constructor creates
 * and CurrentItem hands out. Counter methods use Interlocked to increment, add to or overwrite the
 * item's internal fields, so concurrent callers do not lose updates. Each then raises a change
 * event for that one property, but only while NotifyEnabled is true, and it starts false. The
 * constructor also hooks the AppDomain first-chance and unhandled exception events and registers
 * the service on the environment as its Statistics. Enable captures the data store ID as session
 * ID and loads the terminal item; UpdateWithEnvironmentVariables later copies these onto the item
 * along with memory use and the current user.
 */
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.Model;
using DataRepositoryShared.Syncronization;
using Microsoft.Practices.Unity;
using System;
using System.Threading;

namespace ALNEVIO.RSProduction.Framework.Infrastructure
{
    public class ClientStatisticService : IClientStatisticService
    {
        IUnityContainer _container;
        IDataModel _model;
        IEnvironment _environment;
        ClientStatistic _currentItem;
        /// <summary>
        /// The environment must be the concrete UI.Model.Environment, otherwise the cast that sets
        /// Statistics throws InvalidCastException. The dispatcher is not kept here; it is passed
        /// into the statistic item, which uses it to raise events.
        /// </summary>
        public ClientStatisticService(IUnityContainer container, IDataModel model, IEnvironment environment, IDispatcherHelper dispatcher)
        {
            _container = container;
            _model = model;
            _environment = environment;
            _currentItem = new ClientStatistic(dispatcher);
            // These handlers attach to process-wide AppDomain events, and nothing in this class
            // detaches them.
            System.AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            System.AppDomain.CurrentDomain.FirstChanceException += CurrentDomain_FirstChanceException;
            ((UI.Model.Environment)_environment).Statistics = this;
        }

        /// <summary>
        /// Runs for each thrown exception before any catch block, so the count includes exceptions
        /// that are later handled. It does only an atomic increment and an optional notification.
        /// </summary>
        private void CurrentDomain_FirstChanceException(object sender, System.Runtime.ExceptionServices.FirstChanceExceptionEventArgs e)
        {
            Interlocked.Increment(ref _currentItem._firstChanceExceptions);
            if(_notifyEnabled)
            {
                _currentItem.NotifyPropertyChanged("FirstChanceExceptions");
            }
        }

        /// <summary>
        /// Counts exceptions that reached the AppDomain without being caught.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Interlocked.Increment(ref _currentItem._unhandledExceptions);
            if (_notifyEnabled)
            {
                _currentItem.NotifyPropertyChanged("UnhandledExceptions");
            }
        }

        /// <summary>
        /// False by default. Until it is set true, counters change silently and bound views see new
        /// values only by reading the properties again.
        /// </summary>
        bool _notifyEnabled = false;
        public bool NotifyEnabled
        {
            get { return _notifyEnabled; }
            set { _notifyEnabled = value; }
        }
        readonly object _theLock = new object();
        bool _enabled = true;
        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        /// <summary>
        /// Returned as object, so callers need a cast to ClientStatistic or dynamic access, as
        /// LastUpdate does.
        /// </summary>
        public object CurrentItem
        {
            get
            {
                return GetItem();
            }
        }
        /// <summary>
        /// Both stay null until Enable runs.
        /// </summary>
        string _sessionID;
        IRSProxyItem _terminal;
        private object GetItem()
        {
            return _currentItem;
        }
        /// <summary>
        /// Assigns through dynamic, so property names are bound at run time. Memory use comes from
        /// GC.GetTotalMemory(false), which reads without forcing a collection. The user is looked
        /// up in the model by the environment's CurrentUserID, and the terminal is copied only when
        /// Enable has loaded one. The empty catch swallows any failure, so assignments made before
        /// the failing step remain and the rest are skipped.
        /// </summary>
        private void UpdateWithEnvironmentVariables(dynamic item)
        {
            try
            {
                item.MemoryUsage = GC.GetTotalMemory(false);
                item.CurrentUser = _model.GetItem(Guid.Empty, _environment.CurrentUserID, false);
                if (_terminal != null)
                    item.Terminal = _terminal;
                item.SessionID = _sessionID;
            }
            catch { }
        }

        /// <summary>
        /// Stamps the item's LastTimeStamp with RSDateTime.Now through a dynamic cast of
        /// CurrentItem.
        /// </summary>
        private void LastUpdate()
        {
            ((dynamic)CurrentItem).LastTimeStamp = RSDateTime.Now;
        }

        public void UpdateEnvironmentVariables()
        {
        }

        /// <summary>
        /// This pattern is shared by the counter methods below: an atomic increment of the item's
        /// field, then a change event for that property only when NotifyEnabled is true.
        /// </summary>
        public void EventThrown()
        {
            Interlocked.Increment(ref _currentItem._eventsThrown);
            if (_notifyEnabled)
            {
                _currentItem.NotifyPropertyChanged("EventsThrown");
            }
        }

        public void WorkflowExecuted()
        {
            Interlocked.Increment(ref _currentItem._workflowExecutions);
            if (_notifyEnabled)
            {
                _currentItem.NotifyPropertyChanged("WorkflowExecutions");
            }
        }

        public void WorkflowExecutionFailed()
        {
            Interlocked.Increment(ref _currentItem._workflowExecutionsFailed);
            if (_notifyEnabled)
            {
                _currentItem.NotifyPropertyChanged("WorkflowExecutionsFailed");
            }
        }

        public void ExceptionThrown()
        {
            Interlocked.Increment(ref _currentItem._exceptionsThrown);
            if (_notifyEnabled)
            {
                _currentItem.NotifyPropertyChanged("ExceptionsThrown");
            }
        }

        public void PythonScriptExecuted()
        {
            Interlocked.Increment(ref _currentItem._pythonScriptExecutions);
            if (_notifyEnabled)
            {
                _currentItem.NotifyPropertyChanged("PythonScriptExecutions");
            }
        }

        public void PythonScriptExecutionFailed()
        {
            Interlocked.Increment(ref _currentItem._pythonScriptExecutionsFailed);
            if (_notifyEnabled)
            {
                _currentItem.NotifyPropertyChanged("PythonScriptExecutionsFailed");
            }
        }
        public void ItemCreated()
        {
            Interlocked.Increment(ref _currentItem._createdItems);
            if (_notifyEnabled)
            {
                _currentItem.NotifyPropertyChanged("CreatedItems");
            }            
        }
        public void ItemSaved()
        {
            Interlocked.Increment(ref _currentItem._savedItems);
            if (_notifyEnabled)
            {
                _currentItem.NotifyPropertyChanged("SavedItems");
            }
        }
        public void NewItemSaved()
        {
            Interlocked.Increment(ref _currentItem._savedNewItems);
            if (_notifyEnabled)
            {
                _currentItem.NotifyPropertyChanged("SavedNewItems");
            }
        }
        public void ItemDeleted()
        {
            Interlocked.Increment(ref _currentItem._deletedItems);
            if (_notifyEnabled)
            {
                _currentItem.NotifyPropertyChanged("DeletedItems");
            }
        }
        /// <summary>
        /// Resolves IDataStore from the Unity container on each call and stores its ID as a string,
        /// then loads the terminal by the environment's TerminalID. If resolving or loading throws,
        /// the exception propagates after _enabled has already been set to true.
        /// </summary>
        public void Enable()
        {
            _enabled = true;
            _sessionID = _container.Resolve<IDataStore>().ID.ToString();
            _terminal = _model.GetItem(_environment.TerminalID);
        }

        /// <summary>
        /// Only clears the flag; the session ID and terminal keep their values.
        /// </summary>
        public void Disable()
        {
            _enabled = false;
        }

        /// <summary>
        /// The hub and server request counters below follow the same increment-and-notify pattern.
        /// </summary>
        public void GetCurrentSettingsExecuted()
        {
            Interlocked.Increment(ref _currentItem._getCurrentSettings);
            if (_notifyEnabled)
            {
                _currentItem.NotifyPropertyChanged("GetCurrentSettings");
            }
        }

        public void GetDefinitionsFromHubExecuted()
        {
            Interlocked.Increment(ref _currentItem._getDefinitionsFromHub);
            if (_notifyEnabled)
            {
                _currentItem.NotifyPropertyChanged("GetDefinitionsFromHub");
            }
        }

        public void GetModelPackageExecuted()
        {
            Interlocked.Increment(ref _currentItem._getModelPackage);
            if (_notifyEnabled)
            {
                _currentItem.NotifyPropertyChanged("GetModelPackage");
            }
        }

        public void GetModelSizeExecuted()
        {
            Interlocked.Increment(ref _currentItem._getModelSize);
            if (_notifyEnabled)
            {
                _currentItem.NotifyPropertyChanged("GetModelSize");
            }
        }

        public void SendChangeRecievedExecuted()
        {
            Interlocked.Increment(ref _currentItem._sendChangeRecieved);
            if (_notifyEnabled)
            {
                _currentItem.NotifyPropertyChanged("SendChangeRecieved");
            }
        }

        public void SendCheckInMessageExecuted()
        {
            Interlocked.Increment(ref _currentItem._sendCheckInMessage);
            if (_notifyEnabled)
            {
                _currentItem.NotifyPropertyChanged("SendCheckInMessage");
            }
        }

        public void SendGetServerTimeExecuted()
        {
            Interlocked.Increment(ref _currentItem._sendGetServerTime);
            if (_notifyEnabled)
            {
                _currentItem.NotifyPropertyChanged("SendGetServerTime");
            }
        }

        public void SendNewChangesExecuted()
        {
            Interlocked.Increment(ref _currentItem._sendNewChanges);
            if (_notifyEnabled)
            {
                _currentItem.NotifyPropertyChanged("SendNewChanges");
            }
        }

        public void SendResetChangesOnClientExecuted()
        {
            Interlocked.Increment(ref _currentItem._sendResetChangesOnClient);
            if (_notifyEnabled)
            {
                _currentItem.NotifyPropertyChanged("SendResetChangesOnClient");
            }
        }

        /// <summary>
        /// Uses Exchange, so the item holds the last amount passed in rather than a total: calls
        /// with 5 and then 3 leave 3.
        /// </summary>
        public void SyncClientChangesRecievedExecuted(long amount)
        {
            Interlocked.Exchange(ref _currentItem._syncClientChangesRecieved, amount);
            if (_notifyEnabled)
            {
                _currentItem.NotifyPropertyChanged("SyncClientChangesRecieved");
            }
        }

        /// <summary>
        /// Same overwrite behaviour as SyncClientChangesRecievedExecuted.
        /// </summary>
        public void SyncClientChangesResentExecuted(long amount)
        {
            Interlocked.Exchange(ref _currentItem._syncClientChangesResent, amount);
            if (_notifyEnabled)
            {
                _currentItem.NotifyPropertyChanged("SyncClientChangesResent");
            }
        }

        public void SyncClientChangesSentExecuted(long amount)
        {
            Interlocked.Exchange(ref _currentItem._syncClientChangesSent, amount);
            if (_notifyEnabled)
            {
                _currentItem.NotifyPropertyChanged("SyncClientChangesSent");
            }
        }

        public void OEEItemCalculated()
        {
            Interlocked.Increment(ref _currentItem._oEEItemCalculated);
            if (_notifyEnabled)
            {
                _currentItem.NotifyPropertyChanged("OEEItemCalculated");
            }
        }

        public void WebserviceCallFailed()
        {
            Interlocked.Increment(ref _currentItem._webserviceCallFailed);
            if (_notifyEnabled)
            {
                _currentItem.NotifyPropertyChanged("WebserviceCallFailed");
            }
        }

        /// <summary>
        /// Counts one call per invocation. Failures are counted separately by WebserviceCallFailed
        /// and are not subtracted here.
        /// </summary>
        public void WebserviceTotalCalls()
        {
            Interlocked.Increment(ref _currentItem._webserviceTotalCalls);
            if (_notifyEnabled)
            {
                _currentItem.NotifyPropertyChanged("WebserviceTotalCalls");
            }
        }

        /// <summary>
        /// Adds the waiting time atomically after casting it to long, which discards the fraction.
        /// Calls with 12.9 and then 7.4 add 12 and 7, so the total grows by 19, not 20.3.
        /// </summary>
        public void WebserviceTotalWaitingTime(double milliseconds)
        {
            Interlocked.Add(ref _currentItem._webserviceTotalWaitingTime, (long)milliseconds);
            if (_notifyEnabled)
            {
                _currentItem.NotifyPropertyChanged("WebserviceTotalWaitingTime");
            }
        }

        /// <summary>
        /// Overwrites the queue length with the latest amount using the int overload of Exchange.
        /// </summary>
        public void SetEventDispatcherQueue(int amount)
        {
            Interlocked.Exchange(ref _currentItem._eventDispatcherQueue, amount);
            if (_notifyEnabled)
            {
                _currentItem.NotifyPropertyChanged("EventDispatcherQueue");
            }
        }

        /// <summary>
        /// Same overwrite behaviour. The event is raised here rather than by the item's setter,
        /// which this write bypasses.
        /// </summary>
        public void SetEventDispatcherWorkerThreads(int amount)
        {
            Interlocked.Exchange(ref _currentItem._eventDispatcherWorkerThreads, amount);
            if (_notifyEnabled)
            {
                _currentItem.NotifyPropertyChanged("EventDispatcherWorkerThreads");
            }
        }
    }
}
