/*
 * Exercises three services with mocked or dynamic inputs. MeasurePointService.HasMenu is checked
 * against a unit's menu configuration, MenuService's suggested-menu lists against a user's visit
 * history, and TranslationService against the one-language xlsx sheet it writes. Inputs are
 * ExpandoObjects and small RSProxyItem subclasses whose properties are set so that each filter in
 * the code under test can be seen to act.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.License;
using ALNEVIO.RSProduction.Framework.Services;
using DataRepositoryShared;
using Library.Logic;
using Library.Logic.Translation;
using Moq;
using NPOI.XSSF.UserModel;
using Xunit;

namespace Tests
{
    public class LogicTests
    {
        [Fact]
        public void UnitHasMenuOnlyWhenItsConfigurationOffersIt()
        {
            // The service is built with null, so HasMenu must work from the unit object alone; the
            // unit and its configuration are ExpandoObjects read as dynamic.
            var service = new MeasurePointService(null);
            object stops = new object(), forms = new object(), footer = new object();
            dynamic config = new ExpandoObject();
            config.FooterMenuItems = new List<object> { footer };
            config.MainMenuItems = new List<object> { stops };
            dynamic unit = new ExpandoObject();
            unit.ProducingUnitConfiguration = config;
            dynamic bare = new ExpandoObject();
            bare.ProducingUnitConfiguration = null;

            // A menu counts when it is in either MainMenuItems or FooterMenuItems; forms is in
            // neither, and a unit whose configuration is null has no menus.
            Assert.True(service.HasMenu(unit, stops));
            Assert.True(service.HasMenu(unit, footer));
            Assert.False(service.HasMenu(unit, forms));
            Assert.False(service.HasMenu(bare, stops));
        }

        /// <summary>
        /// Menu item exposing the properties the menu service is given; ModernUI defaults to true
        /// and ChildMenus starts empty.
        /// </summary>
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
            // child sits under a head menu, which makes it a main menu that the suggestions must
            // leave out.
            var head = new Menu { IsHeadMenu = true, ChildMenus = { child } };
            var model = new Mock<IDataModel>();
            model.Setup(m => m.GetItems(RSEntityTypes.RSMenuItem, true)).Returns(new List<IRSProxyItem> { head, child });
            model.Setup(m => m.GetItem(RSInstances.RSSettingsMenuItem)).Returns(settings);
            model.Setup(m => m.GetItem(RSInstances.MessageHubMenu)).Returns(hub);
            var security = new Mock<ISecurityService>();
            security.Setup(s => s.GetUserRights(It.IsAny<IRSProxyItem>())).Returns(new SecurityToken(true));
            var features = new Mock<IProductFeatureHandler>();
            // The feature handler rejects only blocked, while the security mock grants rights to
            // every item.
            features.Setup(f => f.IsValid(It.IsAny<IRSProxyItem>())).Returns<IRSProxyItem>(i => i != blocked);
            var history = new List<object>();
            // Each tuple is a visit made that many days ago. a is visited twice and old is 20 days
            // back; child, settings, operatorTools and blocked are recent but must be excluded.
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

            // After the exclusions only a, b and c remain, and the two most recent are a (1 day)
            // and b (2 days).
            Assert.Equal(new IRSProxyItem[] { a, b }, service.GetMostRecentlyVisited(user, 2));
            // Without the flag the frequent list is just c, which lacks a and b, the two most
            // recent; with true it is a, which has two visits, then b.
            Assert.Equal(new IRSProxyItem[] { c }, service.GetFrequentlyVisited(user, 2));
            Assert.Equal(new IRSProxyItem[] { a, b }, service.GetFrequentlyVisited(user, 2, true));
        }

        /// <summary>
        /// Serves as both entity and field definition: Caption returns Name, EntityType links a
        /// field to its entity, and Parts lists the parts it belongs to.
        /// </summary>
        public class Definition : RSProxyItem
        {
            public string Name { get; set; }
            public override string Caption => Name;
            public Definition EntityType { get; set; }
            public bool IsReference { get; set; }
            public string DestinationCaption { get; set; }
            public List<object> Parts { get; set; } = new List<object>();
        }

        // The export of one language on its own, limited to a part, keeps the field text of that part.
        [Fact]
        public void OneLanguageExportedOnItsOwnKeepsTheFieldsOfThePart()
        {
            var part = new object();
            var machine = new Definition { Name = "Machine", Parts = { part } };
            var field = new Definition { Name = "Name", EntityType = machine, Parts = { part } };
            var model = new Mock<IDataModel>();
            model.Setup(m => m.GetItems(RSEntityTypes.RSEntityDefinition, true)).Returns(new List<IRSProxyItem> { machine });
            model.Setup(m => m.GetItems(RSEntityTypes.RSFieldDefinition, true)).Returns(new List<IRSProxyItem> { field });
            // English holds the one translation and Swedish starts empty, so any text in the
            // Swedish export comes from the English reference.
            var english = new Language { ID = Guid.NewGuid(), Name = "English", Translations = { new Translation { Key = "FIELD_MACHINE_NAME", Value = "Name" } } };
            var swedish = new Language { ID = Guid.NewGuid(), Name = "Swedish" };
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            try
            {
                // Exports Swedish with English as the reference language, limited to the one part
                // that both definitions list.
                new TranslationService(model.Object, null).SaveLanguageToXlsx(folder, swedish, english, new List<object> { part });

                using (var file = File.OpenRead(Path.Combine(folder, "Swedish.xlsx")))
                {
                    // NPOI rows are zero-based, so row 2 is the sheet's third row; its cell 1 must
                    // hold the English text and its cell 3 the translation key.
                    var row = new XSSFWorkbook(file).GetSheet("Translation").GetRow(2);
                    Assert.Equal("Name", row.GetCell(1).StringCellValue);
                    Assert.Equal("FIELD_MACHINE_NAME", row.GetCell(3).StringCellValue);
                }
            }
            finally
            {
                // The temp folder is deleted in finally, so it is removed even when an assertion
                // fails.
                Directory.Delete(folder, true);
            }
        }
    }
}
