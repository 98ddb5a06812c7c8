using System.Collections.Generic;
using System.Dynamic;
using Library.Logic;
using Xunit;

namespace Tests
{
    public class LogicTests
    {
        [Fact]
        public void UnitHasMenuOnlyWhenItsConfigurationOffersIt()
        {
            var service = new MeasurePointService(null);
            object stops = new object(), forms = new object(), footer = new object();
            dynamic config = new ExpandoObject();
            config.FooterMenuItems = new List<object> { footer };
            config.MainMenuItems = new List<object> { stops };
            dynamic unit = new ExpandoObject();
            unit.ProducingUnitConfiguration = config;
            dynamic bare = new ExpandoObject();
            bare.ProducingUnitConfiguration = null;

            Assert.True(service.HasMenu(unit, stops));
            Assert.True(service.HasMenu(unit, footer));
            Assert.False(service.HasMenu(unit, forms));
            Assert.False(service.HasMenu(bare, stops));
        }
    }
}
