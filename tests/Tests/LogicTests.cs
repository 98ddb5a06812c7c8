using System;
using System.Collections.Generic;
using System.Dynamic;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.License;
using ALNEVIO.RSProduction.Framework.Services;
using DataRepositoryShared;
using Library.Logic;
using Moq;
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

        public class Menu : RSProxyItem
        {
            public bool IsHeadMenu { get; set; }
            public bool ModernUI { get; set; } = true;
            public int SortingNumber { get; set; }
            public bool OperatorToolsEnabled { get; set; }
            public List<IRSProxyItem> ChildMenus { get; set; } = new List<IRSProxyItem>();
        }

        [Fact]
        public void SuggestedMenusLeaveOutMainMenusOperatorToolsBlockedAndOldVisits()
        {
            Menu child = new Menu(), settings = new Menu(), hub = new Menu(), a = new Menu(), b = new Menu(), c = new Menu(),
                old = new Menu(), operatorTools = new Menu { OperatorToolsEnabled = true }, blocked = new Menu();
            var head = new Menu { IsHeadMenu = true, ChildMenus = { child } };
            var model = new Mock<IDataModel>();
            model.Setup(m => m.GetItems(RSEntityTypes.RSMenuItem, true)).Returns(new List<IRSProxyItem> { head, child });
            model.Setup(m => m.GetItem(RSInstances.RSSettingsMenuItem)).Returns(settings);
            model.Setup(m => m.GetItem(RSInstances.MessageHubMenu)).Returns(hub);
            var security = new Mock<ISecurityService>();
            security.Setup(s => s.GetUserRights(It.IsAny<IRSProxyItem>())).Returns(new SecurityToken(true));
            var features = new Mock<IProductFeatureHandler>();
            features.Setup(f => f.IsValid(It.IsAny<IRSProxyItem>())).Returns<IRSProxyItem>(i => i != blocked);
            var history = new List<object>();
            foreach (var (menu, daysAgo) in new[] { (child, 0.1), (settings, 0.2), (a, 1), (b, 2), (a, 3), (c, 4), (operatorTools, 0.5), (blocked, 0.5), (old, 20) })
            {
                dynamic visit = new ExpandoObject();
                visit.Menu = menu;
                visit.TimeStamp = DateTime.Now.AddDays(-daysAgo);
                history.Add(visit);
            }
            dynamic user = new ExpandoObject();
            user.History = history;
            var service = new MenuService(model.Object, security.Object, features.Object);

            Assert.Equal(new IRSProxyItem[] { a, b }, service.GetMostRecentlyVisited(user, 2));
            Assert.Equal(new IRSProxyItem[] { c }, service.GetFrequentlyVisited(user, 2));
            Assert.Equal(new IRSProxyItem[] { a, b }, service.GetFrequentlyVisited(user, 2, true));
        }
    }
}
