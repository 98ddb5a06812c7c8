using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls.ScheduleView;
using System.Windows.Threading;
using ALNEVIO.RSProduction.Framework.Data.Model;

using System.Runtime.CompilerServices;

namespace ALNEVIO.RSProduction.Framework.UI.Controls.Touch
{
    //NOTE! This class inherits UserControl as a workaround to Telerik's RadScheduleView DataTemplates as
    //      a data source brake certain functionalities:
    //      1. Accessing the DataSource as a DataTemplateObject, whereas the userControl is a real obj.
    //      2. Dragging and dropping of appointments don't work.
    //      3. Appointments can glitch when resizing.
    public partial class RSStopItem : UserControl
    {
        /// <summary>
        /// Only stored; this class never reads it or reacts to a change.
        /// </summary>
        public static readonly DependencyProperty OldDataContextProperty =
                    DependencyProperty.Register("OldDataContext", typeof(object), typeof(RSStopItem), new PropertyMetadata(null));

        public object OldDataContext
        {
            get { return GetValue(OldDataContextProperty); }
            set { SetValue(OldDataContextProperty, value); }
        }

        /// <summary>
        /// Accepts only IRSProxyItem values. There is no change callback, so a new stop item
        /// reaches the display only through bindings on this property.
        /// </summary>
        public static readonly DependencyProperty StopItemProperty =
                    DependencyProperty.Register("StopItem", typeof(IRSProxyItem), typeof(RSStopItem), new PropertyMetadata(null));

        public IRSProxyItem StopItem
        {
            get { return (IRSProxyItem)GetValue(StopItemProperty); }
            set { SetValue(StopItemProperty, value); }
        }


        public RSStopItem()
        {
            InitializeComponent();
        }

    }
}
