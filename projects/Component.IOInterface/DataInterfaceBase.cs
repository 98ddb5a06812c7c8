/*
 * Defines the shared base for data-interface IO units, which connect to a data source, read and
 * write values, and keep subscriptions for input items. The constructor captures the current
 * framework environment. Concrete subclasses supply the connection, read, write and subscription
 * logic through the abstract members. The base holds thread-safe, Guid-keyed caches of input items
 * and their last read values.
 */
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Library.DataRepositoryShared.Syncronization;
using System;
using System.Collections.Generic;

namespace Component.IOInterface
{

	public abstract partial class DataInterfaceBase: Module.IOInterface.Code.IIOUnit
    {
        #region Protected variables 


        #endregion
        #region Public variables 

        public IEnvironment _environment;
        private DateTime lastTagUpdate;
        private DateTime lastInputUpdate;
        private DateTime lastInputRead;
        private DateTime lastStatusRead;
        private string[] inputNames = new string[0];

        internal bool cancelExecution = false;

        public int MaxReadAmount = 50;

        public dynamic CurrentDataInterfaceEntity;


        #endregion

        public DataInterfaceBase()
        {
            // Taken once at construction, so each instance keeps the environment that was current
            // when it was created.
            _environment = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current;
        }

        public abstract Guid ServerTypeGuid { get; }
        #region Cached values
        internal ThreadsafeGenericGuidDictionary<DataInterfaceInputItem> dataInterfaceInputItems = new ThreadsafeGenericGuidDictionary<DataInterfaceInputItem>();
        /// <summary>
        /// Keeps each input's last read value as a string, keyed by the same Guids as the input
        /// item cache.
        /// </summary>
        internal ThreadsafeGenericGuidDictionary<string> lastReadValue = new ThreadsafeGenericGuidDictionary<string>();
        #endregion
        #region Public properties 

        /// <summary>
        /// Without an entity, a UnitModel of "X" yields "X unknown"; with caption "Line1" it yields
        /// "X Line1". Caption is bound at runtime because the entity is dynamic.
        /// </summary>
        public string LogSection => CurrentDataInterfaceEntity == null ? UnitModel + " unknown" : UnitModel + " " + CurrentDataInterfaceEntity.Caption;
        #endregion

        /// <summary>
        /// Starts at the time the instance is constructed.
        /// </summary>
        private DateTime lastStatusChange = RSDateTime.Now;

        private dynamic iointerfaceInstance;

        private bool hasEventCounterFilter;
        private bool hasEventCounterFilterIsSet;

        #region Public functions        
        public abstract string Write(string newState, IRSProxyItem tag);
        public abstract Module.IOInterface.Code.IIOUnit clone();
        public abstract string UnitModel { get; }
        /// <summary>
        /// Maps the interface input entity to a node id usable with this datasource
        /// </summary>
        public abstract object ExtractNodeId(object inputEntity);
        public abstract bool VerifySubscription(DataInterfaceInputItem inputItem);
        public abstract void RefreshSubscription(DataInterfaceInputItem inputItem, bool remove);
        public abstract void Connect();
        public abstract void Disconnect();
        /// <summary>
        /// The optional flag defaults to false, so callers must opt in to having errors thrown.
        /// </summary>
        public abstract void Read(List<DataInterfaceInputItem> inputs, bool throwError = false); // Collective read
        public abstract object Read(object input); // Individual Read
        public abstract bool Connected { get; }

        #endregion

        #region private functions 

        #endregion

    }
}
