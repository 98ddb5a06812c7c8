/*
 * Bindable form state for defining a measure point: name, production type, theme and three kind
 * flags. Every property except MeasurePoint raises a change notification when its value changes.
 * The three flags are independent, and nothing here makes them mutually exclusive.
 */
using ALNEVIO.RSProduction.Framework.Model;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.Model.Wizard.MeasurePoint
{
	public class MeasurePointContainer : PropertyChangedBase
	{

		#region Data

		private string name;
		private string productionType;
		private dynamic theme;
		private bool isActMeasurePoint;
		private bool isEnergyMeasurePoint;
		private bool isOEEMeasurePoint;

		#endregion // Data

		#region Public Properties

		public string Name
		{
			get { return this.name; }
			set
			{
				if(this.name != value)
				{
					this.name = value;
					this.NotifyPropertyChanged("Name");
				}
			}
		}

		public string ProductionType
		{
			get { return this.productionType; }
			set
			{
				if (this.productionType != value)
				{
					this.productionType = value;
					this.NotifyPropertyChanged("ProductionType");
				}
			}
		}

		/// <summary>
		/// Plain auto-property, so assigning it raises no change notification.
		/// </summary>
		public dynamic MeasurePoint { get; set; }

		/// <summary>
		/// With a dynamic field and value, != is bound at run time. The comparison used therefore
		/// depends on the actual runtime types of the two themes.
		/// </summary>
		public dynamic Theme
		{
			get { return this.theme; }
			set
			{
				if(this.theme != value)
				{
					this.theme = value;
					this.NotifyPropertyChanged("Theme");
				}
			}
		}

		public bool IsActMeasurePoint
		{
			get { return this.isActMeasurePoint; }
			set
			{
				if(this.isActMeasurePoint != value)
				{
					this.isActMeasurePoint = value;
					this.NotifyPropertyChanged("IsActMeasurePoint");
				}
			}
		}

		public bool IsEnergyMeasurePoint
		{
			get { return this.isEnergyMeasurePoint; }
			set
			{
				if (this.isEnergyMeasurePoint != value)
				{
					this.isEnergyMeasurePoint = value;
					this.NotifyPropertyChanged("IsEnergyMeasurePoint");
				}
			}
		}

		public bool IsOEEMeasurePoint
		{
			get { return this.isOEEMeasurePoint; }
			set
			{
				if (this.isOEEMeasurePoint != value)
				{
					this.isOEEMeasurePoint = value;
					this.NotifyPropertyChanged("IsOEEMeasurePoint");
				}
			}
		}

		#endregion // Public Properties
	}
}
