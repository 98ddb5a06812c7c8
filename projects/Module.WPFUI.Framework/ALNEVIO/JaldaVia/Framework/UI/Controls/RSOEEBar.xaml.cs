/*
 * A WPF bar control that turns one OEE data item into figures for binding: the OEE value, its
 * remaining gap split into three loss shares, a goal split and a color. BuildData reads the item
 * from the DataContext or the OEE dependency property and runs from the constructor and whenever
 * OEE changes. Since these plain properties are set in code rather than through bindings, each
 * change is announced by hand through OnPropertyChanged.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ALNEVIO.JaldaVia.Framework.UI.Controls
{
    public partial class RSOEEBar : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
       
        /// <summary>
        /// One bar's values: TAK holds the OEE percentage, and T, A and K hold the three loss
        /// shares that fill the gap to 100.
        /// </summary>
        public class OEEData
        {
            public double TAK { get; set; }

            public double T { get; set; }

            public double A { get; set; }

            public double K { get; set; }

            public string Time { get; set; }
        }

        public double[] BasicData { get; set; }

        List<OEEData> data = new List<OEEData>(); 
        public List<OEEData> Data
        {
            get
            {
                return data;
                
            }
            set
            {
                data = value;

            }
        }
        /// <summary>
        /// Star-sized grid lengths summing to 100, so the goal part takes percent/100 of the width.
        /// </summary>
        public System.Windows.GridLength GoalValue { get; set; }
        public System.Windows.GridLength NonGoalValue { get; set; }
        public RSOEEBar()
        {
           
            this.InitializeComponent();

            this.DataContextChanged += new DependencyPropertyChangedEventHandler(RSOEEBar_DataContextChanged);

            BuildData();

        }

        private void RSOEEBar_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

           
        }

        /// <summary>
        /// Example: percent 25 gives 25* and 75*; percents above 100 clamp the remainder to 0*.
        /// </summary>
        private void SetGoalValue(double percent)
        {
          

            GoalValue = new GridLength(percent, GridUnitType.Star);
            NonGoalValue = new GridLength(System.Math.Max(0, 100 - percent), GridUnitType.Star);

            OnPropertyChanged("GoalValue");
            OnPropertyChanged("NonGoalValue");

        }
        private void BuildData()
        {
            // && binds tighter than ||, so the item is taken from either source as long as one of
            // them is an RSOEEDataItem.
            if (this.DataContext != null && this.DataContext is ALNEVIO.RSProduction.Data.Client.Model.RSOEEDataItem || (OEE != null && OEE is ALNEVIO.RSProduction.Data.Client.Model.RSOEEDataItem))

            {


                data = new List<OEEData>();
                OEEData d = new OEEData();


                // The DataContext wins when it holds an RSOEEDataItem; otherwise the OEE property
                // is used. Its members are read dynamically at runtime.
                dynamic dataitem = this.DataContext == null || !(this.DataContext is ALNEVIO.RSProduction.Data.Client.Model.RSOEEDataItem) ? OEE : this.DataContext;

                double availabilityLoss = 100 - dataitem.Availability_data, performanceLoss = 100 - dataitem.Performance_data, qualityLoss = 100 - dataitem.Quality_data;

                d.TAK = dataitem.OEE_data;

                // The gap to 100 is shared out in proportion to each loss. Example: OEE 60,
                // availability 80, performance 90, quality 90 gives losses 20, 10 and 10, summing
                // to 40, so T=20, A=10, K=10, and the four values total 100.
                if (dataitem.OEE_data < 100)
                {
                    d.T = (100 - dataitem.OEE_data) * (availabilityLoss / (availabilityLoss + performanceLoss + qualityLoss));
                    d.A = (100 - dataitem.OEE_data) * (performanceLoss / (availabilityLoss + performanceLoss + qualityLoss));

                    d.K = (100 - dataitem.OEE_data) * (qualityLoss / (availabilityLoss + performanceLoss + qualityLoss));
                }
                else
                {
                    d.T = d.A = d.K = 0;

                }

                d.TAK = dataitem.OEE_data;

                d.Time = " ";

                BasicData = new double[] { d.TAK, d.T, d.A, d.K };



                // The TAK text comes from the item's OEE member, not from the numeric OEE_data.
                TAK = dataitem.OEE;

                OnPropertyChanged("BasicData");
                OnPropertyChanged("Data");
                OnPropertyChanged("TAK");



                // The goal is expressed as a percentage of the maximum. For example, a goal of 50
                // against a maximum of 200 gives 25. The bar is green when OEE reaches the goal
                // and red otherwise. With no positive maximum, the goal is 0 and the bar is gray.
                if (dataitem.ProducedUnitsMaxValue_data > 0)
                {
                    double goalvalue = (dataitem.ProducedUnitsGoalValue_data / dataitem.ProducedUnitsMaxValue_data) * 100;


                    SetGoalValue(goalvalue);

                    if (goalvalue <= d.TAK)
                    {
                        Color = Colors.Green;
                    }
                    else
                    {
                        Color = Colors.Red;
                    }
                }
                else
                {
                    SetGoalValue(0);
                    Color = Colors.LightGray;
                }

                OnPropertyChanged("Color");
            }
        }

        public static readonly DependencyProperty OEEProperty =
           DependencyProperty.Register("OEE", typeof(object), typeof(RSOEEBar),
           new PropertyMetadata(OEEChangedProp));
        public object OEE
        {
            get { return GetValue(OEEProperty); }
            set { SetValue(OEEProperty, value); }
        }

        /// <summary>
        /// Rebuilds every derived value whenever OEE is assigned.
        /// </summary>
        private static void OEEChangedProp(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            var me = d as RSOEEBar;

            me.BuildData();

        }

        public System.Windows.Media.Color Color { get; set; }

        public string TAK { get; set; }

        Visibility ShowNumbers { get; set; }

        protected void OnPropertyChanged(string name)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot leave it null.
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this,
                new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    }
}
