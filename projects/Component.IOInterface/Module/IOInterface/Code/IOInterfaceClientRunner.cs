/*
 * Holds the shared state of a runner split over partial class files: the injected environment,
 * data model, log, event dispatcher and dispatcher helper, plus per-Guid dictionaries for cycle,
 * shift, work-time, stop and setup data. The constructor only stores its five dependencies. The IO
 * metric service client is resolved from the environment's Unity container on first access and
 * reused afterwards. The static ConnectedIOInterfaces property exposes one list that every
 * instance shares.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Event;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.Services;
using ALNEVIO.RSProduction.Framework.UI.Model;

using Library.DataRepositoryShared;
using Library.DataRepositoryShared.Syncronization;

using Microsoft.Practices.Unity;

namespace Module.IOInterface.Code
{
    public partial class IOInterfaceClientRunner
    {
        private IDataModel _model;
        private IEventDispatcher _eventDispatcher;
        private ILog _log;
        private Int64 _numberOfIOInterfaceChecks;
        private const int MAX_ID = 9999;

        /// <summary>
        /// Computed once per instance from the enum value, so the same name string is reused
        /// wherever the action name is needed.
        /// </summary>
        readonly string ioMetricActionName = DataRepositoryShared.RSEntityTypes.RSIOInterfaceIOMetricAction.ToString();

        //IOMetricServiceClient service consumer.
        IIOMetricServiceClient ioMetricService = null;

        /// <summary>
        /// All these caches are keyed by Guid and hold one kind of data each, so values for
        /// different keys stay separate.
        /// </summary>
        ThreadsafeGenericDictionary<Guid, List<object>> workTimesCache = new ThreadsafeGenericDictionary<Guid, List<object>>();
        ThreadsafeGenericDictionary<Guid, List<object>> shiftsCache = new ThreadsafeGenericDictionary<Guid, List<object>>();
        ThreadsafeGenericDictionary<Guid, RSStopItem> ongoingCategorizedStop = new ThreadsafeGenericDictionary<Guid, RSStopItem>();
        ThreadsafeGenericDictionary<Guid, object> lastCycleObjectCache = new ThreadsafeGenericDictionary<Guid, object>();
        ThreadsafeGenericDictionary<Guid, double> longestCycleTimeCache = new ThreadsafeGenericDictionary<Guid, double>();
        ThreadsafeGenericDictionary<Guid, double> shortestCycleTimeCache = new ThreadsafeGenericDictionary<Guid, double>();
        ThreadsafeGenericDictionary<Guid, long> setupCyclesCache = new ThreadsafeGenericDictionary<Guid, long>();

        /// <summary>
        /// Each ThreadsafeGuidDictionary tracks one current value, kept apart from the caches
        /// above.
        /// </summary>
        ThreadsafeGuidDictionary currentCycleItem = new ThreadsafeGuidDictionary();
        ThreadsafeGuidDictionary currentLongestCycleTime = new ThreadsafeGuidDictionary();
        ThreadsafeGuidDictionary currentShortestCycleTime = new ThreadsafeGuidDictionary();
        ThreadsafeGuidDictionary _currentProductionWorkTime = new ThreadsafeGuidDictionary();
        ThreadsafeGuidDictionary _currentSetupCycles = new ThreadsafeGuidDictionary();
        ThreadsafeGuidDictionary _currentLastCycleDate = new ThreadsafeGuidDictionary();
        IDispatcherHelper _dispatcherHelper;

        IEnvironment _environment;

        /// <summary>
        /// Dependencies are only stored here; nothing is resolved from the container until
        /// IOMetricServiceClient is first read.
        /// </summary>
        public IOInterfaceClientRunner(IEnvironment environment, IDataModel model, ILog log, IEventDispatcher eventDispatcher, IDispatcherHelper dispatcherHelper)
        {
            _environment = environment;
            _model = model;
            _log = log;
            _eventDispatcher = eventDispatcher;
            _dispatcherHelper = dispatcherHelper;
        }

        public IDataModel Model
        {
            get { return _model; }
        }

        /// <summary>
        /// Returns the static list itself rather than a copy, so changes made through it are seen
        /// by every instance.
        /// </summary>
        public static List<IOInterfaceUnit> ConnectedIOInterfaces
        {
            get { return _interfaceList; }
        }

        //Service consumer
        public IIOMetricServiceClient IOMetricServiceClient
        {
            get
            {
                // The first read resolves the client from the container, and later reads return
                // that same instance, so the registration only has to exist by the time of first
                // use.
                if (ioMetricService == null)
                    ioMetricService = _environment.Container.Resolve<IIOMetricServiceClient>();

                return ioMetricService;
            }
        }
    }
}
