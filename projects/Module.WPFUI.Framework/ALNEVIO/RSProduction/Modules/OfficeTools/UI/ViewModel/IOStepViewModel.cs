/*
 * Builds a list of OEE measure points when the wizard step wakes up, and marks which kinds of IO
 * each one already has configured. The user then picks one container and an IO type. The editor
 * view model for that type is resolved from the Unity container and attached to the selected
 * container. The step counts as configured when the list exists and every container reports itself
 * configured.
 */
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Services;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
using ALNEVIO.RSProduction.Modules.OfficeTools.Model.Wizard.IO;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Wizard.IO;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
	public class IOStepViewModel : WizardStepViewModelBase
	{
		private readonly ILog log;
		private readonly IDataModel model;
		private readonly IUnityContainer container;
		private readonly IWindowController windowController;
		private readonly IMeasurePointService measurePointService;

		/// <summary>
		/// The container that IOTypeSelected attaches new editors to.
		/// </summary>
		private MeasurePointContainer selectedMeasurePointContainer;
		public MeasurePointContainer SelectedMeasurePointContainer
		{
			get { return selectedMeasurePointContainer; }
			set { selectedMeasurePointContainer = value; NotifyPropertyChanged("SelectedMeasurePointContainer"); }
		}


		private IEnumerable<MeasurePointContainer> measurePointsContainers;
		public IEnumerable<MeasurePointContainer> MeasurePointContainers
		{
			get { return measurePointsContainers; }
			set { measurePointsContainers = value; NotifyPropertyChanged("MeasurePointContainers"); }
		}

		private ViewModelBase ioEditorViewModel;
		public ViewModelBase IOEditorViewModel
		{
			get { return ioEditorViewModel; }
			set { ioEditorViewModel = value; NotifyPropertyChanged(nameof(IOEditorViewModel)); }
		}


		public RelayCommand<MeasurePointContainer> BackCommand { get; }
		public RelayCommand<IOType> IOTypeSelectedCommand { get; }
		public RelayCommand<IOType> IOTypeInformationSelectedCommand { get; }
		public RelayCommand<MeasurePointContainer> SelectedMeasurePointContainerChangedCommand { get; }
		public RelayCommand ContactUsCommand { get; }

		/// <summary>
		/// Starts true, so the IO type chooser is open before any type has been picked.
		/// </summary>
		private bool selectIOTypeExpanded = true;


		public IOStepViewModel(IUnityContainer container, IDataModel model, ILog log, IWindowController windowController, IMeasurePointService measurePointService)
            : base(container)
		{
			// The Unity container goes both to the base class and to this field, which is used to
			// resolve the editor and information view models.
			this.model = model;
			this.log = log;
			this.container = container;
			this.windowController = windowController;
			this.measurePointService = measurePointService;
			
			this.IOTypeSelectedCommand = new RelayCommand<IOType>(IOTypeSelected);
			this.IOTypeInformationSelectedCommand = new RelayCommand<IOType>(IOTypeInformationSelected);
			this.SelectedMeasurePointContainerChangedCommand = new RelayCommand<MeasurePointContainer>(SelectedMeasurePointContainerChanged);
			this.BackCommand = new RelayCommand<MeasurePointContainer>(Back);
            this.ContactUsCommand = new RelayCommand(ContactUs);
		}

		private void ContactUs()
		{
			System.Diagnostics.Process.Start("https://support.example/contact");
		}

		/// <summary>
		/// Puts the container's editor to sleep, then disposes it, then clears the reference, so
		/// the container is left with no active editor.
		/// </summary>
		private void Back(MeasurePointContainer obj)
		{
            obj.IOViewModel.Sleep();
            obj.IOViewModel.Dispose();
            obj.IOViewModel = null;
		}

		/// <summary>
		/// Works as a toggle. Clicking container A selects it, and clicking A again sets the
		/// selection to null. In both cases the current editor is dropped and the type chooser is
		/// reopened.
		/// </summary>
		private void SelectedMeasurePointContainerChanged(MeasurePointContainer obj)
		{
			SelectIOTypeExpanded = true;
			IOEditorViewModel = null;

			if (this.SelectedMeasurePointContainer != obj)
			{
				SelectedMeasurePointContainer = obj;
			}
			else
			{
				SelectedMeasurePointContainer = null;
			}
		}



		/// <summary>
		/// Resolves a read-only information view model for the chosen type and wakes it before
		/// showing it in a fixed 798 by 598 popup. Any type not listed throws
		/// NotImplementedException.
		/// </summary>
		private void IOTypeInformationSelected(IOType ioType)
		{
			ViewModelBase viewModel;

			switch (ioType)
			{
				case IOType.Blackbox:
					viewModel = this.container.Resolve<BlackBoxInformationViewModel>();
					break;
				case IOType.HTTP:
					viewModel = this.container.Resolve<HttpInformationViewModel>();
					break;
				case IOType.Manual:
					viewModel = this.container.Resolve<ManualInformationViewModel>();
					break;
				case IOType.OPC:
					viewModel = this.container.Resolve<OpcInformationViewModel>();
					break;
				case IOType.Simulated:
					viewModel = this.container.Resolve<SimulatedInformationViewModel>();
					break;
				default:
					throw new NotImplementedException("UI not implemented for this IOType");
			}

			viewModel.Wakeup();
			this.windowController.ShowViewPopup(viewModel, width: 798, height: 598);
		}

		/// <summary>
		/// Only Blackbox, HTTP and Manual get Initialize with the selected container. OPC and
		/// Simulated are resolved without it. An unlisted type returns early, changing nothing.
		/// </summary>
		private void IOTypeSelected(IOType ioType)
		{
			ViewModelBase viewModel;

			switch (ioType)
			{
				case IOType.Blackbox:
					viewModel = this.container.Resolve<BlackBoxViewModel>();
					(viewModel as BlackBoxViewModel).Initialize(this.SelectedMeasurePointContainer);
					break;
				case IOType.HTTP:
					viewModel = this.container.Resolve<HttpViewModel>();
					(viewModel as HttpViewModel).Initialize(this.SelectedMeasurePointContainer);
					break;
				case IOType.Manual:
					viewModel = this.container.Resolve<ManualViewModel>();
					(viewModel as ManualViewModel).Initialize(this.SelectedMeasurePointContainer);
					break;
				case IOType.OPC:
					viewModel = this.container.Resolve<OpcViewModel>();
					break;
				case IOType.Simulated:
					viewModel = this.container.Resolve<SimulatedViewModel>();
					break;
				default:
					return;
			}

			// The editor is woken before it is attached. Then the chooser is collapsed, so the
			// attached editor takes its place.
			viewModel.Wakeup();
			this.SelectedMeasurePointContainer.IOViewModel = viewModel;
			this.SelectIOTypeExpanded = false;
		}

		/// <summary>
		/// Raises change notification on each set, even if the value is the same.
		/// </summary>
		public bool SelectIOTypeExpanded
		{
			get { return selectIOTypeExpanded; }
			set { selectIOTypeExpanded = value; base.NotifyPropertyChanged("SelectIOTypeExpanded"); }
		}

		protected override void WakingUp()
		{
			// Rebuilds the list on every wake-up. ToList makes the loop below and IsConfigured see
			// the same container objects. Without it, the deferred Select would create new
			// containers on each enumeration, and the flags set below would be lost.
			this.MeasurePointContainers = model.GetItems(RSEntityTypes.RSProducingUnit, true).Where(x => measurePointService.GetIsOEEMeasurePoint(x)).Select(x => new MeasurePointContainer(x)).ToList();

			foreach (MeasurePointContainer container in MeasurePointContainers)
			{
				//Try to catch all the configured of the Measurepoint!
				try
				{
					// Dynamic access resolves members at run time, so a missing member throws an
					// exception here that the catch below handles.
					dynamic configuration = container.MeasurePoint.ProducingUnitConfiguration;
					// A missing configuration is checked first, so the menu lookup is skipped and
					// the remaining checks for that measure point still run.
					if (configuration != null && configuration.FooterMenuItems.Contains(model.GetItem(DataRepositoryShared.RSInstances.OPMenuStops)))
					{
						container.IOInterfaceConfigured = true;
					}

					// The same configuration is read again for the second menu check, which sets
					// ManualConfigured instead.
					configuration = container.MeasurePoint.ProducingUnitConfiguration;
					if (configuration != null && configuration.FooterMenuItems.Contains(model.GetItem(DataRepositoryShared.RSInstances.OPMenuManualStopRegistration)))
					{
						container.ManualConfigured = true;
					}

					// HttpConfigured becomes true if at least one action is an extended cycle
					// signal action whose IO input is a web service gateway input.
					dynamic signalActions = container.MeasurePoint.ExtendedCycleSignalActions;

					foreach (dynamic action in signalActions)
					{
						if (action.EntityTypeID == DataRepositoryShared.RSEntityTypes.RSExtendedCycleSignalAction
							&& action.IOInterfaceInput != null
							&& action.IOInterfaceInput.EntityTypeID == DataRepositoryShared.RSEntityTypes.RSWebServiceIoGatewayInput)
						{
							container.HttpConfigured = true;
						}
					}
				}
				catch (Exception ex)
				{
					// Each measure point has its own try, so one failure does not stop the others.
					// Flags set before the failure stay set.
					log.Error(string.Format("MeasurePointContainer: Failed to parse configuration for {0}", container.MeasurePoint), ex, "WakingUp");
				}
				
			}

			// The base wake-up runs only after the containers and their flags are ready.
			base.WakingUp();
		}

		/// <summary>
		/// Returns false while the list is null, before the first wake-up. An empty list returns
		/// true, because All is true when there are no items.
		/// </summary>
		public override bool IsConfigured()
		{
			if (this.MeasurePointContainers != null)
			{
				return this.MeasurePointContainers.All(x => x.IsConfigured == true);
			}

			return false;
		}
	}
}
