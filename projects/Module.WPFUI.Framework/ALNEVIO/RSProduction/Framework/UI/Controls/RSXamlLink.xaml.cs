/*
 * Shows a XAML text value and, when the text is clicked, raises the bubbling OpenEditor routed
 * event so that an ancestor can open an editor for it. Two properties point the control at the
 * value: ParentItem and PropertyName. The click handler reads the named member from the parent as
 * an RSXAMLString. It puts the object, the text and the name into the event args, so the handler
 * knows which object and property the text came from.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Utils;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
    public partial class RSXamlLink : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Bubbles up the element tree; handlers cast the args to OpenEditorEventArgs to read Item,
        /// Content and PropertyName.
        /// </summary>
        public static readonly RoutedEvent OpenEditorEvent = EventManager.RegisterRoutedEvent(
           "OpenEditor", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RSXamlLink));

        public object ParentItem
        {
            get { return GetValue(ParentItemProperty); }
            set { SetValue(ParentItemProperty, value); }
        }

        /// <summary>
        /// The DependencyProperty for the ParentItemProperty property.
        /// </summary>
        public static readonly DependencyProperty ParentItemProperty =
            DependencyProperty.Register("ParentItem", typeof(object), typeof(RSXamlLink),
                new PropertyMetadata());

        public string PropertyName
        {
            get
            {
                return (string)GetValue(PropertyNameProperty);
            }
            set { SetValue(PropertyNameProperty, value); }
        }

        /// <summary>
        /// The DependencyProperty for the PropertyNameProperty property.
        /// </summary>
        public static readonly DependencyProperty PropertyNameProperty =
            DependencyProperty.Register("PropertyName", typeof(string), typeof(RSXamlLink),
                new PropertyMetadata());

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null check skips the call when no binding or handler has subscribed.
        /// </summary>
        protected void NotifyPropertyChanged(String propertyName)
        {
            if (null != PropertyChanged)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public RSXamlLink()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ParentItem and PropertyName must both be set before a click, because the handler reads
        /// .Value from whatever TypeHelper.GetProperty returns for them.
        /// </summary>
        private void txtContent_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            object parent = ParentItem;

            string textValue = TypeHelper.GetProperty<DataRepositoryShared.RSXAMLString>(parent, PropertyName).Value;

            string propName = PropertyName;

            // Item is the parent object reference itself, so a handler can act on that object
            // directly.
            RaiseEvent(new OpenEditorEventArgs(OpenEditorEvent, this) { Item = parent ,Content= textValue, PropertyName= propName});
        }
    }
}
