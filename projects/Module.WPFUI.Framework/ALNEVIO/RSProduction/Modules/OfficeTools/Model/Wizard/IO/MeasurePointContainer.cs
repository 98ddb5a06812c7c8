/*
 * Wizard-side state for configuring the I/O of one measure point. It wraps a required dynamic
 * measure point and holds the chosen IOType. It also keeps five independent flags, one per source
 * kind, plus the selected interface and the view model shown for it. Each setter raises a change
 * notification for its own property name, and only when the value actually changes. IsConfigured
 * combines the flags on demand.
 */
using System;
using ALNEVIO.RSProduction.Framework.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.Model.Wizard.IO
{
	public class MeasurePointContainer : PropertyChangedBase
	{
		#region Data

		private IOType ioType;
		private bool httpConfigured;
		private bool opcConfigured;
		private bool manualConfigured;
		private bool ioInterfaceConfigured;
		private bool simulatedConfigured;
		private BlackBoxContainer ioInterface;
		private IViewModelBase ioViewModel;
		#endregion // Data

		#region Construction

		/// <summary>
		/// Fails fast on null, so MeasurePoint is non-null for the life of the object.
		/// </summary>
		public MeasurePointContainer(dynamic measurePoint)
		{
			if (measurePoint == null) throw new ArgumentNullException(nameof(measurePoint));
			this.MeasurePoint = measurePoint;
		}

		#endregion // Construction

		#region Public Properties

		public dynamic MeasurePoint { get; }

		public IOType IOType
		{
			get { return this.ioType; }
			set
			{
				if(this.ioType != value)
				{
					this.ioType = value;
					this.NotifyPropertyChanged("IOType");
				}
			}
		}

		public bool HttpConfigured
		{
			get { return this.httpConfigured; }
			set
			{
				if (this.httpConfigured != value)
				{
					this.httpConfigured = value;
					this.NotifyPropertyChanged("HttpConfigured");
				}
			}
		}

		public bool OpcConfigured
		{
			get { return this.opcConfigured; }
			set
			{
				if (this.opcConfigured != value)
				{
					this.opcConfigured = value;
					this.NotifyPropertyChanged("OpcConfigured");
				}
			}
		}

		public bool ManualConfigured
		{
			get { return this.manualConfigured; }
			set
			{
				if (this.manualConfigured != value)
				{
					this.manualConfigured = value;
					this.NotifyPropertyChanged("ManualConfigured");
				}
			}
		}

		public bool IOInterfaceConfigured
		{
			get { return this.ioInterfaceConfigured; }
			set
			{
				if (this.ioInterfaceConfigured != value)
				{
					this.ioInterfaceConfigured = value;
					this.NotifyPropertyChanged("IOInterfaceConfigured");
				}
			}
		}

		public bool SimulatedConfigured
		{
			get { return this.simulatedConfigured; }
			set
			{
				if (this.simulatedConfigured != value)
				{
					this.simulatedConfigured = value;
					this.NotifyPropertyChanged("SimulatedConfigured");
				}
			}
		}

		/// <summary>
		/// The setter compares with != on the class type, so assigning the same container instance
		/// raises no notification.
		/// </summary>
		public BlackBoxContainer IOInterface
		{
			get { return this.ioInterface; }
			set
			{
				if(this.ioInterface != value)
				{
					this.ioInterface = value;
					this.NotifyPropertyChanged("IOInterface");
				}
			}
		}

		public IViewModelBase IOViewModel
		{
			get { return this.ioViewModel; }
			set
			{
				if(this.ioViewModel != value)
				{
					this.ioViewModel = value;
					this.NotifyPropertyChanged("IOViewModel");
				}
			}
		}

		/// <summary>
		/// True when at least one of the five flags is set. For example, with only OpcConfigured
		/// true, the result is true. Because it is computed on each read and its name is never
		/// passed to NotifyPropertyChanged, bindings update only when they re-read it.
		/// </summary>
		public bool IsConfigured
		{
			get { return this.SimulatedConfigured || this.IOInterfaceConfigured || this.HttpConfigured || this.ManualConfigured || this.OpcConfigured; }
		}

		#endregion // Public Properties

		#region Overrides

		/// <summary>
		/// Shows the wrapped measure point's own text. It falls back to the base type name only if
		/// MeasurePoint were null.
		/// </summary>
		public override string ToString()
		{
			if (this.MeasurePoint != null)
				return this.MeasurePoint.ToString();
			return base.ToString();
		}

		#endregion // Overrides
	}
}
