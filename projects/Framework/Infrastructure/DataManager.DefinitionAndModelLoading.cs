/*
 * Loads the entity definitions from the store, builds the data model's type hierarchy from them,
 * then asks the store for the model, reporting each step as an information message.
 * LoadDefinitions fetches the definitions into _entityDefinitions, keyed by ID, and fills a fresh
 * tree that links each definition to its base type. DefinitionsLoaded then either continues with
 * LoadModel or publishes a FrameworkInitialized message that carries the error. LoadModel attaches
 * the store event handlers and requests the model for the startup module; a FrameworkReloadMessage
 * runs it again. A model reset that arrives after initialization is answered with a restart
 * request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;
using DataRepositoryShared.Syncronization;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Collections;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Messages;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using Common.Interfaces.Messages;
using Library.DataRepositoryShared;

namespace ALNEVIO.RSProduction.Framework.Infrastructure
{
    public partial class DataManager
    {
        /// <summary>
        /// Settings, connection-lost and connected events from the store only produce a logged
        /// information message that names the event args type.
        /// </summary>
        void _store_SettingsChangedEvent(object sender, SettingsChangedEventArgs e)
        {
            SendAndLogInformationMessage("SettingsChangedEventArgs");
        }

        void _store_ConnectionLostEvent(object sender, ConnectionLostEventArgs e)
        {
            SendAndLogInformationMessage("ConnectionLostEventArgs");
        }

        void _store_ConnectedEvent(object sender, ConnectedEventArgs e)
        {
            SendAndLogInformationMessage("ConnectedEventArgs");
        }

        private void FrameworkReloadMessageAction(FrameworkReloadMessage msg)
        {
            LoadModel();
        }

        public Dictionary<Guid, RSMetaEntity> EntityDefinitions
        {
            get { return _entityDefinitions; }
            set { _entityDefinitions = value; }
        }

        private void SendInformationMessage(string message)
        {
            // With no messenger the message is only logged by the caller. Otherwise it is sent
            // through the dispatcher helper.
            if (_messenger != null)
            {
                this._dispatcherHelper.Invoke(() =>
                {
                    this._messenger.Send<InformationMessage>(new InformationMessage { Message = message });
                });
            }
        }

        private void SendAndLogInformationMessage(string message)
        {
            _log.Information(message, "SendAndLogInformationMessage");
            SendInformationMessage(message);
        }

        /// <summary>
        /// Gives the parent name for a definition's node in the type hierarchy. A definition that
        /// is its own base, or whose base is a data proxy, goes under RSDataProxyItem. View-model
        /// and event proxies go under their own RSEntityTypes name. Any other base returns
        /// BaseTypeID.ToString(), which matches the ID-string key that LoadDefinitions gives the
        /// parent definition. Example: a definition whose BaseTypeID is another definition's ID is
        /// added as a child of that ID's string.
        /// </summary>
        private string GetBaseType(RSMetaEntity definition)
        {
            if (definition.ID == definition.BaseTypeID)
                return RSEntityTypes.RSDataProxyItem.ToString();

            if (definition.BaseTypeID == RSEntityTypes.RSDataProxyItem)
                return RSEntityTypes.RSDataProxyItem.ToString();

            if (definition.BaseTypeID == RSEntityTypes.RSViewModelProxyItem)
                return RSEntityTypes.RSViewModelProxyItem.ToString();

            if (definition.BaseTypeID == RSEntityTypes.RSEventProxyItem)
                return RSEntityTypes.RSEventProxyItem.ToString();

            return definition.BaseTypeID.ToString();
        }

        private void LoadDefinitions(object context)
        {
            SendAndLogInformationMessage("Load definitions started");
        
            // The exception is kept rather than rethrown, so DefinitionsLoaded runs on both paths
            // and can report the failure.
            Exception ex = null;
            try
            {
                _environment.Statistics.CurrentItem.LoadDefinitionsStarted = RSDateTime.Now;
                // ToDictionary throws if two definitions share an ID. That exception is caught
                // below and reported like a download error.
                _entityDefinitions = _store.GetCurrentDefinitions().ToDictionary(i => i.ID);
                _environment.Statistics.CurrentItem.LoadDefinitionsFinished = RSDateTime.Now;

                // The cast to the concrete DataModel gives access to _typeHierarchy. If the
                // container resolves a different IDataModel, the cast fails and is reported
                // through the same error path.
                DataModel dataModel = (DataModel)_container.Resolve<IDataModel>();
                // Each load starts a new tree, so a second load does not keep nodes from earlier
                // definitions.
                dataModel._typeHierarchy = new Tree<string>();

                foreach (RSMetaEntity definition in _entityDefinitions.Values.ToList())
                {
                    dataModel._typeHierarchy.Add(definition.ID.ToString(), GetBaseType(definition));
                }
            }
            catch (Exception ex2)
            {
                ex = ex2;
            }

            DefinitionsLoaded(ex);
        }

        /// <summary>
        /// On success the model is loaded next. On failure the framework is still marked as
        /// initialized, with a message holding the error text and exception. That same message is
        /// sent on the dispatcher, and then the parent process is notified.
        /// </summary>
        private void DefinitionsLoaded(Exception ex)
        {
            if (ex == null)
            {
                LoadModel();
            }
            else
            {
                _environment.FrameworkInitialized = true;
                _environment.FrameworkInitializedMessage = new FrameworkInitialized { Message = "Error while downloading entity definitions.", Error = ex };

                this._dispatcherHelper.Invoke(() =>
                {
                    this._messenger.Send<FrameworkInitialized>((FrameworkInitialized)_environment.FrameworkInitializedMessage);
                });
            
                NotifyParentProcess();
            }
        }

        [Obsolete]
        private void SaveModelMessageAction(SaveModelMessage message)
        {
            SaveModel();
        }

        [Obsolete]
        private void SaveNewItemMessageAction(SaveNewItemMessage message)
        {
            SaveNewItem(message.Items, message.callback);
        }

        public int FailedLoadModelAttempts { get; set; }

        private void ThrowNotSupportedException(string methodName)
        {
            throw new NotSupportedException(string.Format("The method: {0} is not supported", methodName));
        }

        /// <summary>
        /// Subscribes to the store events and then requests the model. The handlers must be
        /// attached before GetCurrentModel, or early packages and completion events could be
        /// missed. LoadModel is also called on every FrameworkReloadMessage, and each call removes the
        /// handlers before adding them, so each handler stays attached only once.
        /// </summary>
        private void LoadModel()
        {
            SendAndLogInformationMessage("Downloading data");

            _store.EntityPackageRecievedEvent -= new EntityPackageRecieved(_store_EntityPackageRecievedEvent);
            _store.PreInitLoadCompleteEvent -= new PreInitLoadComplete(_store_PreInitLoadCompleteEvent);
            _store.PostInitLoadCompleteEvent -= new PostInitLoadComplete(_store_PostInitLoadCompleteEvent);
            _store.DataModelResetEvent -= new DataModelReset(_store_DataModelResetEvent);

            _store.EntityPackageRecievedEvent += new EntityPackageRecieved(_store_EntityPackageRecievedEvent);
            _store.PreInitLoadCompleteEvent += new PreInitLoadComplete(_store_PreInitLoadCompleteEvent);
            _store.PostInitLoadCompleteEvent += new PostInitLoadComplete(_store_PostInitLoadCompleteEvent);
            _store.DataModelResetEvent += new DataModelReset(_store_DataModelResetEvent);

            // The progress messenger is recreated with one step on each call, so a reload starts
            // its progress over.
            PreInitProgress = new ProgressMessenger(1, "Downloading data", _messenger);

            // The pre-init start time is stamped just before the request, so the statistics cover
            // the model download.
            _environment.Statistics.CurrentItem.PreInitStarted = RSDateTime.Now;
            _store.GetCurrentModel(_environment.StartupModuleID);
        }

        void _store_DataModelResetEvent(object sender, DataModelResetEventArgs e)
        {
            // A reset is acted on only once the framework is initialized. A reset during the first
            // load sends no restart message.
            if (_environment.FrameworkInitialized)
            {
                this._dispatcherHelper.Invoke(() =>
                {
                    this._messenger.Send<RestartApplicationMessage>(new RestartApplicationMessage());
                });
            }
        }
    }
}
