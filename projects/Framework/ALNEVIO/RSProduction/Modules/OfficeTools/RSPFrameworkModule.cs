/*
 * Fills a Unity container with the framework's services and named system event types, then adds
 * user-bound services once a user is known. Initialize runs RegisterModuleTypes, which builds most
 * services by hand in dependency order and resolves each one from the container right after
 * registering it, so later constructors share the same instance. It expects ILog, IMessenger and
 * IDispatcherHelper to be registered already. BootFramework resolves IEnvironment, so it has to
 * run after RegisterModuleTypes.
 */
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Event;
using ALNEVIO.RSProduction.Framework.Infrastructure.License;
using ALNEVIO.RSProduction.Framework.Infrastructure.Services;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.Services;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.Workflow;
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;

using Library.DataProxy.Model;
using Library.Logic;

using Microsoft.Practices.Unity;

using Prism.Modularity;
using Prism.Regions;

namespace ALNEVIO.RSProduction.Modules.OfficeTools
{
	/// <summary>
	///     Startup Module des RSProductionFramework, dieser registriert alle Typen im Container.
	/// </summary>
	public class RSPFrameworkModule : IModule, IRSPFrameworkModule
	{
		#region Construction and Destruction

		#region Constructor: Framework Module

		/// <summary>
		/// Stores the container that all registrations in this module go into.
		/// </summary>
		public RSPFrameworkModule(IUnityContainer container)
		{
			this._container = container;
		}

		/// <summary>
		/// Same as the single-argument form, but also keeps the region manager.
		/// </summary>
		public RSPFrameworkModule(IRegionManager regionManager, IUnityContainer container)
		{
			this._regionManager = regionManager;
			this._container = container;
		}

		#endregion

		#endregion

		#region Interface: IModule

		/// <summary>
		/// All registration happens synchronously inside this call.
		/// </summary>
		public void Initialize()
		{
			RegisterModuleTypes();
		}

		#endregion

		#region Interface: IRSPFrameworkmodule

		public void RegisterModuleTypes()
		{
			// Registers this module itself, so other code can resolve it and call BootFramework
			// later.
			this._container.RegisterInstance<IRSPFrameworkModule>(this);

			#region framework

			this._container.RegisterInstance<IComponentFactory>(new ComponentFactory(this._container));

			// Registered as a type without a lifetime manager, so each Resolve builds a new
			// Executor; the one resolved below stays bound to the event dispatcher.
			this._container.RegisterType<IExecutor, Executor>();

			this._container.RegisterInstance<IEventDispatcher>(
																new EventDispatcher(
																					this._container.Resolve<IExecutor>(),
																					this._container,
																					this._container.Resolve<ILog>(),
																					this._container.Resolve<IMessenger>(),
																					this._container.Resolve<IDispatcherHelper>()));

			// Must come before the translation, localization, config, statistic and measure point
			// services, which all resolve IDataModel from the container.
			this._container.RegisterInstance<IDataModel>(new DataModel(this._container));

			this._container.RegisterInstance<ITranslationService>(
																	new Library.Logic.Translation.TranslationService(
																													this._container.Resolve<IDataModel>(),
																													this._container.Resolve<ILog>()));

			this._container.RegisterInstance<ILocalizationService>(
																	new LocalizationService(
																							this._container.Resolve<IDataModel>(),
																							this._container.Resolve<ILog>(),
																							this._container.Resolve<ITranslationService>()));

			// One Environment object is shared by the license handler, the feature handler, the
			// config service and the IO metric client.
			Environment environment = new Environment(this._container);

			this._container.RegisterInstance<ILicenseHandler>(
																new LicenseHandler(
																					environment,
																					this._container.Resolve<ILog>(),
																					this._container.Resolve<IMessenger>()));

			this._container.RegisterInstance<IProductFeatureHandler>(
																		new ProductFeatureHandler(
																									this._container.Resolve<ILicenseHandler>(),
																									this._container.Resolve<IMessenger>(),
																									environment));

			// The environment is registered only after the license and feature handlers were built
			// with it directly; the config service below is the first to resolve it from the
			// container.
			this._container.RegisterInstance<IEnvironment>(environment);
			// Also registers it under its concrete type, so resolving Environment by class returns
			// this same instance instead of building a new one.
			this._container.RegisterInstance(environment);

			this._container.RegisterInstance<IConfigService>(
																new ConfigService(
																					this._container.Resolve<IDataModel>(),
																					this._container.Resolve<IEnvironment>()));

			this._container.RegisterInstance<ILogService>(new LogService());

			this._container.RegisterInstance<IClientStatisticService>(
																		new ClientStatisticService(
																									this._container,
																									this._container.Resolve<IDataModel>(),
																									this._container.Resolve<IEnvironment>(),
																									this._container.Resolve<IDispatcherHelper>()));

			this._container.RegisterInstance<IMeasurePointService>(
																	new MeasurePointService(this._container.Resolve<IDataModel>()));

			// The IO metric client and the power calculator are registered only when no
			// IRSProductionApplication is in the container.
			if (!this._container.IsRegistered<IRSProductionApplication>())
			{
				this._container.RegisterInstance<IIOMetricServiceClient>(
																			new IOMetricServiceClient(
																										environment,
																										this._container.Resolve<ILog>(),
																										this._container.Resolve<IMessenger>()));

				this._container.RegisterType<IPowerCalculator, PowerCalculator>();
			}

			#endregion

			#region register Events

			// Named registrations let several ISystemEvent types exist side by side under one
			// interface; each name equals its class name, so a type can be picked by its name
			// string.
			this._container.RegisterType<ISystemEvent, ItemSavedEvent>("ItemSavedEvent");
			this._container.RegisterType<ISystemEvent, ItemSyncedEvent>("ItemSyncedEvent");
			this._container.RegisterType<ISystemEvent, ItemAddedEvent>("ItemAddedEvent");

			this._container.RegisterType<ISystemEvent, ItemRemovedEvent>("ItemRemovedEvent");

			this._container.RegisterType<ISystemEvent, KeyboardSequenceEvent>("KeyboardSequenceEvent");

			this._container.RegisterType<ISystemEvent, HourEvent>("HourEvent");
			this._container.RegisterType<ISystemEvent, MinuteEvent>("MinuteEvent");

			this._container.RegisterType<ISystemEvent, IOInterfaceInputUpFlankChangeEvent>(
																							"IOInterfaceInputUpFlankChangeEvent");

			this._container.RegisterType<ISystemEvent, IOInterfaceInputDownFlankChangeEvent>(
																								"IOInterfaceInputDownFlankChangeEvent");

			this._container.RegisterType<ISystemEvent, IOInterfaceInputStatusChangeUpEvent>(
																							"IOInterfaceInputStatusChangeUpEvent");

			this._container.RegisterType<ISystemEvent, IOInterfaceInputStatusChangeDownEvent>(
																								"IOInterfaceInputStatusChangeDownEvent");

			this._container.RegisterType<ISystemEvent, IOInterfaceCycleSignalEvent>("IOInterfaceCycleSignalEvent");

			#endregion
		}

		/// <summary>
		/// Needs RegisterModuleTypes to have run first, since it resolves IEnvironment.
		/// </summary>
		public void BootFramework(System.Guid userGuid)
		{
			// The user ID is set before RSLogService is built from the environment.
			this._container.Resolve<IEnvironment>().CurrentUserID = userGuid;

			this._container.RegisterInstance<IRSLogService>(
															new RSLogService(this._container.Resolve<IEnvironment>()),
															new ContainerControlledLifetimeManager());

			// The container builds a DataManager, and that object is then registered as an
			// instance, so later resolves return it rather than a new one.
			this._container.RegisterInstance(this._container.Resolve<DataManager>());

			this._container.RegisterInstance<ISecurityService>(
																new SecurityService(
																					this._container.Resolve<IUnityContainer>(),
																					this._container.Resolve<IEnvironment>()));
		}

		#endregion

		#region	Private Attributes

		private readonly IRegionManager _regionManager;
		/// <summary>
		/// All services, events and user-bound instances registered by this module end up in this
		/// container.
		/// </summary>
		private readonly IUnityContainer _container;

		#endregion
	}
}
