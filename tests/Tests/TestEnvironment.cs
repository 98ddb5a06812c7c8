using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Services;
using DataRepositoryShared.Syncronization;
using Library.Data;
using Moq;
using System.Collections.Generic;
using Unity;

namespace Tests
{
    /// <summary>
    /// The framework environment that server components wait for, built once on its real class
    /// with stand-ins for the data model and data store (no database here), and a system manager
    /// that hands the components its log, container and an empty user list.
    /// </summary>
    static class TestEnvironment
    {
        public const long InstallationID = 270001;
        static readonly object sync = new object();
        static ISystemManager system;
        /// <summary>The data model that Environment.Current hands out.</summary>
        public static readonly Mock<IDataModel> Model = new Mock<IDataModel>();

        public static ISystemManager System
        {
            get
            {
                lock (sync)
                {
                    if (system == null)
                    {
                        var container = new UnityContainer();
                        var log = new Log();
                        container.RegisterInstance<ILog>(log);
                        container.RegisterInstance(Model.Object);
                        container.RegisterInstance(new Mock<ILocalizationService>().Object);
                        container.RegisterInstance(new Mock<IMessenger>().Object);
                        container.RegisterInstance(Mock.Of<IDataStore>(x => x.InstallationID == InstallationID));
                        new ALNEVIO.RSProduction.Framework.UI.Model.Environment(container).FrameworkInitialized = true;

                        var users = Mock.Of<IUserManager>(x => x.GetUsers() == new List<User>());
                        system = Mock.Of<ISystemManager>(x => x.Log == log && x.UserManager == users && x.Container == container);
                    }
                    return system;
                }
            }
        }
    }
}
