/*
 * Provides a link control for one reference of a proxy item that raises bubbling routed events
 * when the user browses, creates a new item or clicks the content. Each event carries the
 * DataContext as Item, ReferenceItem as Reference, and PropertyName, so one ancestor handler can
 * serve many links. Changing ReferenceItem keeps IsEmpty in step and may adopt the reference's
 * icon.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Utils;
using ALNEVIO.RSProduction.Framework.UI.Resources;
using Telerik.Windows.Controls;
using ToolTip = System.Windows.Controls.ToolTip;
using ToolTipService = System.Windows.Controls.ToolTipService;
using UserControl = System.Windows.Controls.UserControl;

namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
    /// <summary>
    /// Used for both the Browse and the Navigate events; handlers tell them apart by RoutedEvent.
    /// </summary>
    public class BrowseEventArgs : Telerik.Windows.RadRoutedEventArgs
    {
        public BrowseEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }
        public BrowseEventArgs()
        { }

        public IRSProxyItem Item { get; set; }
        public IRSProxyItem Reference { get; set; }

        public string PropertyName { get; set; }
    }

    /// <summary>
    /// Unlike BrowseEventArgs, this derives from plain WPF RoutedEventArgs.
    /// </summary>
    public class CreateNewEventArgs : RoutedEventArgs
    {
        public CreateNewEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }
        public CreateNewEventArgs()
        { }

        public IRSProxyItem Item { get; set; }
        public IRSProxyItem Reference { get; set; }

        public string PropertyName { get; set; }
    }
    /// <summary>
    /// Interaction logic for RSLink.xaml
    /// </summary>
    public partial class RSLink : UserControl
    {
        /// <summary>
        /// All three use the plain RoutedEventHandler signature, so handlers receive
        /// RoutedEventArgs and must cast to the concrete args type.
        /// </summary>
        public static readonly RoutedEvent NavigateEvent =
            EventManager.RegisterRoutedEvent("Navigate", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RSLink));

        public static readonly RoutedEvent BrowseEvent =
       EventManager.RegisterRoutedEvent("Browse", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RSLink));
        public static readonly RoutedEvent CreateNewEvent =
     EventManager.RegisterRoutedEvent("CreateNew", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RSLink));


        /// <summary>
        /// Every change of ReferenceItem, including a change to null, runs NotifyReferenceChanged
        /// through NotifyIconChanged.
        /// </summary>
        public static readonly DependencyProperty ReferenceItemProperty =
 DependencyProperty.Register("ReferenceItem",
  typeof(object),
 typeof(RSLink), new PropertyMetadata(NotifyIconChanged));


        public static readonly DependencyProperty PropertyNameProperty =
DependencyProperty.Register("PropertyName",
 typeof(string),
typeof(RSLink), new PropertyMetadata(null));

        public static readonly DependencyProperty IconProperty =
DependencyProperty.Register("Icon",
 typeof(object),
typeof(RSLink), new PropertyMetadata(null));
     
        public static readonly DependencyProperty DisableBrowseProperty =
     DependencyProperty.Register("DisableBrowse",
     typeof(bool),
     typeof(RSLink), new PropertyMetadata(null));

        public static readonly DependencyProperty DisableCreateNewProperty =
   DependencyProperty.Register("DisableCreateNew",
   typeof(bool),
   typeof(RSLink), new PropertyMetadata(null));

        /// <summary>
        /// Defaults to true, which matches the initial null ReferenceItem.
        /// </summary>
        public static readonly DependencyProperty IsEmptyProperty =
   DependencyProperty.Register("IsEmpty",
   typeof(bool),
   typeof(RSLink), new PropertyMetadata(true));

        public bool IsEmpty
        {
            get { return (bool)GetValue(IsEmptyProperty); }
            set { SetValue(IsEmptyProperty, value); }
        }

        public string PropertyName
        {
            get { return (string)GetValue(PropertyNameProperty); }
            set { SetValue(PropertyNameProperty, value); }
        }

        public object Icon
        {
            get { return GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public object ReferenceItem
        {
            get { return GetValue(ReferenceItemProperty); }
            set { SetValue(ReferenceItemProperty, value); }
        }

        public bool DisableBrowse
        {
            get { return (bool)GetValue(DisableBrowseProperty); }
            set { SetValue(DisableBrowseProperty, value); }
        }

        public bool DisableCreateNew
        {
            get { return (bool)GetValue(DisableCreateNewProperty); }
            set { SetValue(DisableCreateNewProperty, value); }
        }

        private static void NotifyIconChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as RSLink).NotifyReferenceChanged();
        }

        /// <summary>
        /// IsEmpty always follows ReferenceItem, but Icon is only overwritten and never cleared: a
        /// null reference, or one without a usable icon, keeps the previous Icon.
        /// </summary>
        public void NotifyReferenceChanged()
        {
            IsEmpty = ReferenceItem == null;

            if (ReferenceItem != null)
                if (TypeHelper.PropertyExists(ReferenceItem, "Icon"))
                {
                    // The PropertyExists guard comes first because this dynamic member access
                    // fails at run time on an object with no Icon member.
                    dynamic icon = ((dynamic)ReferenceItem).Icon;

                    if (ResourceHelper.ImageExists(icon))
                        Icon = icon;
                }
        }
        public RSLink()
        {
            InitializeComponent();
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            // Both are hard casts, so a ReferenceItem or DataContext that is neither null nor an
            // IRSProxyItem throws InvalidCastException here.
            var refItem = (IRSProxyItem)ReferenceItem;
            var item = (IRSProxyItem)this.DataContext;

            RaiseEvent(new BrowseEventArgs(BrowseEvent, this) { Item = item, Reference = refItem, PropertyName = PropertyName });
        }

        private void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            // Same payload as browsing, but raised as CreateNewEvent with CreateNewEventArgs.
            var refItem = (IRSProxyItem)ReferenceItem;
            var item = (IRSProxyItem)this.DataContext;

            RaiseEvent(new CreateNewEventArgs(CreateNewEvent, this) { Item = item, Reference = refItem, PropertyName = PropertyName });
        }

        private void txtContent_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var refItem = (IRSProxyItem)ReferenceItem;
            // DataContext uses an as-cast here, so a non-proxy DataContext gives a null Item,
            // while ReferenceItem must still be null or an IRSProxyItem.
            var item = DataContext as IRSProxyItem;

            // Navigation reuses BrowseEventArgs but raises NavigateEvent.
            RaiseEvent(new BrowseEventArgs(NavigateEvent, this) { Item = item, Reference = refItem, PropertyName = PropertyName });
        }
    }
}
