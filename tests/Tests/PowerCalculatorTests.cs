/*
 * One test resolves PowerCalculator from a Unity container holding a mocked environment, a mocked
 * time series client and a mocked log. It loads three hourly energy readings for one power source,
 * then checks the totals and the breakdown by producing unit and by source. The mocked data model
 * answers GetItems for each entity type from fixed lists and answers GetItem by looking up the
 * item's id. The time series client returns readings only for queries that name the meter's id.
 * The nested classes carry the properties the test fills in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Services;
using ALNEVIO.RSProduction.Framework.UI.Model;
using DataRepositoryShared;
using Moq;
using Unity;
using Xunit;

namespace Tests
{
    public class PowerCalculatorTests
    {
        /// <summary>
        /// Caption returns Name, so each item's caption is the name the test gives it, such as
        /// "Press 1".
        /// </summary>
        public class Item : RSProxyItem
        {
            public string Name { get; set; }
            public override string Caption => Name;
        }

        public class Metric : Item
        {
            public object PhysicalUnit { get; set; }
        }

        /// <summary>
        /// A source ties a producing unit to its metered series and energy type. Distribution 0.5
        /// is expected to halve every reading assigned to the unit.
        /// </summary>
        public class PowerSource : Item
        {
            public Item ProducingUnit { get; set; }
            public Metric WattHourSerie { get; set; }
            public Metric WattSerie { get; set; }
            public double Distribution { get; set; }
            public Item EnergyType { get; set; }
            public double WattHourThreshold { get; set; }
            public double WattThreshold { get; set; }
        }

        /// <summary>
        /// One type serves both dated series: price rows fill Price and CO2e rows fill Value.
        /// </summary>
        public class DatedValue : Item
        {
            public Item EnergyType { get; set; }
            public DateTime Date { get; set; }
            public double Price { get; set; }
            public double Value { get; set; }
        }

        public class Currency { public string ShortName { get; set; } }
        /// <summary>
        /// The environment mock returns these settings; PriceCurrency.ShortName is expected to come
        /// back as data.Currency.
        /// </summary>
        public class EnergySettings
        {
            public bool UseFixedPrice { get; set; }
            public object EmissionLocation { get; set; }
            public Currency PriceCurrency { get; set; }
        }
        public class Settings { public EnergySettings EnergySettings { get; set; } }
        public class Installation { public long InstallationID { get; set; } }

        /// <summary>
        /// The energy type item uses Electricity as its ID, and GetItems under EnergyTypes returns
        /// that item.
        /// </summary>
        static readonly Guid Electricity = new Guid("c8752320-5917-4710-be3b-2f70b551e33c");
        static readonly Guid EnergyTypes = new Guid("02e13860-79f9-48e8-b977-18ae4930854d");

        // One unit fed by one source that logs kWh per hour; the calculator takes half of it
        // (Distribution 0.5), prices it at the stored price and weighs it with the stored CO2e factor.
        [Fact]
        public void EnergyOfAPowerSourceIsSharedPricedAndWeighedPerUnit()
        {
            // The start is local time; each reading converts its time to UTC before writing it
            // into the JSON.
            var start = new DateTime(2024, 3, 4, 0, 0, 0, DateTimeKind.Local);
            var energyType = new Item { ID = Electricity, Name = "Electricity" };
            var unit = new Item { ID = Guid.NewGuid(), Name = "Press 1" };
            var meter = new Metric { ID = Guid.NewGuid(), Name = "Meter" };
            var source = new PowerSource { ID = Guid.NewGuid(), Name = "Main feed", ProducingUnit = unit, WattHourSerie = meter, Distribution = 0.5, EnergyType = energyType };
            // Price and CO2e are dated one day before the start, so both precede every reading.
            var price = new DatedValue { ID = Guid.NewGuid(), EnergyType = energyType, Date = start.AddDays(-1), Price = 2.0 };
            var co2e = new DatedValue { ID = Guid.NewGuid(), EnergyType = energyType, Date = start.AddDays(-1), Value = 0.1 };

            var items = new List<IRSProxyItem> { energyType, unit, meter, source, price, co2e };
            var model = new Mock<IDataModel>();
            // This catch-all returns an empty list for any other type. The specific setups below
            // override it, because Moq uses the most recent matching setup.
            model.Setup(m => m.GetItems(It.IsAny<Guid>(), true)).Returns(new List<IRSProxyItem>());
            model.Setup(m => m.GetItems(RSEntityTypes.PowerSource, true)).Returns(new List<IRSProxyItem> { source });
            model.Setup(m => m.GetItems(EnergyTypes, true)).Returns(new List<IRSProxyItem> { energyType });
            model.Setup(m => m.GetItems(RSEntityTypes.ElectricityPrice, true)).Returns(new List<IRSProxyItem> { price });
            model.Setup(m => m.GetItems(RSEntityTypes.CO2e, true)).Returns(new List<IRSProxyItem> { co2e });
            // Any id not in items yields null.
            model.Setup(m => m.GetItem(It.IsAny<Guid>())).Returns((Guid id) => items.FirstOrDefault(i => i.ID == id));

            var environment = new Mock<IEnvironment>();
            environment.Setup(e => e.Model).Returns(model.Object);
            environment.Setup(e => e.Installation).Returns(new Installation { InstallationID = 7 });
            // UseFixedPrice is true and the price currency is SEK, the currency the result is
            // expected to report.
            environment.Setup(e => e.Settings).Returns(new Settings { EnergySettings = new EnergySettings { UseFixedPrice = true, PriceCurrency = new Currency { ShortName = "SEK" } } });

            // the time series service answers the per-metric energy query with three hourly readings
            string reading(int hour, double kWh) => "{\"time\":\"" + start.AddHours(hour).ToUniversalTime().ToString("o") + "\",\"value\":" + kWh + "}";
            // The JSON holds one series tagged with the meter's id and three hourly values: 10, 20
            // and 30 kWh.
            var json = "[{\"tags\":{\"Metric\":\"" + meter.ID + "\"},\"values\":[" + reading(0, 10) + "," + reading(1, 20) + "," + reading(2, 30) + "]}]";
            var ioMetric = new Mock<IIOMetricServiceClient>();
            ioMetric.Setup(c => c.GetMeasuresByQueryAsync(It.IsAny<string>()))
                .Returns((string query) => Task.FromResult(query.Contains("r.Metric == \"" + meter.ID) ? json : "[]"));
            var log = new Mock<ILog>();

            var container = new UnityContainer();
            container.RegisterInstance(environment.Object);
            container.RegisterInstance(ioMetric.Object);
            container.RegisterInstance(log.Object);
            // Registering the type lets Resolve inject the instances registered above into the
            // calculator.
            container.RegisterType<IPowerCalculator, PowerCalculator>();

            var calculator = container.Resolve<IPowerCalculator>();
            // The window covers three hours from the start in one-hour steps, one step per
            // reading.
            calculator.LoadEnergyData(start, start.AddHours(3), TimeSpan.FromHours(1), false, null, null);
            var data = calculator.Data;

            // An exception handled inside the calculator would still leave the totals wrong, so
            // the test also checks that nothing was logged as unhandled.
            log.Verify(l => l.UnhandledException(It.IsAny<Exception>(), It.IsAny<string>()), Times.Never());
            Assert.Equal("SEK", data.Currency);
            // Worked total: 10 + 20 + 30 = 60 kWh metered, times Distribution 0.5, gives 30 kWh.
            Assert.Equal(30, data.TotalkWh, 6);
            // 30 kWh at a price of 2.0 gives a cost of 60.
            Assert.Equal(60, data.TotalCost, 6);
            // 30 kWh at a factor of 0.1 gives 3 CO2e.
            Assert.Equal(3, data.TotalCO2e, 6);
            var unitData = Assert.Single(data.ProducingUnitData);
            Assert.Equal("Press 1", unitData.Name);
            var sourceData = Assert.Single(unitData.PowerSources);
            Assert.Equal("Main feed", sourceData.Name);
            // Each reading is halved (10, 20, 30 become 5, 10, 15), checked in time order.
            Assert.Equal(new[] { 5.0, 10.0, 15.0 }, sourceData.KiloWattHourValues.OrderBy(v => v.Time).Select(v => v.Value));
        }
    }
}
