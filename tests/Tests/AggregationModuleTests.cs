using System.Linq;
using System.Threading;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using Component.AggregationModule;
using Library.Data;
using Moq;
using Xunit;

namespace Tests
{
    public class AggregationModuleTests
    {
        /// <summary>
        /// The server initialises the module with its settings: the module connects to the
        /// aggregation server they name and boots its own framework on that server's data. No
        /// aggregation server answers on this machine, so the framework's data manager reports the
        /// failed download and asks the application to restart, which the module logs while the
        /// server keeps running.
        /// </summary>
        [Fact]
        public void AggregationFrameworkLoadsFromTheServerOfItsSettingsAndLogsTheRestartRequest()
        {
            var log = new Mock<ILog>();
            var system = Mock.Of<ISystemManager>(x => x.Log == log.Object);
            var manager = new AggregationManager();
            var settings = manager.GetDefaultComponentSettings();
            settings.Single(x => x.SettingName == "AggregationServerURL").Value = "127.0.0.1";

            manager.InitializeComponent(system, settings, 1);

            var restart = "The aggregation framework asked to restart the application";
            for (int i = 0; i < 300 && !log.Invocations.Any(x => x.Arguments.Contains(restart)); i++)
            {
                Thread.Sleep(100);
            }
            log.Verify(x => x.Write(LogItemType.ConnectionMessage, "No connection to the server 127.0.0.1", "Connection"));
            log.Verify(x => x.Warning(restart, nameof(AggregationApplication)));
            Assert.Null(manager.GetDataModel());
        }
    }
}
