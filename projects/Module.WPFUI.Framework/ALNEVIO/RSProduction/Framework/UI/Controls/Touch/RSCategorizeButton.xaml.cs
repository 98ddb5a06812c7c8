/*
 * A button control that asks for one property of an IRSProxyItem to be categorized. ParentItem and
 * PropertyName name the item and the property. ButtonText reads the Caption of that property's
 * Item for display. The Show_CategorizeWindow handler raises the bubbling ShowCategorizeView
 * routed event with a CategorizeEventArgs that carries the same two values, so an ancestor can
 * open the categorize view.
 */
using System.Linq;

using System.Windows;
using System.Windows.Controls;

using Telerik.Windows.Controls;
using Telerik.Windows;

using ALNEVIO.RSProduction.Framework.Data.Model;

namespace ALNEVIO.RSProduction.Framework.UI.Controls.Touch
{
    /// <summary>
    /// Interaction logic for RSCategorizeButton.xaml
    /// </summary>
    public partial class RSCategorizeButton : UserControl
    {
        public static readonly RoutedEvent ShowCategorizeViewEvent = EventManager.RegisterRoutedEvent("ShowCategorizeView", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RSCategorizeButton));

        public static readonly DependencyProperty ParentItemProperty = DependencyProperty.Register("ParentItem", typeof(IRSProxyItem), typeof(RSCategorizeButton), new PropertyMetadata(null));
        public static readonly DependencyProperty PropertyNameProperty = DependencyProperty.Register("PropertyName", typeof(string), typeof(RSCategorizeButton), new PropertyMetadata(null));

        public RSCategorizeButton()
        {
            this.InitializeComponent();
        }

        public string ButtonText
        {
            get 
            {
                // Reads the member named by PropertyName from ParentItem, then that value's Item
                // member; both lookups go through TypeHelper.GetProperty by name at run time.
                object prop = ALNEVIO.RSProduction.Utils.TypeHelper.GetProperty(this.ParentItem, this.PropertyName);
                dynamic item = ALNEVIO.RSProduction.Utils.TypeHelper.GetProperty(prop, "Item");

                // Caption is bound dynamically, so a value without it fails only when this getter
                // runs. ButtonText is a plain property with no change notification.
                return item.Caption;
            }
        }

        private void Show_CategorizeWindow(object sender, RoutedEventArgs e)
        {
            // Bubble routing sends this up the element tree, so any ancestor listening for
            // ShowCategorizeViewEvent receives the item and the property name in the args.
            this.RaiseEvent(new CategorizeEventArgs(ShowCategorizeViewEvent, this) { Source = this, Item = this.ParentItem, PropertyName = this.PropertyName });
        }

        /// <summary>
        /// Determines the item the Categorizebutton references.
        /// The same instance should be referenced from by the "CategorizeEventArgs".
        /// </summary>
        public IRSProxyItem ParentItem
        {
            get { return (IRSProxyItem)this.GetValue(ParentItemProperty); }
            set { this.SetValue(ParentItemProperty, value); }
        }

        /// <summary>
        /// Determines the name of the property on "ParentItem" the Categorizebutton references.
        /// The same instance should be referenced from by the "CategorizeEventArgs".
        /// </summary>
        public string PropertyName
        {
            get { return (string)this.GetValue(PropertyNameProperty); }
            set { this.SetValue(PropertyNameProperty, value); }
        }
    }

    public class CategorizeEventArgs : RadRoutedEventArgs
    {
        public CategorizeEventArgs()
        {
        }

        public CategorizeEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }

        public IRSProxyItem Item { get; set; }
        public string PropertyName { get; set; }
    }
}
