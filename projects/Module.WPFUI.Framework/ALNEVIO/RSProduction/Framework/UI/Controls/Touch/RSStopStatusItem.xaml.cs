using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using ALNEVIO.RSProduction.Modules.OperatorTools.Model;

namespace ALNEVIO.RSProduction.Framework.UI.Controls.Touch
{
    //NOTE! This class inherits UserControl as a workaround to Telerik's RadScheduleView DataTemplates as
    //      a data source brake certain functionalities:
    //      1. Accessing the DataSource as a DataTemplateObject, whereas the userControl is a real obj.
    //      2. Dragging and dropping of appointments don't work.
    //      3. Appointments can glitch when resizing.
    public partial class RSStopStatusItem : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Holds the producing unit status model. There is no change callback, so a new value
        /// reaches the UI only through bindings on this property.
        /// </summary>
        public static readonly DependencyProperty ProducingUnitStatusProperty =
            DependencyProperty.Register("ProducingUnitStatus", typeof(ProducingUnitStatusModel), typeof(RSStopStatusItem), new PropertyMetadata(null));

        public ProducingUnitStatusModel ProducingUnitStatus
        {
            get { return (ProducingUnitStatusModel)GetValue(ProducingUnitStatusProperty); }
            set { SetValue(ProducingUnitStatusProperty, value); }
        }

        public RSStopStatusItem()
        {
            InitializeComponent();
        }

    }
}
