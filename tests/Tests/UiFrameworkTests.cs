using System;
using System.Collections.Generic;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Modules.ClientStartup.ViewModel;
using Moq;
using Xunit;

namespace Tests
{
    public class UiFrameworkTests
    {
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
            Assert.False(vm.CanSelect);
            Assert.False(vm.SelectCommand.CanExecute(null));

            var changed = new List<string>();
            vm.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            vm.SelectedInstallation = item;
            Assert.True(vm.CanSelect);
            Assert.True(vm.SelectCommand.CanExecute(null));
            Assert.Equal(new[] { "SelectedInstallation", "CanSelect" }, changed);

            vm.CancelCommand.Execute(null);
            Assert.Null(vm.SelectedInstallation);
            Assert.False(vm.SelectCommand.CanExecute(null));
        }
    }
}
