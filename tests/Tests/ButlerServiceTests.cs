using Component.ButlerService;
using PriroRia.Data;
using System.IO;
using System.Linq;
using System.Threading;
using Unity;
using Xunit;

namespace Tests
{
    public class ButlerServiceTests
    {
        /// <summary>
        /// The server hands the component its settings; the component builds the butler's own
        /// settings from them (job server URL under the installation's data API), then starts
        /// the butler once the framework is up, which registers those settings in the container.
        /// </summary>
        [Fact]
        public void ButlerStartsWithTheJobServerOfTheComponentSettings()
        {
            Directory.CreateDirectory("LocalStorage");
            var service = new ButlerService();
            var settings = service.GetDefaultComponentSettings();
            settings.Single(x => x.SettingName == "JobServerUrl").Value = "http://127.0.0.1:8799";
            settings.Single(x => x.SettingName == "CheckForJobDelay").Value = "20000";

            service.InitializeComponent(TestEnvironment.System, settings, TestEnvironment.InstallationID);

            for (int i = 0; i < 300 && !service.ButlerInitialized; i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(service.ButlerInitialized);
            var butlerSettings = TestEnvironment.System.Container.Resolve<IButlerSettings>();
            Assert.Equal("http://127.0.0.1:8799/270001/api/data/", butlerSettings.JobServerUrl);
            Assert.Equal("RSIntegrationServer", butlerSettings.TerminalType);
            Assert.Equal(20000, butlerSettings.CheckForJobDelay);
        }
    }
}
