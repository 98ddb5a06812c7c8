/*
 * Turns clicks on a property path link into two bubbling routed events and leaves navigation and
 * editing to whichever ancestor handles them. Clicking the text raises Navigate with the
 * DataContext item and PropertyName. Clicking the browse button raises OpenEditor with ParentItem,
 * PropertyName and the property's current path value. ParentItem and PropertyName are dependency
 * properties, so both can be bound.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Utils;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
    public partial class RSPathLink : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Both events bubble, so a handler on any ancestor receives them. They are raised with
        /// OpenEditorEventArgs and BrowseEventArgs, although the registered handler type is
        /// RoutedEventHandler.
        /// </summary>
        public static readonly RoutedEvent OpenEditorEvent = EventManager.RegisterRoutedEvent("OpenEditor", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RSPathLink));
        public static readonly RoutedEvent NavigateEvent = EventManager.RegisterRoutedEvent("Navigate", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RSPathLink));
        public static readonly DependencyProperty ParentItemProperty = DependencyProperty.Register("ParentItem", typeof(IRSProxyItem), typeof(RSPathLink), new PropertyMetadata(null));
        public IRSProxyItem ParentItem
        {
            get { return (IRSProxyItem)GetValue(ParentItemProperty); }
            set { SetValue(ParentItemProperty, value); }
        }
        public static readonly DependencyProperty PropertyNameProperty = DependencyProperty.Register("PropertyName", typeof(string), typeof(RSPathLink), new PropertyMetadata(null));

        public string PropertyName
        {
            get { return (string)GetValue(PropertyNameProperty); }
            set { SetValue(PropertyNameProperty, value); }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(String propertyName)
        {
            // Raises the event only when a subscriber is attached. With no handlers the call does
            // nothing.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public RSPathLink()
        {
            InitializeComponent();
        }

        /// <summary>
        /// DataContext must be an IRSProxyItem or null. Any other type throws on the cast.
        /// </summary>
        private void txtContent_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var item = (IRSProxyItem)DataContext;
            this.RaiseEvent(new BrowseEventArgs(NavigateEvent, this) { Item = item, PropertyName = this.PropertyName });
        }

        /// <summary>
        /// Requires ParentItem and PropertyName to be set, naming an RSPathString property. The
        /// event carries the item, property name and current path, so the editor handler knows what
        /// it is editing.
        /// </summary>
        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            // The path is read at click time, so the editor starts from the current value and not
            // from one captured earlier.
            string path = ParentItem.GetProperty<DataRepositoryShared.RSPathString>(PropertyName).Value;
            var item = this.ParentItem;
            var property = this.PropertyName;
            
            this.RaiseEvent(new OpenEditorEventArgs(OpenEditorEvent, this) { Item = item, Content = path, PropertyName = property});
        }
    }
}
