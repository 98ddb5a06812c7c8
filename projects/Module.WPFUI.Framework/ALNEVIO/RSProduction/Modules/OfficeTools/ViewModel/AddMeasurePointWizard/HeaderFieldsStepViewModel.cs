/*
 * A wizard step that lets the user choose six header fields for a measure point. WakingUp rebuilds
 * the choice list with a "-" placeholder first, then the header field items filtered against the
 * measure point, sorted by caption. It then seeds each of the six selections from the measure
 * point's ProducingUnitConfiguration, falling back to the placeholder. GoingToSleep writes each
 * selection back to that configuration by property name, turning the placeholder into null.
 * WakingUp must run before GoingToSleep so that every selection has a value.
 */
namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.AddMeasurePointWizard
{
    using System.Collections.ObjectModel;
    using System.Collections.Generic;
    using System.Linq;
    using DataRepositoryShared;
    using Framework.Data.Model;
    using Framework.Infrastructure.Services;
    using Framework.UI.Model;
    using Framework.UI.ViewModel;
    using Microsoft.Practices.Unity;
    using ViewModel;
    using Utils;
    
    public class HeaderFieldsStepViewModel : WizardStepViewModelBase
    {
        private readonly IDataModel model;
        private readonly IEnvironment environment;
        /// <summary>
        /// Held as dynamic, so ProducingUnitConfiguration and its HeaderField members are resolved
        /// at run time with no compile-time check.
        /// </summary>
        private dynamic measurePoint;
        private dynamic headerField1;
        private dynamic headerField2;
        private dynamic headerField3;
        private dynamic headerField4;
        private dynamic headerField5;
        private dynamic headerField6;

        public object MeasurePoint
        {
            get { return this.measurePoint; }
            set
            {              
                this.measurePoint = value;
                this.NotifyPropertyChanged("MeasurePoint");
            }
        }

        public dynamic HeaderField1
        {
            get { return this.headerField1; }
            set { this.headerField1 = value; this.NotifyPropertyChanged("HeaderField1"); }
        }

        public dynamic HeaderField2
        {
            get { return this.headerField2; }
            set { this.headerField2 = value; this.NotifyPropertyChanged("HeaderField2"); }
        }

        public dynamic HeaderField3
        {
            get { return this.headerField3; }
            set { this.headerField3 = value; this.NotifyPropertyChanged("HeaderField3"); }
        }

        public dynamic HeaderField4
        {
            get { return this.headerField4; }
            set { this.headerField4 = value; this.NotifyPropertyChanged("HeaderField4"); }
        }

        public dynamic HeaderField5
        {
            get { return this.headerField5; }
            set { this.headerField5 = value; this.NotifyPropertyChanged("HeaderField5"); }
        }

        public dynamic HeaderField6
        {
            get { return this.headerField6; }
            set { this.headerField6 = value; this.NotifyPropertyChanged("HeaderField6"); }
        }

        public ObservableCollection<object> AvailableHeaders { get; set; } = new ObservableCollection<object>();
        
        /// <summary>
        /// Placeholder meaning "no header". It is the first entry of AvailableHeaders, and
        /// GoingToSleep compares each selection's ToString against it to decide when to store null.
        /// </summary>
        private string emptyValue = "-";

        /// <summary>
        /// Only stores the measure point and services; the choice list and selections are built
        /// later, in WakingUp.
        /// </summary>
        public HeaderFieldsStepViewModel(object measurePoint, IUnityContainer container, IDataModel model, IEnvironment environment, IMeasurePointService measurePointService)
            : base(container)
        {   
            this.model = model;
            this.environment = environment;
            this.measurePoint = measurePoint;
        }

        protected override void WakingUp()
        {
            // Cleared before refilling so that waking the step again does not duplicate entries.
            this.AvailableHeaders.Clear();
            // Added before the sorted items so the placeholder stays at index 0, which
            // FirstOrDefault below relies on.
            this.AvailableHeaders.Add(this.emptyValue);

            // Fetches OperatorToolsHeaderField items and passes them, with the measure point, to
            // AddMeasurePointViewModel.FilterMeasurePointItemsOnActLicense; the result is added
            // ordered by Caption.
            List<IRSProxyItem> headers = AddMeasurePointViewModel.FilterMeasurePointItemsOnActLicense(this.measurePoint, this.model.GetItems(RSEntityTypes.OperatorToolsHeaderField, true));
            foreach (IRSProxyItem item in headers.OrderBy(x => x.Caption))
            {
                this.AvailableHeaders.Add(item);
            }

            // Since AvailableHeaders always starts with the placeholder, FirstOrDefault returns
            // "-". Example: a null HeaderField1 in the configuration shows as "-", while a stored
            // item is kept as the selection.
            this.HeaderField1 = this.measurePoint.ProducingUnitConfiguration.HeaderField1 != null ? this.measurePoint.ProducingUnitConfiguration.HeaderField1 : this.AvailableHeaders.FirstOrDefault();
            this.HeaderField2 = this.measurePoint.ProducingUnitConfiguration.HeaderField2 != null ? this.measurePoint.ProducingUnitConfiguration.HeaderField2 : this.AvailableHeaders.FirstOrDefault();
            this.HeaderField3 = this.measurePoint.ProducingUnitConfiguration.HeaderField3 != null ? this.measurePoint.ProducingUnitConfiguration.HeaderField3 : this.AvailableHeaders.FirstOrDefault();
            this.HeaderField4 = this.measurePoint.ProducingUnitConfiguration.HeaderField4 != null ? this.measurePoint.ProducingUnitConfiguration.HeaderField4 : this.AvailableHeaders.FirstOrDefault();
            this.HeaderField5 = this.measurePoint.ProducingUnitConfiguration.HeaderField5 != null ? this.measurePoint.ProducingUnitConfiguration.HeaderField5 : this.AvailableHeaders.FirstOrDefault();
            this.HeaderField6 = this.measurePoint.ProducingUnitConfiguration.HeaderField6 != null ? this.measurePoint.ProducingUnitConfiguration.HeaderField6 : this.AvailableHeaders.FirstOrDefault();
        }

        protected override void GoingToSleep()
        {
            // The property name is passed as a string because the configuration is dynamic.
            // Example: if slot 1 shows "-", HeaderField1 is set to null; otherwise the selected
            // item is written unchanged.
            TypeHelper.SetProperty(this.measurePoint.ProducingUnitConfiguration, "HeaderField1", HeaderField1.ToString() != this.emptyValue ? this.headerField1 : null);
            TypeHelper.SetProperty(this.measurePoint.ProducingUnitConfiguration, "HeaderField2", HeaderField2.ToString() != this.emptyValue ? this.headerField2 : null);
            TypeHelper.SetProperty(this.measurePoint.ProducingUnitConfiguration, "HeaderField3", HeaderField3.ToString() != this.emptyValue ? this.headerField3 : null);
            TypeHelper.SetProperty(this.measurePoint.ProducingUnitConfiguration, "HeaderField4", HeaderField4.ToString() != this.emptyValue ? this.headerField4 : null);
            TypeHelper.SetProperty(this.measurePoint.ProducingUnitConfiguration, "HeaderField5", HeaderField5.ToString() != this.emptyValue ? this.headerField5 : null);
            TypeHelper.SetProperty(this.measurePoint.ProducingUnitConfiguration, "HeaderField6", HeaderField6.ToString() != this.emptyValue ? this.headerField6 : null);
        }
    }
}
