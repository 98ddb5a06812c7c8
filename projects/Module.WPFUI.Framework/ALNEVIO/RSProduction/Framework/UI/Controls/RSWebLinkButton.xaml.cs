/*
 * A button that, when clicked, works out a page name and a full address from its own properties
 * and logs the address. It then raises the bubbling OpenExternalPage routed event carrying them,
 * so an ancestor element decides how to show the page. IsPopup is passed on as the event's Popup
 * flag. The usual Click and Command behaviour still runs afterwards through base.OnClick.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
    /// <summary>
    /// Tells template authors that the template is expected to contain a ContentPresenter named
    /// PART_RSWebLinkButton.
    /// </summary>
    [TemplatePart(Name = "PART_RSWebLinkButton", Type = typeof(ContentPresenter))]
    public class RSWebLinkButton : Button
    {
        /// <summary>
        /// Bubbles from the button up the element tree; handlers cast the args to
        /// OpenExternalPageEventArgs to read the URL, popup flag and page name.
        /// </summary>
        public static readonly RoutedEvent OpenExternalPageEvent = EventManager.RegisterRoutedEvent(
           "OpenExternalPage", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RSWebLinkButton));

        public bool IsPopup
        {
            get
            {
                return (bool)GetValue(IsPopupProperty);
            }
            set
            {
                SetValue(IsPopupProperty, value);
            }
        }

        /// <summary>
        /// The DependencyProperty for the IsPopup property.
        /// </summary>
        public static readonly DependencyProperty IsPopupProperty =
            DependencyProperty.Register("IsPopup", typeof(bool), typeof(RSWebLinkButton),
                new PropertyMetadata());

        public string URL
        {
            get
            {
                return (string)GetValue(URLProperty);
            }
            set
            {
                SetValue(URLProperty, value);
            }
        }

        /// <summary>
        /// The DependencyProperty for the URL property.
        /// </summary>
        public static readonly DependencyProperty URLProperty =
            DependencyProperty.Register("URL", typeof(string), typeof(RSWebLinkButton),
                new PropertyMetadata());

        public string URLParamters
        {
            get
            {
                return (string)GetValue(URLParamtersProperty);
            }
            set
            {
                SetValue(URLParamtersProperty, value);
            }
        }

        /// <summary>
        /// The DependencyProperty for the URLParamters property.
        /// </summary>
        public static readonly DependencyProperty URLParamtersProperty =
            DependencyProperty.Register("URLParamters", typeof(string), typeof(RSWebLinkButton),
                new PropertyMetadata());

        public string PageName
        {
            get
            {
                return (string)GetValue(PageNameProperty);
            }
            set
            {
                SetValue(PageNameProperty, value);
            }
        }

        /// <summary>
        /// The DependencyProperty for the PageName property.
        /// </summary>
        public static readonly DependencyProperty PageNameProperty =
            DependencyProperty.Register("PageName", typeof(string), typeof(RSWebLinkButton),
                new PropertyMetadata());

        public RSWebLinkButton()
        {
            // OverrideMetadata may be called only once per type and throws if repeated, so the
            // static flag limits the call to the first instance built. The call makes the type
            // look up its own default style instead of Button's.
            if (!_defaultStyleSet)
            {
                _defaultStyleSet = true;
                DefaultStyleKeyProperty.OverrideMetadata(typeof(RSWebLinkButton), new FrameworkPropertyMetadata(typeof(RSWebLinkButton)));
            }
        }

        protected override void OnClick()
        {
            // The page name is PageName when it is non-empty, otherwise the text of Content,
            // otherwise empty. For example, Content "Reports" with an empty PageName gives
            // "Reports", while PageName "Daily" wins over it.
            string pagename = "";

            if (Content != null)
                pagename = Content.ToString();

            if (!string.IsNullOrEmpty(PageName))
                pagename = PageName;

            // Plain concatenation with no separator added, so URLParamters must bring its own,
            // e.g. "base/page" + "?id=7" gives "base/page?id=7"; a null part counts as empty.
            string url = URL + URLParamters;

            ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.Log.Information("Opened " + url,"RSWebLinkButton");

            // The event is raised before base.OnClick, so OpenExternalPage handlers run before
            // Click handlers and the command.
            RaiseEvent(new OpenExternalPageEventArgs(OpenExternalPageEvent, this) { URL = url, Popup = IsPopup,PageName=pagename });

            base.OnClick();
        }

        /// <summary>
        /// Static and shared by all instances; the first constructor call sets it to true.
        /// </summary>
        private static bool _defaultStyleSet;
    }

}
