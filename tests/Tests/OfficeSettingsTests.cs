/*
 * Tests for how a generated setting's value is read from producing units and written back. Create
 * builds a SettingItem over a mocked model whose producing units share a meta entity. That
 * entity's Speed column is keyed by the same GUID as the setting's ID, and the items' Speed
 * property holds the values. The dimensions offered are a section and a producing unit, given as
 * ExpandoObjects carrying only an EntityTypeID. NewUnit also adds each unit to its section's
 * ProducingUnits list, which is where the majority rule looks. The last test loads the module's
 * JSON converter by name and checks how it turns stored IDs back into model items.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Modules.OfficeTools.Settings;
using DataRepositoryShared;
using DataRepositoryShared.Syncronization;
using Moq;
using Newtonsoft.Json;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A generated setting's value on the producing units: the most common value is the setting's,
    /// the others become overrides of a section (most of its units) or of single units.
    /// </summary>
    public class OfficeSettingsTests
    {
        public class Setting : RSProxyItem
        {
            public List<object> AvailableSettingDimensions { get; set; } = new List<object>();
        }

        public class Unit : RSProxyItem
        {
            public object Section { get; set; }
            public double Speed { get; set; }
        }

        public class Section : RSProxyItem
        {
            public List<object> ProducingUnits { get; set; } = new List<object>();
        }

        /// <summary>
        /// Static, so every test's meta entity column and setting share this one ID.
        /// </summary>
        static readonly Guid SpeedField = Guid.NewGuid();

        static SettingItem Create(params Unit[] units)
        {
            var model = new Mock<IDataModel>();
            model.Setup(x => x.GetItems(RSEntityTypes.RSProducingUnit, true)).Returns(units.Cast<IRSProxyItem>().ToList());
            var unitType = new RSMetaEntity { ID = RSEntityTypes.RSProducingUnit, Caption = "Unit" };
            unitType.Columns.Add(SpeedField, new RSMetaField { ID = SpeedField, Caption = "Speed" });
            foreach (var unit in units)
                unit.MetaEntity = unitType;
            // Only EntityTypeID is set on the dimension objects.
            dynamic section = new ExpandoObject(), unitDimension = new ExpandoObject();
            section.EntityTypeID = RSEntityTypes.RSSection;
            unitDimension.EntityTypeID = RSEntityTypes.RSProducingUnit;
            var setting = new Setting { ID = SpeedField, Model = model.Object };
            setting.AvailableSettingDimensions.AddRange(new object[] { section, unitDimension });
            return new SettingItem(setting);
        }

        /// <summary>
        /// A null section makes a unit that belongs to no section.
        /// </summary>
        static Unit NewUnit(Section section, double speed)
        {
            var unit = new Unit { ID = Guid.NewGuid(), EntityTypeID = RSEntityTypes.RSProducingUnit, Section = section, Speed = speed };
            section?.ProducingUnits.Add(unit);
            return unit;
        }

        [Fact]
        public void OtherValuesBecomeSectionOrUnitOverridesAndTheSettingsValueGoesToTheOtherUnits()
        {
            Section a = new Section { ID = Guid.NewGuid() }, b = new Section { ID = Guid.NewGuid() };
            // Speed 1 is held by a3, b1, b2 and c (four units), 5 by a1 and a2, and 7 by d alone.
            Unit a1 = NewUnit(a, 5), a2 = NewUnit(a, 5), a3 = NewUnit(a, 1), b1 = NewUnit(b, 1), b2 = NewUnit(b, 1), c = NewUnit(null, 1), d = NewUnit(null, 7);

            var item = Create(a1, a2, a3, b1, b2, c, d);

            // two of section a's three units hold 5: the section is overridden; d alone holds 7
            Assert.Equal(new object[] { a, d }, item.Overrides.Select(x => (object)x.DimensionItem));
            Assert.Equal(5.0, item.Overrides[0].Value);
            Assert.Equal(7.0, item.Overrides[1].Value);
            Assert.Equal(1.0, item.Value);

            // After the change, a3 keeps 1 though it held the old setting value. Overridden units
            // keep 5 and 7, and b1, b2 and c take 2.
            item.Value = 2.0;
            item.UpdateValue();
            Assert.Equal(new[] { 5.0, 5.0, 1.0, 2.0, 2.0, 2.0, 7.0 }, new[] { a1, a2, a3, b1, b2, c, d }.Select(x => x.Speed));
        }

        [Fact]
        public void HalfASectionIsNoMajorityItsUnitsAreOverriddenOneByOne()
        {
            var a = new Section { ID = Guid.NewGuid() };
            // Two of section a's four units hold 5, which is half and not more. 1 is held three
            // times, by a3, a4 and c.
            Unit a1 = NewUnit(a, 5), a2 = NewUnit(a, 5), a3 = NewUnit(a, 1), a4 = NewUnit(a, 1), c = NewUnit(null, 1);

            var item = Create(a1, a2, a3, a4, c);

            Assert.Equal(new object[] { a1, a2 }, item.Overrides.Select(x => (object)x.DimensionItem));
        }

        public class PinnedCard
        {
            public IRSProxyItem Item { get; set; }
            public IRSProxyItem Removed { get; set; }
        }

        [Fact]
        public void SavedCardSettingsResolveKnownIdsAndLeaveAnIdTheModelNoLongerHoldsEmpty()
        {
            var unit = new Unit { ID = Guid.NewGuid() };
            var model = new Mock<IDataModel>();
            model.Setup(x => x.GetItem(unit.ID)).Returns(unit);
            var environment = new Mock<IEnvironment>();
            environment.Setup(x => x.Model).Returns(model.Object);
            // The converter type is found by its full name in the module's assembly and is built
            // with the environment.
            var converter = (JsonConverter)Activator.CreateInstance(typeof(SettingItem).Assembly.GetType("ALNEVIO.RSProduction.Modules.OfficeTools.Helpers.ProxyItemJsonConverter"), environment.Object);

            // Item holds a known unit's ID. Removed holds a new GUID that the mocked model has no
            // setup for.
            var card = JsonConvert.DeserializeObject<PinnedCard>("{\"Item\":\"" + unit.ID + "\",\"Removed\":\"" + Guid.NewGuid() + "\"}", converter);

            Assert.Same(unit, card.Item);
            Assert.Null(card.Removed);
        }
    }
}
