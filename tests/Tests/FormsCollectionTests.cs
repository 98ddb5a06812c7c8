/*
 * Tests FormsCollectionViewModel against a mocked data model that returns producing units and form
 * data items. Each form's Value is JSON naming a form and a field whose data is the unit's ID. The
 * first fact expects the first unit to be selected and its open forms within the display time to
 * be listed oldest first, with a unit's own FormsDisplayTime carried into its collection. The
 * second adds forms for two units in turn and expects the selection to follow the latest one, with
 * the earlier form put to sleep.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.Model;
using DataRepositoryShared;
using Module.WPFUI.Framework.UI.ViewModel;
using Moq;
using Xunit;

namespace Tests
{
    public class FormsCollectionTests
    {
        public class Unit : RSProxyItem
        {
            public int? FormsDisplayTime { get; set; }
        }

        public class FormData : RSProxyItem
        {
            public string Value { get; set; }
            public DateTime LastCreateDate { get; set; }
            public DateTime? LastCompletedDate { get; set; }
        }

        /// <summary>
        /// Builds a form created daysAgo days before now and, if asked, completed now. The unit is
        /// linked only through the JSON field data.
        /// </summary>
        private static FormData Form(Unit unit, int daysAgo, bool completed = false)
        {
            // The fixed FieldID names the field whose Data carries the unit's ID.
            var fields = "{\"FormID\":\"" + Guid.NewGuid() + "\",\"Fields\":[{\"FieldID\":\"bc72487f-6310-462c-9095-f63eca76ce99\",\"Data\":\"" + unit.ID + "\"}]}";
            return new FormData { ID = Guid.NewGuid(), Value = fields, LastCreateDate = DateTime.Now.AddDays(-daysAgo), LastCompletedDate = completed ? DateTime.Now : null };
        }

        [Fact]
        public void EachUnitListsItsOpenFormsOfItsDisplayTimeOldestFirst()
        {
            var unitA = new Unit { ID = Guid.NewGuid() };
            var unitB = new Unit { ID = Guid.NewGuid(), FormsDisplayTime = 30 };
            var recent = Form(unitA, 1);
            var older = Form(unitA, 3);
            // Unit A has open forms 1 and 3 days old, one completed form and one 10 days old; unit
            // B has one 10 days old. The expected list for A leaves out the completed and the
            // 10-day form, while B's 30-day display time keeps its 10-day form.
            var forms = new List<IRSProxyItem> { recent, Form(unitA, 2, completed: true), Form(unitA, 10), older, Form(unitB, 10) };

            var model = new Mock<IDataModel>();
            model.Setup(m => m.GetItems(RSEntityTypes.RSProducingUnit, true)).Returns(new List<IRSProxyItem> { unitA, unitB });
            model.Setup(m => m.GetItems(RSEntityTypes.RSFormData, true)).Returns(forms);
            model.Setup(m => m.GetItem(It.IsAny<Guid>())).Returns<Guid>(id => new IRSProxyItem[] { unitA, unitB }.FirstOrDefault(u => u.ID == id));
            var environment = new Mock<IEnvironment>();
            environment.Setup(e => e.Model).Returns(model.Object);
            environment.Setup(e => e.Terminal).Returns(new object());
            var dispatcher = new Mock<IDispatcherHelper>();
            // The dispatcher mock runs each action at once on the test thread, so list updates
            // land before the asserts.
            dispatcher.Setup(d => d.Invoke(It.IsAny<Action>())).Callback<Action>(a => a());
            var container = new UnityContainer();
            container.RegisterInstance(dispatcher.Object);
            container.RegisterInstance(new Mock<ILog>().Object);

            // The asserts follow straight after construction, so the constructor must already
            // select a unit and fill its forms.
            var vm = new FormsCollectionViewModel(container, new Mock<ILog>().Object, environment.Object);

            Assert.Same(unitA, vm.SelectedProducingUnit);
            Assert.Equal(new IRSProxyItem[] { older, recent }, vm.Forms.Select(f => (IRSProxyItem)f.FormData));
            vm.SelectedProducingUnit = unitB;
            Assert.Single(vm.Forms);
            Assert.Equal(30, vm.FormsCollections[unitB].FormsDisplayTime);
        }

        /// <summary>
        /// Objects of this class are passed to AddForm; Awake shows whether Wakeup or Sleep was
        /// called last.
        /// </summary>
        public class FormViewModel
        {
            public object FormData { get; set; }
            public bool Awake { get; private set; }
            public void Wakeup() { Awake = true; }
            public void Sleep() { Awake = false; }
        }

        [Fact]
        public void FormAddedForAnotherUnitWhileInactivePutsTheOpenFormToSleep()
        {
            var unitA = new Unit { ID = Guid.NewGuid() };
            var unitB = new Unit { ID = Guid.NewGuid() };
            var model = new Mock<IDataModel>();
            model.Setup(m => m.GetItems(RSEntityTypes.RSProducingUnit, true)).Returns(new List<IRSProxyItem> { unitA, unitB });
            model.Setup(m => m.GetItems(RSEntityTypes.RSFormData, true)).Returns(new List<IRSProxyItem>());
            var environment = new Mock<IEnvironment>();
            environment.Setup(e => e.Model).Returns(model.Object);
            environment.Setup(e => e.Terminal).Returns(new object());
            var container = new UnityContainer();
            // This dispatcher mock's Invoke does nothing, so queued actions never run in this
            // fact.
            container.RegisterInstance(new Mock<IDispatcherHelper>().Object);
            container.RegisterInstance(new Mock<ILog>().Object);
            var vm = new FormsCollectionViewModel(container, new Mock<ILog>().Object, environment.Object);
            var first = new FormViewModel();
            var second = new FormViewModel();

            // The first form is for unit A, the second for unit B.
            vm.AddForm(first, unitA);
            vm.AddForm(second, unitB);

            Assert.Same(unitB, vm.SelectedProducingUnit);
            Assert.False(first.Awake);
            Assert.True(second.Awake);
        }
    }
}
