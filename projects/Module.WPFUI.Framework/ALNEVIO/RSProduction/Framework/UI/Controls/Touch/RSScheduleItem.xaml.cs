using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls.ScheduleView;
using System.Windows.Threading;


namespace ALNEVIO.RSProduction.Framework.UI.Controls.Touch
{
    //NOTE! This class inherits UserControl as a workaround to Telerik's RadScheduleView DataTemplates as
    //      a data source brake certain functionalities:
    //      1. Accessing the DataSource as a DataTemplateObject, whereas the userControl is a real obj.
    //      2. Dragging and dropping of appointments don't work.
    //      3. Appointments can glitch when resizing.
    public partial class RSScheduleItem : UserControl
    {

        /// <summary>
        /// Typed as object, so any schedule entry can be bound. There is no change callback, so
        /// setting it runs no code in this class.
        /// </summary>
        public static readonly DependencyProperty ScheduleProperty =
            DependencyProperty.Register("Schedule", typeof(System.Object), typeof(RSScheduleItem), new PropertyMetadata(null));

        public System.Object Schedule
        {
            get { return GetValue(ScheduleProperty); }
            set { SetValue(ScheduleProperty, value); }
        }

        /// <summary>
        /// Only stored here; nothing in this class reads it or reacts to a change.
        /// </summary>
        public static readonly DependencyProperty OldDataContextProperty =
            DependencyProperty.Register("OldDataContext", typeof(System.Object), typeof(RSScheduleItem), new PropertyMetadata(null));

        public System.Object OldDataContext
        {
            get { return GetValue(OldDataContextProperty); }
            set { SetValue(OldDataContextProperty, value); }
        }

        public RSScheduleItem()
        {
            InitializeComponent();
        }

    }
}
