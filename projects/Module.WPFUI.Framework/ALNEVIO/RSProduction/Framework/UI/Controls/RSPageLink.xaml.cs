/*
 * A clickable link control that asks an ancestor element to open a page. When the left mouse
 * button is released on its content, it raises the bubbling OpenPage routed event with an
 * OpenPageArgs that carries the target page, the popup flag and the popup name taken from
 * LinkName.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Utils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
    /// <summary>
    /// Payload of the OpenPage event. Handlers must cast the RoutedEventArgs they receive to this
    /// type to read Page, Popup and PopupName.
    /// </summary>
    public class OpenPageArgs : Telerik.Windows.RadRoutedEventArgs
    {
        public OpenPageArgs() { }
        public OpenPageArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source) { }
        public IRSProxyItem Page { get; set; }
        public bool Popup { get; set; }
        public string PopupName { get; set; }
    }

    public partial class RSPageLink : UserControl
    {
        /// <summary>
        /// Registered with the plain RoutedEventHandler delegate type, so the extra data travels
        /// only inside the OpenPageArgs instance.
        /// </summary>
        public static readonly RoutedEvent OpenPageEvent = EventManager.RegisterRoutedEvent("OpenPage", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RSPageLink));

        public static readonly DependencyProperty PageProperty = DependencyProperty.Register("Page", typeof(object), typeof(RSPageLink));
        public static readonly DependencyProperty LinkNameProperty = DependencyProperty.Register("LinkName", typeof(object), typeof(RSPageLink));
        public static readonly DependencyProperty IsPopupLinkProperty = DependencyProperty.Register("IsPopupLink", typeof(bool), typeof(RSPageLink));

        public RSPageLink()
        {
            InitializeComponent();
        }

        private void txtContent_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            OpenPageArgs args = new OpenPageArgs(OpenPageEvent, this);
            // Page is typed as object, so any bound value that is not an IRSProxyItem arrives as
            // null.
            args.Page = Page as IRSProxyItem;
            args.Popup = IsPopupLink;
            // LinkName can be any object and is turned into text with ToString; a null LinkName
            // stays null.
            args.PopupName = LinkName == null ? null : LinkName.ToString();
            this.RaiseEvent(args);
        }

        public object Page
        {
            get { return GetValue(PageProperty); }
            set { SetValue(PageProperty, value); }
        }

        public object LinkName
        {
            get { return GetValue(LinkNameProperty); }
            set { SetValue(LinkNameProperty, value); }
        }
        public bool IsPopupLink
        {
            get { return (bool)GetValue(IsPopupLinkProperty); }
            set { SetValue(IsPopupLinkProperty, value); }
        }
    }
}
