/*
 * Each test builds its own mocks. Editors get a UnityContainer holding a mocked dispatcher helper
 * and log, plus the environment where a data model is needed. The localized string tests use the
 * stored "code|text" format, where entries are joined by "§". The reference editor test sets and
 * then clears its source before calling Add. The shift test wraps a stored interval in a
 * ShiftInstance and checks its change flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel;
using DataRepositoryShared;
using Library.DataProxy.Model;
using Moq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Office tools editors on stored items: the localized text editor and the shifts read into the scheduler.
    /// </summary>
    public class OfficeEditorsTests
    {
        public class Language : RSProxyItem
        {
            public string Code { get; set; }
        }

        public class Article : RSProxyItem
        {
            public RSLocalizedString Description { get; set; }
        }

        public class StoredShift : RSProxyItem
        {
            public DateTime? IntervalStart { get; set; }
            public DateTime? IntervalEnd { get; set; }
        }

        [Fact]
        public void LocalizedText_ALanguageWithoutAnEntryStartsEmptyAndSaveKeepsTheOthersText()
        {
            var model = new Mock<IDataModel>();
            // Two languages exist, but the article holds text only for en-EN.
            model.Setup(m => m.GetItems(RSEntityTypes.RSLanguage, true)).Returns(new List<IRSProxyItem> { new Language { Code = "en-EN" }, new Language { Code = "sv-SE" } });
            var environment = new Mock<IEnvironment>();
            environment.Setup(e => e.Model).Returns(model.Object);
            // The editor resolves the dispatcher helper, log and environment from this container.
            var container = new UnityContainer();
            container.RegisterInstance(new Mock<IDispatcherHelper>().Object);
            container.RegisterInstance(new Mock<ILog>().Object);
            container.RegisterInstance(environment.Object);
            var article = new Article { Description = new RSLocalizedString("en-EN|Bolt") };

            var editor = new EditLocalizedStringViewModel(container, article, "Description");

            // Items follow the language list; sv-SE has no entry, so its value is null.
            Assert.Equal(new[] { "Bolt", null }, editor.Items.Select(x => x.Value));
            editor.Save.Execute(null);
            // Saving writes an entry for every language, with an empty text for sv-SE, after the
            // English one.
            Assert.Equal("en-EN|Bolt§sv-SE|", article.Description.Value);
        }

        [Fact]
        public void LocalizedText_TheDebugLanguageShowsTheFirstTextWhenThereIsNoEnglishOne()
        {
            // With no English text, the debug language takes the first entry, in upper case, with
            // a "DEBUG:" prefix.
            Assert.Equal("DEBUG:SKRUV", new RSLocalizedString("sv-SE|Skruv").GetStringForLanguage("debug"));
        }

        [Fact]
        public void References_AfterTheSourceIsClearedAddChangesNoComponent()
        {
            var container = new UnityContainer();
            container.RegisterInstance(new Mock<IDispatcherHelper>().Object);
            container.RegisterInstance(new Mock<ILog>().Object);
            var factory = new Mock<ALNEVIO.RSProduction.Framework.Workflow.ComponentModel.IComponentFactory>();
            var component = new Mock<ALNEVIO.RSProduction.Framework.Workflow.ComponentModel.IComponent>();
            component.Setup(c => c.References).Returns(new List<ALNEVIO.RSProduction.Framework.Workflow.ComponentModel.IReference>());
            var editor = new ReferenceEditorViewModel(container, factory.Object, new Mock<IMessenger>().Object);

            editor.Source = component.Object;
            // The source is cleared after it was set, so the old component must not receive Add.
            editor.Source = null;
            editor.Name = "Tools";
            editor.Add.Execute(null);

            // The earlier component gets no reference, and the source stays null after Add.
            component.Verify(c => c.AddReference(It.IsAny<ALNEVIO.RSProduction.Framework.Workflow.ComponentModel.IReference>()), Times.Never());
            Assert.Null(editor.Source);
        }

        [Fact]
        public void Shift_ReadFromItsStoredIntervalIsNeitherChangedNorMoved()
        {
            // A stored interval from 6:00 to 14:00 on the same day.
            var stored = new StoredShift { IntervalStart = new DateTime(2024, 3, 4, 6, 0, 0), IntervalEnd = new DateTime(2024, 3, 4, 14, 0, 0) };

            var shift = new ShiftInstance(stored);

            Assert.False(shift.IsDirty);
            Assert.False(shift.ShiftMoved);
        }
    }
}
