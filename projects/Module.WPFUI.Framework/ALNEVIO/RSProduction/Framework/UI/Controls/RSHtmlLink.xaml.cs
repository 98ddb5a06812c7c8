/*
 * Shows a clickable link for one HTML-valued property of an item. When the left mouse button is
 * released, it raises a bubbling routed event carrying the item, the property name and the
 * property's current HTML text. ParentItem and PropertyName, set as dependency properties, pick
 * the property. The click handler reads them only at click time, so both must be set before the
 * user clicks. Handling the event, including opening any editor, is left to an ancestor element.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Utils;
using Telerik.Windows.Controls;
using DataRepositoryShared;
namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
    /// <summary>
    /// Provides a link that opens the editor for an HTML property.
    /// </summary>
    public partial class RSHtmlLink : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
         #region Routed Events

        /// <summary>
        /// Open Editor
        /// </summary>
        public event RoutedEventHandler OpenEditor
        {
            // Handlers go into the element's routed handler store rather than a delegate field, so
            // ancestors can also listen through OpenEditorEvent without holding a reference to
            // this control.
            add { AddHandler(OpenEditorEvent, value); }
            remove { RemoveHandler(OpenEditorEvent, value); }
        }

        /// <summary>
        /// Open our Editor event
        /// </summary>
        public static readonly RoutedEvent OpenEditorEvent = EventManager.RegisterRoutedEvent("OpenEditor", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RSHtmlLink));

        #endregion
        public RSHtmlLink()
        {
            // Required to initialize variables
            InitializeComponent();
           
            
        }
        #region Dependency Properties

        /// <summary>
        /// Parent item property
        /// </summary>
        public static readonly DependencyProperty ParentItemProperty =
            DependencyProperty.Register(
                "ParentItem",
                typeof(IRSProxyItem),
                typeof(RSHtmlLink),
                new PropertyMetadata(null));

        /// <summary>
        /// Property name property
        /// </summary>
        public static readonly DependencyProperty PropertyNameProperty =
            DependencyProperty.Register(
                "PropertyName",
                typeof(string),
                typeof(RSHtmlLink),
                new PropertyMetadata(null));


        #region Public Dependency Property Wrappers

        /// <summary>
        /// Access the parent item
        /// </summary>
        public IRSProxyItem ParentItem
        {
            get { return (IRSProxyItem)this.GetValue(ParentItemProperty); }
            set { this.SetValue(ParentItemProperty, value); }
        }

        /// <summary>
        /// Access the property name
        /// </summary>
        public string PropertyName
        {
            get { return (string)this.GetValue(PropertyNameProperty); }
            set { this.SetValue(PropertyNameProperty, value); }
        }

        #endregion

        #endregion

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(String propertyName)
        {

            // With no subscribers the call does nothing.
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));

            }
        }

        #endregion

        private void txtContent_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Reads the value through the item on each click rather than caching it, so the event
            // carries whatever text the property holds at that moment.
            var content = ParentItem.GetProperty<RSHTMLString>(PropertyName).Value;
            var item = ParentItem;
            var property = PropertyName;

            // The event bubbles from this control upward; an ancestor that sets Handled stops it
            // from reaching higher elements.
            this.RaiseEvent(new OpenEditorEventArgs(OpenEditorEvent, this) { Item = item, Content = content, PropertyName = property });

        }


    }

}
