/*
 * Lets a user open an editor for a script value that is held on another object. ParentItem points
 * the control at an object and PropertyName names one of its properties. A left-button release on
 * txtContent reads that property as an RSPythonString and raises a bubbling OpenEditor routed
 * event carrying the object, the property name and the script text, for an ancestor to handle.
 */
using System.Windows;
using System.Windows.Controls;

namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
    public partial class RSPythonLink : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        public RSPythonLink()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Bubbles up the element tree from this control. No CLR event wrapper is declared here, so
        /// listeners attach with AddHandler on an ancestor.
        /// </summary>
        public static readonly RoutedEvent OpenEditorEvent =
            EventManager.RegisterRoutedEvent("OpenEditor", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RSPythonLink));

        public static readonly DependencyProperty ParentItemProperty =
          DependencyProperty.Register("ParentItem", typeof(object), typeof(RSPythonLink), new PropertyMetadata(null));

        public object ParentItem
        {
            get
            {
                return GetValue(ParentItemProperty);
            }

            set
            {
                SetValue(ParentItemProperty, value);
            }
        }

        public static readonly DependencyProperty PropertyNameProperty =
          DependencyProperty.Register("PropertyName", typeof(string), typeof(RSPythonLink), new PropertyMetadata(null));

        public string PropertyName
        {
            get
            {
                return (string)GetValue(PropertyNameProperty);
            }

            set
            {
                SetValue(PropertyNameProperty, value);
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        private void txtContent_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The text is read at click time rather than cached, so the event carries the
            // property's current value. If the lookup yields null, reading Value throws before any
            // event is raised.
            string content = ALNEVIO.RSProduction.Utils.TypeHelper.GetProperty<DataRepositoryShared.RSPythonString>(this.ParentItem, this.PropertyName).Value;
            var openEditor = new OpenEditorEventArgs(OpenEditorEvent, this)
                                 {
                                     Item = this.ParentItem,
                                     Content = content,
                                     PropertyName = this.PropertyName
                                 };

            this.RaiseEvent(openEditor);
        }
    }
}
