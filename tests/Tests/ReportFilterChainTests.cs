/*
 * Builds four report filter view models over a mocked data model and environment, joins them into
 * a filter graph in the order interval, group, first items, flatten, feeds one report row of
 * producing-unit intervals into the first filter and checks each filter's output down the chain.
 * The mocks answer item lookups by id, hand back every language string unchanged and collect the
 * log's unhandled exceptions into a list that must stay empty. The time filter's period has to
 * settle before the chain runs, so the test waits on its change event first. A final Decrease on
 * the first-items filter shows the flattened output following the new amount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.Scripting;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters;
using DataRepositoryShared;
using Moq;
using Unity;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A report's filters chained the way the report editor joins them (a connection hands each
    /// filter's result on to the next), run over rows the test gives: the time interval filter,
    /// group by dimension, take the first items and flatten the groups.
    /// </summary>
    public class ReportFilterChainTests
    {
        /// <summary>
        /// Every interval and the period hang from this day, and only whole hours are added to it,
        /// so the asserts compare plain hour numbers.
        /// </summary>
        static readonly DateTime Day = new DateTime(2024, 3, 4);

        /// <summary>A filter's record in a report template, new in the editor.</summary>
        class FilterInstance : RSProxyItem { }

        /// <summary>
        /// Moq turns the &amp;&amp; expression into property setups, so ID, Caption and
        /// EntityTypeID answer these values and every other member its default.
        /// </summary>
        static IRSProxyItem Entity(Guid id, string caption)
        {
            return Mock.Of<IRSProxyItem>(x => x.ID == id && x.Caption == caption && x.EntityTypeID == RSEntityTypes.RSProducingUnit);
        }

        /// <summary>
        /// One interval from fromHour to toHour on Day, tagged with the unit under the
        /// producing-unit dimension; for example (press, 6, 10) covers 06:00 to 10:00.
        /// </summary>
        static DimensionInterval Interval(IDataModel model, IRSProxyItem unit, int fromHour, int toHour)
        {
            var interval = new DimensionInterval { StartTime = Day.AddHours(fromHour), EndTime = Day.AddHours(toHour), Model = model };
            interval.AddDimension(RSEntityTypes.RSProducingUnit, unit.ID);
            return interval;
        }

        [Fact]
        public void TheChainKeepsThePeriodGroupsByUnitTakesTheFirstGroupsAndFlattensThem()
        {
            // Reading TestEnvironment.System makes its static setup run before any view model is
            // created.
            Assert.NotNull(TestEnvironment.System);
            var press = Entity(Guid.NewGuid(), "Press");
            var lathe = Entity(Guid.NewGuid(), "Lathe");
            var mill = Entity(Guid.NewGuid(), "Mill");
            // The unit type is an item as well, so its caption can be looked up; the test expects
            // it as the only name in AvailableDimensions.
            var unitType = Mock.Of<IRSProxyItem>(x => x.ID == RSEntityTypes.RSProducingUnit && x.Caption == "Producing unit");
            var model = new Mock<IDataModel>();
            // GetItem answers only for Guid.Empty and false as its other arguments; any other call
            // gets Moq's default null.
            foreach (var item in new[] { press, lathe, mill, unitType })
                model.Setup(m => m.GetItem(Guid.Empty, item.ID, false)).Returns(item);
            model.Setup(m => m.GetItems(RSEntityTypes.RSTimeFilters, true)).Returns(new List<IRSProxyItem>());

            var errors = new List<Exception>();
            var log = new Mock<ILog>();
            // Every exception reported through UnhandledException lands in errors, so a failure
            // caught inside a filter still fails the Assert.Empty after ExecuteFilter.
            log.Setup(x => x.UnhandledException(It.IsAny<Exception>(), It.IsAny<string>())).Callback((Exception e, string section) => errors.Add(e));
            var environment = new Mock<IEnvironment>();
            environment.SetupGet(x => x.Log).Returns(log.Object);
            environment.SetupGet(x => x.Model).Returns(model.Object);
            environment.SetupGet(x => x.IsServer).Returns(true);
            environment.Setup(x => x.GetLanguageString(It.IsAny<string>(), It.IsAny<bool>())).Returns((string text, bool add) => text);

            var container = new UnityContainer();
            var dispatcher = new LocalStorageTests.NoDispatcher();
            container.RegisterInstance<IDispatcherHelper>(dispatcher);
            container.RegisterInstance(log.Object);
            container.RegisterInstance(model.Object);
            container.RegisterInstance(environment.Object);
            container.RegisterInstance(new Mock<IPythonHost>().Object);
            container.RegisterInstance(new Mock<ITypeResolver>().Object);
            // The report model gets a log mock of its own, whose exceptions are not collected in
            // errors.
            var reportModel = new ReportModel(model.Object, environment.Object, new Mock<ILog>().Object);
            var editor = new RenderContext { DesignTimeMode = true };

            // Each filter gets its own new instance record with a fresh id.
            Func<IRSProxyItem> instance = () => new FilterInstance { ID = Guid.NewGuid(), EntityTypeID = RSEntityTypes.RSReportFilter, IsNew = true };
            var interval = new IntervalTimeFilterViewModel(container, dispatcher, instance(), editor);
            var group = new GroupByDimensionFilterViewModel(container, dispatcher, reportModel, instance(), editor);
            var first = new FirstOrDefaultFilterViewModel(container, dispatcher, instance(), editor);
            var flatten = new FlattenOutDimensionIntervalsFilterViewModel(container, dispatcher, instance(), editor);
            // The period 08-16 is chosen; the time filter tells its filter once the choice settles.
            var periodSet = new System.Threading.ManualResetEventSlim();
            // The handler is attached before either date changes, so the change event cannot be
            // missed.
            interval.TimeFilter.TimeFilterChanged += (s, e) => periodSet.Set();
            interval.TimeFilter.SelectionEndDate = Day.AddHours(16);
            interval.TimeFilter.SelectionStartDate = Day.AddHours(8);
            // Waits at most five seconds; false means the event never fired, and the test stops
            // here instead of failing later on the interval asserts.
            Assert.True(periodSet.Wait(5000));
            group.GroupedBySetting = "0:" + RSEntityTypes.RSProducingUnit;
            first.NumberOfItems = "2";
            first.SetCustomAmount(true);

            var graph = new FilterGraphCollection();
            var chain = new FilterViewModelBase[] { interval, group, first, flatten };
            foreach (var filter in chain)
                graph.AddFilter(filter);
            // Connections join neighbours in array order, so interval feeds group, group feeds
            // first and first feeds flatten.
            for (int i = 1; i < chain.Length; i++)
                graph.AddConnection(new FilterConnection(chain[i - 1], chain[i], null));

            // The rows: Press runs 06-10 and 12-14, Lathe 09-11 and 17-19 (after the period), Mill 15-19.
            var row = new ReportDataItem();
            row.DimensionIntervals = new List<DimensionInterval>
            {
                Interval(model.Object, press, 6, 10), Interval(model.Object, lathe, 9, 11),
                Interval(model.Object, press, 12, 14), Interval(model.Object, lathe, 17, 19), Interval(model.Object, mill, 15, 19),
            };
            // Only the first filter is given a source and executed; the later filters' results are
            // read without being executed themselves.
            interval.Source = new List<ReportDataItem> { row };
            interval.ExecuteFilter();
            Assert.Empty(errors);

            // The interval filter cut the intervals to the period and dropped the one after it.
            var cut = interval.FilteredSource.Single().DimensionIntervals.ToList();
            // Traced: Press 06-10 becomes 08-10, Lathe 09-11 and Press 12-14 stay, Mill 15-19
            // becomes 15-16 and Lathe 17-19 starts after 16 and is gone, leaving starts 8, 9, 12,
            // 15 and ends 10, 11, 14, 16.
            Assert.Equal(new[] { 8, 9, 12, 15 }, cut.Select(x => x.StartTime.Hour));
            Assert.Equal(new[] { 10, 11, 14, 16 }, cut.Select(x => x.EndTime.Hour));

            // The grouping filter offers the units' type it has seen and groups by the one its setting names.
            Assert.Equal(new[] { "Producing unit" }, group.AvailableDimensions.Select(x => x.Name));
            var groups = group.FilteredSource.ToList();
            // Groups are expected in the order their units first occur in the cut list; Press
            // holds two intervals.
            Assert.Equal(new[] { "Press", "Lathe", "Mill" }, groups.Select(x => x.GroupCaption));
            Assert.Equal(2, groups[0].DimensionIntervals.Count());
            // Each group must point back to the very row the interval filter produced, not to a
            // copy.
            Assert.Same(interval.FilteredSource.Single(), groups[0].Parent);

            // The first two groups are taken and flattened.
            Assert.Equal(2, first.FilteredSource.Count());
            var flat = flatten.FilteredSource.ToList();
            Assert.Equal(new[] { "Press", "Lathe" }, flat.Select(x => x.GroupCaption));
            Assert.All(flat, x => Assert.True(x.IsGrouped));
            // Press gives 2 hours (08-10) plus 2 (12-14), that is 4, and Lathe 2 (09-11); Mill is
            // absent because only two groups were taken.
            Assert.Equal(new[] { 4.0, 2.0 }, flat.Select(x => x.DimensionIntervals.Sum(d => (d.EndTime - d.StartTime).TotalHours)));

            // One group is taken when the amount is lowered; the flattened result follows.
            first.Decrease.Execute(null);
            // Decrease takes the amount from 2 to 1 and the flattened result follows without
            // another ExecuteFilter, so only Press is left.
            Assert.Equal(new[] { "Press" }, flatten.FilteredSource.Select(x => x.GroupCaption));
        }
    }
}
