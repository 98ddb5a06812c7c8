/*
 * Unit tests for client UI pieces: installation selection, terminal type selection, Excel cell
 * export, lap timing and the IO data analyzer. Most tests build their subject on a Unity container
 * from Container(), whose mocked dispatcher runs each action right away and whose log is a mock.
 * Each test then drives the subject through its properties and commands and checks the result. The
 * lap test records every item saved to a mocked data model. The analyzer test blocks a mocked time
 * series query so that two reloads overlap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Messages;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.Scripting;
using ALNEVIO.RSProduction.Framework.UI.Data;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.Services;
using ALNEVIO.RSProduction.Framework.UI.UIHelpers;
using ALNEVIO.RSProduction.Modules.ClientStartup;
using ALNEVIO.RSProduction.Modules.ClientStartup.ViewModel;
using DataRepositoryShared;
using Library.DataRepositoryShared;
using Moq;
using Xunit;

namespace Tests
{
    public class UiFrameworkTests
    {
        /// <summary>
        /// Builds the container most tests share: Invoke on the dispatcher calls the given action
        /// at once on the caller's thread, so work a view model queues for the UI thread is done
        /// when the call returns.
        /// </summary>
        private static IUnityContainer Container()
        {
            var dispatcher = new Mock<IDispatcherHelper>();
            dispatcher.Setup(d => d.Invoke(It.IsAny<Action>())).Callback<Action>(a => a());
            var container = new UnityContainer();
            container.RegisterInstance(dispatcher.Object);
            container.RegisterInstance(new Mock<ILog>().Object);
            return container;
        }

        [Fact]
        public void InstallationSelection_SelectIsEnabledOnlyWithASelectionAndCancelClearsIt()
        {
            var vm = new InstallationSelectionViewModel(Container());
            var item = new InstallationSelectionViewModel.InstallationItem { Id = Guid.NewGuid(), Name = "Plant", InstallationId = 1 };
            vm.Installations.Add(item);
            // An item in the list is not yet a selection, so Select stays disabled.
            Assert.False(vm.CanSelect);
            Assert.False(vm.SelectCommand.CanExecute(null));

            // Change notifications are recorded in order, so setting the selection must raise
            // SelectedInstallation before the CanSelect that depends on it.
            var changed = new List<string>();
            vm.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            vm.SelectedInstallation = item;
            Assert.True(vm.CanSelect);
            Assert.True(vm.SelectCommand.CanExecute(null));
            Assert.Equal(new[] { "SelectedInstallation", "CanSelect" }, changed);

            // Cancel drops the selection, which disables Select again.
            vm.CancelCommand.Execute(null);
            Assert.Null(vm.SelectedInstallation);
            Assert.False(vm.SelectCommand.CanExecute(null));
        }

        [Fact]
        public void SelectTerminalType_SavesTheChosenTypeWithTheOptionsAndStartsAsThatClientType()
        {
            // The window title is set through the dispatcher while the view model is built (no
            // window here), so the dispatcher runs actions only after construction.
            var run = false;
            var dispatcher = new Mock<IDispatcherHelper>();
            dispatcher.Setup(d => d.Invoke(It.IsAny<Action>())).Callback<Action>(a => { if (run) a(); });
            var container = new UnityContainer();
            container.RegisterInstance(dispatcher.Object);
            container.RegisterInstance(new Mock<ILog>().Object);
            var store = new Mock<ILocalDataStore>();
            // SetupAllProperties makes each store property keep the last value set, so what the
            // view model writes can be read back; StartIOModule and IsConfigured are seeded true
            // before the view model reads them.
            store.SetupAllProperties();
            store.Object.StartIOModule = true;
            store.Object.IsConfigured = true;
            container.RegisterInstance(store.Object);
            new RSPClientStartupModule(container).Initialize();

            var vm = new SelectTerminalTypeViewModel(store.Object, container, new Mock<IGuidedTourService>().Object);
            run = true;
            Assert.True(vm.StartIOModule);
            Assert.True(vm.IsConfigured);
            Assert.False(vm.StartInFullscreen);

            // Fullscreen is turned on and IsConfigured off before a type is chosen, so the stored
            // values show that choosing a type writes the view model's current options, not the
            // ones it started with.
            vm.StartInFullscreen = true;
            vm.IsConfigured = false;
            vm.SetTerminalType.Execute("RSPOperatorToolsModule");
            Assert.Equal("RSPOperatorToolsModule", store.Object.StartupModule);
            Assert.True(store.Object.StartInFullScreen);
            Assert.True(store.Object.StartIOModule);
            Assert.False(store.Object.IsConfigured);
            // Choosing a module name also switches the client type that RSClientInformation
            // reports; the second choice checks that the type follows the latest one.
            Assert.Equal(RSEntityTypes.RSOperatorToolClient, RSClientInformation.GetClientType());

            vm.SetTerminalType.Execute("RSPBigScreenModule");
            Assert.Equal(RSEntityTypes.RSBigScreenClient, RSClientInformation.GetClientType());

            // ClearSettings resets the options on the view model and empties the store exactly
            // once.
            vm.ClearSettings.Execute(null);
            Assert.False(vm.StartInFullscreen || vm.StartIOModule);
            store.Verify(s => s.ClearStorage(), Times.Once());
        }

        [Fact]
        public void ExcelExport_CellValuesTakeTheFormsASpreadsheetCellHolds()
        {
            // A 90 minute duration is exported as a fraction of a day, 90 / 1440 = 0.0625, with a
            // format that counts hours past 24, so the cell holds a number rather than text.
            var duration = new Telerik.Windows.Controls.GridView.GridViewCellExportingEventArgs(TimeSpan.FromMinutes(90));
            Library.GUIControls.Helpers.ExcelExportHelper.HandleElementExportingToDocument(null, duration);
            Assert.Equal(0.0625, duration.Value);
            var parameters = (Telerik.Windows.Controls.GridView.GridViewDocumentVisualExportParameters)duration.VisualParameters;
            Assert.Equal("[h]:mm:ss", parameters.Style.Format.FormatString);

            // NaN is written as the text "NaN", and a list as its items joined by commas.
            var notANumber = new Telerik.Windows.Controls.GridView.GridViewCellExportingEventArgs(double.NaN);
            Library.GUIControls.Helpers.ExcelExportHelper.HandleElementExportingToDocument(null, notANumber);
            Assert.Equal("NaN", notANumber.Value);

            var list = new Telerik.Windows.Controls.GridView.GridViewCellExportingEventArgs(new List<int> { 1, 2 });
            Library.GUIControls.Helpers.ExcelExportHelper.HandleElementExportingToDocument(null, list);
            Assert.Equal("1,2", list.Value);

            // A header cell keeps its value as it came, even when that value is NaN.
            var header = new Telerik.Windows.Controls.GridView.GridViewElementExportingToDocumentEventArgs(Telerik.Windows.Controls.GridView.ExportElement.HeaderCell, double.NaN);
            Library.GUIControls.Helpers.ExcelExportHelper.HandleElementExportingToDocument(null, header);
            Assert.Equal(double.NaN, header.Value);
        }

        /// <summary>
        /// The lap handed to RunLap, with its nested laps, the pages to open and a run count that
        /// starts at 1.
        /// </summary>
        public class Lap
        {
            public List<object> Laps { get; set; } = new List<object>();
            public List<object> Pages { get; set; } = new List<object>();
            public int LapRuns { get; set; } = 1;
        }

        /// <summary>
        /// The mocked model returns one of these for each CreateNew call, so the test can read back
        /// the lap and outcome set on each saved record.
        /// </summary>
        public class LapTime : RSProxyItem
        {
            public DateTime IntervalStart { get; set; }
            public DateTime IntervalEnd { get; set; }
            public object Lap { get; set; }
            public bool Successful { get; set; }
            public object User { get; set; }
            public string ClientVersion { get; set; }
            public int Duration { get; set; }
            public int ExecutedOrder { get; set; }
            public object EntityReference { get; set; }
            public object Laptime { get; set; }
        }

        [Fact]
        public void Laptime_ALapWhoseNestedLapFailsIsSavedAndReturnedAsFailed()
        {
            var good = new RSProxyItem { ID = Guid.NewGuid() };
            var broken = new RSProxyItem { ID = Guid.NewGuid() };
            var model = new Mock<IDataModel>();
            model.Setup(m => m.CreateNew(It.IsAny<Guid>())).Returns(() => new LapTime());
            var saved = new List<LapTime>();
            // Every saved item is kept in save order for the checks below.
            model.Setup(m => m.Save(It.IsAny<IRSProxyItem>())).Callback<IRSProxyItem>(i => saved.Add((LapTime)i));
            // A page reports loaded through the message's callback; the broken page fails to open.
            var messenger = new Mock<IMessenger>();
            messenger.Setup(m => m.Send(It.IsAny<NavigateMessage>())).Callback<NavigateMessage>(msg =>
            {
                // A page is opened by a NavigateMessage whose destination is the page ID; the good
                // page reports loaded by invoking the callback within the same call, and the
                // broken one throws instead.
                if ((Guid)msg.Destination == broken.ID) throw new InvalidOperationException("page does not open");
                ((LaptimeNavigateMessage)msg).callBack();
            });
            var container = Container();
            container.RegisterInstance(Mock.Of<IEnvironment>(e => e.Model == model.Object));
            container.RegisterInstance(messenger.Object);
            container.RegisterInstance(new Mock<IPythonHost>().Object);

            // The failure sits one level down: the outer lap's own page opens, but the page of its
            // nested lap does not.
            var nested = new Lap { Pages = { broken } };
            var lap = new Lap { Laps = { nested }, Pages = { good } };
            // The nested lap's failure carries up to the outer lap, so RunLap returns false.
            Assert.False(new BaseLaptime(container).RunLap(lap));
            // The nested lap is saved before the outer one and both are marked failed; saved
            // records without a Lap are left out of these checks.
            Assert.Equal(new[] { nested, lap }, saved.Where(s => s.Lap != null).Select(s => s.Lap));
            Assert.All(saved.Where(s => s.Lap != null), s => Assert.False(s.Successful));
        }

        [Fact]
        public void IODataAnalyzer_ClearingTheSessionDuringAReloadLetsBothReloadsFinish()
        {
            var session = new LapTime { IntervalStart = new DateTime(2024, 1, 1, 8, 0, 0), IntervalEnd = new DateTime(2024, 1, 1, 9, 0, 0) };
            // The session's first query waits until the session has been cleared.
            var fetching = new System.Threading.ManualResetEventSlim();
            var release = new System.Threading.ManualResetEventSlim();
            int calls = 0;
            var series = new Mock<Library.DataProxy.Model.ITimeSeriesService>();
            series.Setup(t => t.GetValues(It.IsAny<DateTime>(), It.IsAny<DateTime>(), It.IsAny<string[]>())).Returns(() =>
            {
                // Only the first GetValues call signals that fetching has begun and then blocks
                // until it is released or 5 seconds pass; later calls return an empty result at
                // once.
                if (System.Threading.Interlocked.Increment(ref calls) == 1) { fetching.Set(); release.Wait(5000); }
                return new ALNEVIO.RSProduction.Framework.Collections.DataLogValue[0];
            });
            var log = new Mock<ILog>();
            var analyzer = new Module.WPFUI.Framework.UI.ViewModel.IODataAnalyzerViewModel(Container(), Mock.Of<IEnvironment>(e => e.TimeSeriesService == series.Object && e.Log == log.Object));
            int reloads = 0;
            // Each finished reload is counted, atomically, by its PreviousSessionAvailable
            // notification.
            analyzer.PropertyChanged += (sender, e) => { if (e.PropertyName == "PreviousSessionAvailable") System.Threading.Interlocked.Increment(ref reloads); };

            analyzer.CurrentSession = session;
            Assert.True(fetching.Wait(5000));
            // The session is cleared while the first query is still blocked, which starts a second
            // reload on top of the first; only after that is the first query let go.
            analyzer.CurrentSession = null;
            release.Set();

            // Waits up to 10 seconds for both reloads to finish, stopping early if anything is
            // logged, since any log call fails the test.
            System.Threading.SpinWait.SpinUntil(() => reloads == 2 || log.Invocations.Count > 0, 10000);
            Assert.Empty(log.Invocations);
            Assert.Equal(2, reloads);
        }
    }
}
