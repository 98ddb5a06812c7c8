/*
 * Runs a periodic maintenance pass over producing units on a background task that starts when the
 * service is constructed. Initialize creates one shared instance, and only on its first call.
 * Construction also binds HandleEventAction to five item event types on the dispatcher. The
 * background loop polls every ten seconds until the framework is initialized, then repeats until
 * shutdown: it calls RunMaintenance when cleanup is enabled in settings, then sleeps for the
 * configured number of minutes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Event;
using ALNEVIO.RSProduction.Framework.UI.Model;
using DataRepositoryShared;

namespace Library.DataProxy.Model
{
    public partial class StopVerificationService
    {
        private IEventDispatcher eventDispatcher;
        private IDataModel dataModel;
        private IEnvironment environment;
        private ILog log;

        private Task stopVerificationCleanUpTask;

        /// <summary>
        /// Budget copied into changesRemaining at the start of every RunMaintenance call.
        /// </summary>
        private const int maxChangesPerRun = 100;

        /// <summary>
        /// Checked after each unit is processed; zero or less ends the current run.
        /// </summary>
        private int changesRemaining;

        // Member variable to store the singleton instance
        private static StopVerificationService instance;

        /// <summary>
        /// Later calls are ignored, even with different arguments.
        /// </summary>
        public static void Initialize(IEnvironment environment, IDataModel dataModel, IEventDispatcher eventDispatcher, ILog log)
        {
            if (instance == null)
            {
                instance = new StopVerificationService(environment, dataModel, eventDispatcher, log);
                instance.Log("StopVerificationService initialized");
            }
        }

        public StopVerificationService(IEnvironment environment, IDataModel dataModel, IEventDispatcher eventDispatcher, ILog log)
        {
            this.eventDispatcher = eventDispatcher;
            this.dataModel = dataModel;
            this.log = log;
            this.environment = environment;

            this.eventDispatcher.RegisterBinding(typeof(ItemAddedEvent), HandleEventAction);
            this.eventDispatcher.RegisterBinding(typeof(ItemAddedSyncedEvent), HandleEventAction);
            this.eventDispatcher.RegisterBinding(typeof(ItemSyncedEvent), HandleEventAction);
            this.eventDispatcher.RegisterBinding(typeof(ItemSavedEvent), HandleEventAction);
            this.eventDispatcher.RegisterBinding(typeof(ItemRemovedEvent), HandleEventAction);

            // Runs the loop on a thread-pool thread so the constructor returns at once; the loop
            // blocks that thread while it waits.
            stopVerificationCleanUpTask = Task.Run(() =>
            {
                StartStopVerificationCleanUpTask();
            });
        }

        private void StartStopVerificationCleanUpTask()
        {
            Log("Starting StopVerificationCleanUpTask");
            while (!environment.FrameworkInitialized)
                Task.Delay(TimeSpan.FromSeconds(10)).Wait();

            while (!environment.ShuttingDown)
            {
                Log("StopVerificationCleanUpTask running");
                if (environment.Settings.StopVerificationSettings.StopVerificationCleanUpActive)
                {
                    RunMaintenance();
                }

                // The period is read again on every pass, so a changed setting applies from the
                // next sleep. Shutdown is only noticed after the sleep ends.
                Task.Delay(TimeSpan.FromMinutes(environment.Settings.StopVerificationSettings.StopVerificationCleanUpTimePeriod)).Wait();
            }
        }

        private void Log(string message)
        {
            log.Information("[StopVerification] " + message, nameof(StopVerificationService));
        }

        public void RunMaintenance()
        {
            Log("Starting maintenance run");

            // Casting to dynamic lets Name and ID be read without a known type.
            var productionUnits = dataModel.GetItems(RSEntityTypes.RSPulseProducingUnit, true).Cast<dynamic>().ToList();

            changesRemaining = maxChangesPerRun;

            foreach (var productionUnit in productionUnits)
            {
                try
                {
                    Log($"Processing producing unit: {productionUnit.Name} (ID: {productionUnit.ID})");
                    StopMaintenanceOnProducingUnit(productionUnit);
                }
                catch (Exception ex)
                {
                    log.Error($"Error in RunMaintenance for producingunit: {productionUnit.ID.ToString()}", ex, nameof(StopVerificationService));
                }
                // This check also runs after a unit that threw. With a budget of 100, a unit that
                // leaves the count at 0 ends the run, and the remaining units wait for the next
                // pass.
                if (changesRemaining <= 0)
                {
                    Log("Stop verification max changes reached, stopping further processing.");
                    break;
                }
            }

            Log("Completed maintenance run");
        }
    }
}
