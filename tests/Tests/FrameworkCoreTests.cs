/*
 * Tests for pieces of the framework core, each building its own objects with no state shared
 * between tests: the Python output loggers, reference info and reference collections on proxy
 * items, view model parameters, a property action, the environment, a key-value store file, proxy
 * types built at run time from definitions, type-name resolution, field translation and a
 * time-series write. The nested classes are small proxy items that carry just the properties a
 * test's code under test reads. Where a service needs collaborators, Moq mocks and a Unity
 * container supply them, and the NewEnvironment helper gathers the ones the environment takes from
 * its container.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.Data;
using ALNEVIO.RSProduction.Framework.Data.Actions;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Scripting;
using ALNEVIO.RSProduction.Framework.Services;
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;
using DataRepositoryShared;
using Library.DataRepositoryShared;
using Library.Utils.UI;
using Moq;
using Unity;
using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;
using RSEnvironment = ALNEVIO.RSProduction.Framework.UI.Model.Environment;
using Xunit;

namespace Tests
{
    public class FrameworkCoreTests
    {
        [Fact]
        public void PythonOutputGoesToTheLogAndBlankWritesAreDropped()
        {
            var log = new Log();
            var print = new PythonInfoLogger { Logger = log };
            var error = new PythonErrorLogger { Logger = log };

            print.write("line 1");
            // This write holds only a newline, so it is the blank write that is dropped: three
            // writes leave two log items.
            print.write("\n");
            error.write("Traceback");

            var items = log.Items;
            Assert.Equal(2, items.Count);
            Assert.Equal(LogItemType.Information, items[0].Type);
            Assert.Equal("Python::print", items[0].Section);
            Assert.Equal("line 1", items[0].Message);
            Assert.Equal(LogItemType.Error, items.Last().Type);
            Assert.Equal("Python::error", items.Last().Section);
        }

        /// <summary>
        /// Machine has one single reference, Line, and one reference collection, WorkOrders;
        /// several tests below reuse it.
        /// </summary>
        public class Machine : RSProxyItem
        {
            public IRSProxyItem Line { get; set; }
            public RSReferenceCollectionBase WorkOrders { get; set; }
        }

        [Fact]
        public void ReferenceInfoResolvesTheItemOnceAndTheCollectionByCaption()
        {
            var line = new RSProxyItem();
            var machine = new Machine { Line = line, WorkOrders = new RSReferenceCollectionBase() };
            // PropertyName names the single reference, and the meta field's caption "Work Orders"
            // is the one the test expects to map to the WorkOrders collection, despite the space.
            var info = new RSReferenceInfo { Parent = machine, PropertyName = "Line", MetaField = new RSMetaField { Caption = "Work Orders" } };

            Assert.Same(line, info.Item);
            // Clearing Line after the first read must not change Item: the value already read is
            // kept.
            machine.Line = null;
            Assert.Same(line, info.Item);
            Assert.Same(machine.WorkOrders, info.Items);
        }

        [Fact]
        public void ReferenceCollectionTakesAnItemOnceAndItsOwnerAnnouncesTheChange()
        {
            var machine = new Machine { WorkOrders = new RSReferenceCollectionBase { PropertyName = "WorkOrders" } };
            // Registering the collection with its owner is what makes machine raise
            // PropertyChanged, named after the collection's PropertyName, when the collection
            // changes.
            machine.RegisterChangeHandler(machine.WorkOrders);
            var announced = new List<string>();
            machine.PropertyChanged += (s, e) => announced.Add(e.PropertyName);
            var internalEvents = new List<CollectionChangedEventArgs>();
            machine.WorkOrders.InternalCollectionChangedEvent += (s, e) => internalEvents.Add(e);

            var order = new RSProxyItem();
            machine.WorkOrders.InternalAdd(order);
            // The second add of the same item is ignored, so two internal events follow (Add, then
            // Remove) and two announcements, and the collection ends empty.
            machine.WorkOrders.InternalAdd(order);
            machine.WorkOrders.InternalRemove(order);

            Assert.Equal(new[] { NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Remove }, internalEvents.Select(e => e.Action).ToArray());
            Assert.All(internalEvents, e => Assert.Same(order, e.Item));
            Assert.Equal(new[] { "WorkOrders", "WorkOrders" }, announced);
            Assert.Empty(machine.WorkOrders);
        }

        public class Page : RSProxyItem
        {
            /// <summary>
            /// The collection starts out filled, so a test can add parameters without building one.
            /// </summary>
            public RSReferenceCollectionBase PageParameters { get; set; } = new RSReferenceCollectionBase();
        }

        [Fact]
        public void ViewModelTakesThePageParametersByCaption()
        {
            var machine = new Machine();
            // The base type is set to RSPage, the page type the view model takes parameters from.
            var page = new Page { BaseTypeID = RSEntityTypes.RSPage };
            page.PageParameters.InternalAdd(machine);
            var viewModel = new RSViewModelProxyItem();

            viewModel.TrySetParameters(page);

            // The key "Machine" is the name of the parameter's class; no meta entity is set on it.
            Assert.Same(machine, viewModel.Parameters["Machine"]);
        }

        public class Competence
        {
            public int Minstakompetens { get; set; }
        }

        public class Level : RSProxyItem
        {
            public int Nivå { get; set; }
            public Competence Kompetensobjekt { get; set; }
            public List<object> Resurskompetenser { get; set; }
        }

        public class Position : RSProxyItem
        {
            public int Minstaflexibilitet { get; set; }
            public RSReferenceCollectionBase Kompetensobjektsnivåer { get; set; } = new RSReferenceCollectionBase();
        }

        /// <summary>
        /// Builds a level with Nivå set to level, a Competence whose Minstakompetens is minimum,
        /// and a Resurskompetenser list of that many boxed integers, e.g. NewLevel(3, 2, 5) gives
        /// five entries.
        /// </summary>
        private static Level NewLevel(int level, int minimum, int resources)
        {
            return new Level { Nivå = level, Kompetensobjekt = new Competence { Minstakompetens = minimum }, Resurskompetenser = Enumerable.Range(0, resources).Cast<object>().ToList() };
        }

        [Fact]
        public void EducationIsNeededWhenTooFewResourcesHoldTheMinimumLevel()
        {
            // The field's caption is the same as the Position property that holds the levels.
            var levels = new RSMetaField { ID = Guid.NewGuid(), Caption = "Kompetensobjektsnivåer", IsReference = true, ManyReference = true };
            var definition = new RSMetaEntity { ID = Guid.NewGuid(), Caption = "Befattning" };
            definition.Columns.Add(levels.ID, levels);
            var position = new Position { MetaEntity = definition, EntityTypeID = definition.ID };
            // The resource counts are 2, 1 and 5, and every level has a minimum of 2.
            position.Kompetensobjektsnivåer.Add(NewLevel(2, 2, 2));
            position.Kompetensobjektsnivåer.Add(NewLevel(2, 2, 1));
            position.Kompetensobjektsnivåer.Add(NewLevel(3, 2, 5));

            // With these three levels the answer turns from "Nej" to "Ja" between a
            // Minstaflexibilitet of 3 and one of 4, so changing NewLevel's arguments moves that
            // boundary.
            position.Minstaflexibilitet = 3;
            Assert.Equal("Nej", new EducationNeededPropertyAction().Invoke(position));
            position.Minstaflexibilitet = 4;
            Assert.Equal("Ja", new EducationNeededPropertyAction().Invoke(position));
        }
        public class Person : RSProxyItem
        {
            /// <summary>
            /// A bare Person already has a language item and no groups.
            /// </summary>
            public object Language { get; set; } = new RSProxyItem();
            public List<IRSProxyItem> Groups { get; set; } = new List<IRSProxyItem>();
        }

        public class Installation : RSProxyItem
        {
            public long InstallationID { get; set; }
            public int UIExperienceMode { get; set; }
        }

        /// <summary>
        /// Registers the services the environment reads from its container; the data store reports
        /// InstallationID 7, which the tests below check or match.
        /// </summary>
        static RSEnvironment NewEnvironment(Mock<IDataModel> model, Mock<ILocalizationService> localization)
        {
            // The services the framework module registers before it creates the environment.
            var container = new UnityContainer();
            container.RegisterInstance<ILog>(new Log());
            container.RegisterInstance(model.Object);
            container.RegisterInstance(localization.Object);
            container.RegisterInstance(new Mock<IMessenger>().Object);
            container.RegisterInstance(Mock.Of<IDataStore>(x => x.InstallationID == 7));
            return new RSEnvironment(container);
        }

        [Fact]
        public void EnvironmentLoadsTheLoggedInUserAndTakesTheUsersLanguage()
        {
            var userId = Guid.NewGuid();
            var german = new RSProxyItem();
            var user = new Person { ID = userId, Language = german };
            var model = new Mock<IDataModel>();
            // The last argument false must match the call the environment makes, or the mock
            // returns null and no user is found.
            model.Setup(m => m.GetItem(RSEntityTypes.RSUser, userId, false)).Returns(user);
            var localization = new Mock<ILocalizationService>();
            // SetupProperty keeps the value the environment assigns, so the test can read back the
            // language that was set.
            localization.SetupProperty(l => l.CurrentLanguage);

            var environment = NewEnvironment(model, localization);
            environment.CurrentUserID = userId;
            // CurrentUserID is set before Initialize, which loads that user and hands their
            // Language to the localization service.
            environment.Initialize();

            Assert.Same(user, environment.CurrentUser);
            Assert.Same(german, localization.Object.CurrentLanguage);
            localization.Verify(l => l.Initialize());
            Assert.Equal(7, environment.InstallationID);
        }

        [Fact]
        public void AdvancedModeForAdminsOnlyGoesToDeveloperGroupMembers()
        {
            var model = new Mock<IDataModel>();
            var installation = new Installation { InstallationID = 7, UIExperienceMode = (int)UIExperienceMode.NonPrivateInstallationAdvancedAdmin };
            // Only the second installation has the InstallationID 7 that the helper's data store
            // reports; it carries the advanced-admin mode.
            model.Setup(m => m.GetItems(RSEntityTypes.RSInstallation, true)).Returns(new List<IRSProxyItem> { new Installation { InstallationID = 1 }, installation });
            var environment = NewEnvironment(model, new Mock<ILocalizationService>());

            // A user with no groups keeps the classic mode even on that installation.
            environment.CurrentUser = new Person();
            Assert.Equal(UIExperienceMode.ClassicMode, environment.CurrentUIExperienceMode);

            // The advanced mode is the one the office tools module opens its tabbed UI in.
            environment.CurrentUser = new Person { Groups = { new RSProxyItem { ID = RSInstances.RSDeveloperGroup } } };
            // Membership in the developer group turns the same installation setting into Modern.
            Assert.Equal(UIExperienceMode.Modern, environment.CurrentUIExperienceMode);
        }

        [Fact]
        public void LocalVariablesAreReadBackFromTheirFile()
        {
            var file = System.IO.Path.GetTempFileName();
            // The name is kept and the file deleted, so the store starts with no file on disk.
            System.IO.File.Delete(file);
            try
            {
                var store = new BasicKeyValueStore(file);
                store["PinnedTabs"] = "[1,2]";
                store["CardSettings"] = "x";
                // RemoveValue returns true because the key was present.
                Assert.True(store.RemoveValue("CardSettings"));

                // A second store on the same path sees only what the first one wrote to the file.
                var reopened = new BasicKeyValueStore(file);
                Assert.Equal("[1,2]", reopened["PinnedTabs"]);
                Assert.False(reopened.ContainsKey("CardSettings"));
                // A key that was never stored reads as null rather than throwing.
                Assert.Null(reopened["BlogCardLastUpdatedDate"]);
            }
            finally
            {
                System.IO.File.Delete(file);
            }
        }

        [Fact]
        public void ProxyTypeBuiltFromItsDefinitionIsFoundByNameAndRunsItsPythonMethod()
        {
            Guid machineID = Guid.NewGuid(), methodID = Guid.NewGuid();
            // The definition gives a Machine type one method, Scaled, with a single int parameter,
            // factor, and the Python body "factor * 3".
            var definition = new RSMetaEntity
            {
                ID = machineID, BaseTypeID = RSEntityTypes.RSDataProxyItem, Caption = "Machine",
                Methods = new Dictionary<Guid, RSMetaMethod>
                {
                    { methodID, new RSMetaMethod { ID = methodID, EntityTypeID = machineID, Caption = "Scaled", ReturnDataType = RSEntityTypes.RSInt, MethodBody = "factor * 3",
                        Parameters = new Dictionary<Guid, RSMetaMethodParameter> { { Guid.NewGuid(), new RSMetaMethodParameter { Caption = "factor", DataType = RSEntityTypes.RSInt } } } } }
                }
            };
            // the data types by their CLR types, without the resolver's WPF colour type that Mono lacks
            var dataTypes = new Mock<ITypeResolver>();
            // Only RSInt is mapped, to int, which covers both the return type and the parameter.
            dataTypes.Setup(r => r.GetCLRType(RSEntityTypes.RSInt, It.IsAny<bool>())).Returns(typeof(int));
            var proxy = new RSItemDataProxy(dataTypes.Object, new Log());

            // Types are built from the definitions first; CreateInstance then picks the type by
            // the entity's EntityTypeId.
            proxy.BuildTypeCache(new List<RSMetaEntity> { definition });
            var machine = (RSProxyItem)proxy.CreateInstance(new RSEntity { Id = Guid.NewGuid(), EntityTypeId = machineID, BaseTypeId = RSEntityTypes.RSDataProxyItem });
            machine.MetaEntity = definition;
            // The method body runs through the Python host, so one is attached before the call.
            machine.Python = new PythonHost(new UnityContainer(), new Log());

            // The generated type is named by the ProxyTypes namespace followed by the definition's
            // Guid.
            Assert.IsType(new TypeResolver().Resolve("ALNEVIO.RSProduction.Framework.Data.ProxyTypes." + machineID), machine);
            // With factor 14, the body "factor * 3" gives 42.
            Assert.Equal(42, machine.GetType().GetMethod("Scaled").Invoke(machine, new object[] { 14 }));
        }

        [Fact]
        public void GenericNameWhoseArgumentHasNoAssemblyIsResolved()
        {
            // LinkedList<T> is neither in the framework nor in mscorlib, so only the stripped name finds it
            Assert.Equal(typeof(LinkedList<Uri>), new TypeResolver().Resolve("System.Collections.Generic.LinkedList`1[[System.Uri]]"));
        }

        [Fact]
        public void ArrayOfAGenericNameFoundOnlyByItsStrippedNameStaysAnArray()
        {
            // The trailing [] is kept, so the result is the array type, not the element type.
            Assert.Equal(typeof(LinkedList<Uri>[]), new TypeResolver().Resolve("System.Collections.Generic.LinkedList`1[[System.Uri]][]"));
        }

        [Fact]
        public void ProxyTypeWithACalculatedFieldIsBuiltAndReadsItsQuery()
        {
            Guid pressID = Guid.NewGuid(), fieldID = Guid.NewGuid();
            var definition = new RSMetaEntity
            {
                ID = pressID, BaseTypeID = RSEntityTypes.RSDataProxyItem, Caption = "Press",
                Columns = { { fieldID, new RSMetaField { ID = fieldID, Caption = "Doubled", DataType = RSEntityTypes.RSInt, IsCalculated = true, CalculationQuery = "21 * 2" } } }
            };
            var dataTypes = new Mock<ITypeResolver>();
            dataTypes.Setup(r => r.GetCLRType(RSEntityTypes.RSInt, It.IsAny<bool>())).Returns(typeof(int));
            var proxy = new RSItemDataProxy(dataTypes.Object, new Log());

            proxy.BuildTypeCache(new List<RSMetaEntity> { definition });
            var press = (RSProxyItem)proxy.CreateInstance(new RSEntity { Id = Guid.NewGuid(), EntityTypeId = pressID, BaseTypeId = RSEntityTypes.RSDataProxyItem });
            press.MetaEntity = definition;
            var python = new Mock<IPythonHost>();
            // The mock answers 42 only for this query with press as context; any other arguments
            // would return the default 0.
            python.Setup(p => p.ExecuteExpression("21 * 2", press)).Returns(42);
            press.Python = python.Object;

            Assert.Equal(42, press.GetType().GetProperty("Doubled").GetValue(press));
        }

        public class LanguageString { public string Key { get; set; } public string Value { get; set; } }
        public class LanguageItem : RSProxyItem { public List<LanguageString> LanguageStrings { get; } = new List<LanguageString>(); }
        public class Definition : RSProxyItem
        {
            public string Name { get; set; }
            /// <summary>
            /// Caption returns Name, so each definition's caption is the name it is given.
            /// </summary>
            public override string Caption => Name;
            public Definition EntityType { get; set; }
        }

        // Before any language is chosen, a field's text comes from the fallback language.
        [Fact]
        public void FieldTranslationBeforeALanguageIsSetComesFromTheFallbackLanguage()
        {
            // The one language holds one string, whose key FIELD_MACHINE_NAME corresponds to the
            // field Name on the entity type Machine, as the assertion below requires.
            var english = new LanguageItem { ID = Guid.NewGuid(), LanguageStrings = { new LanguageString { Key = "FIELD_MACHINE_NAME", Value = "Machine name" } } };
            var model = new Mock<IDataModel>();
            model.Setup(m => m.GetItems(RSEntityTypes.RSLanguage, true)).Returns(new List<IRSProxyItem> { english });
            // The client library has a class of the same name, so the framework's is taken from its assembly.
            dynamic localization = Activator.CreateInstance(typeof(ILocalizationService).Assembly.GetType("ALNEVIO.RSProduction.Framework.Services.LocalizationService"), model.Object, new Log(), null);

            Assert.Equal("Machine name", (string)localization.GetFieldTranslation(new Definition { Name = "Name", EntityType = new Definition { Name = "Machine" } }));
        }

        // A time series server that cannot be reached fails the write instead of passing it as done.
        [Fact]
        public void InfluxWriteToAnUnreachableServerFails()
        {
            // Port 1 on the loopback address is used as an address where no server answers.
            var influx = new InfluxDBTimeSeriesService("http://127.0.0.1:1", "token", "bucket", "org");

            // ThrowsAny accepts an exception of any type, so the test only requires that the write
            // does not complete without error.
            Assert.ThrowsAny<Exception>(() => influx.AddValues(new[] { new ALNEVIO.RSProduction.Framework.Collections.DataLogValue(DateTime.Now, 1) }, "cpu"));
        }
    }
}
