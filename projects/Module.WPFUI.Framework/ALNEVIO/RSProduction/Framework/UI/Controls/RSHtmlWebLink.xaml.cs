/*
 * Shows a hyperlink held in one web-link property of an item and, when the view part is clicked,
 * raises a bubbling routed event asking an ancestor to open that address. ParentItem and
 * PropertyName choose the property. Value reads and writes it through the item, wrapping the
 * string in a new link-string object on write. Edit is a plain flag that raises PropertyChanged,
 * so bindings can follow it. Opening the page itself is left to whoever handles the event.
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
using DataRepositoryShared;
namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
    /// <summary>
    /// Provides a hyperlink to an external page.
    /// </summary>
    public partial class RSHtmlWebLink : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for Edit; it is not a dependency property, so change notice comes only
        /// from the setter.
        /// </summary>
        private bool _edit;
        #region Routed Events

        /// <summary>
        /// Open external page
        /// </summary>
        public event RoutedEventHandler OpenExternalPage
        {
            add { AddHandler(OpenExternalPageEvent, value); }
            remove { RemoveHandler(OpenExternalPageEvent, value); }
        }

        /// <summary>
        /// Open external page event
        /// </summary>
        public static readonly RoutedEvent OpenExternalPageEvent = EventManager.RegisterRoutedEvent("OpenExternalPage", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RSHtmlWebLink));

        #endregion
        public RSHtmlWebLink()
        {
            // Required to initialize variables
            InitializeComponent();
            // Goes through the setter, so PropertyChanged is raised, though at this point no
            // handler has had a chance to subscribe.
            Edit = false;
        }

        public bool Edit
        {
            get { return _edit;  }
            set {
                _edit = value;
                this.NotifyPropertyChanged("Edit");
            }
        }
        #region Dependency Properties

        /// <summary>
        /// Parent item property
        /// </summary>
        public static readonly DependencyProperty ParentItemProperty =
            DependencyProperty.Register(
                "ParentItem",
                typeof(IRSProxyItem),
                typeof(RSHtmlWebLink),
                new PropertyMetadata(null));

        /// <summary>
        /// Property name property
        /// </summary>
        public static readonly DependencyProperty PropertyNameProperty =
            DependencyProperty.Register(
                "PropertyName",
                typeof(string),
                typeof(RSHtmlWebLink),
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

        public string Value
        {
            // Returns an empty string while the item or the property name is missing, so a binding
            // shows empty text until both are set.
            get { if(ParentItem==null||String.IsNullOrEmpty(PropertyName))return ""; else
                return this.ParentItem.GetProperty<RSHtmlWebLinkString>(PropertyName).Value; }
            // Writing needs ParentItem to be set. Value is computed, so a change to ParentItem or
            // PropertyName raises no notice for Value; only this setter does.
            set { 
                this.ParentItem.SetProperty(PropertyName, new RSHtmlWebLinkString() { Value = value });
                this.NotifyPropertyChanged("Value");
            }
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
        private void View_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only URL is filled in; Popup stays false and PageName null, the defaults of their
            // types.
            this.RaiseEvent(new OpenExternalPageEventArgs(OpenExternalPageEvent, this) { URL = Value});
        }

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(String propertyName)
        {

            if (null != PropertyChanged)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));

            }
        }

        #endregion

        private void Edit_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }
    }
   
}
