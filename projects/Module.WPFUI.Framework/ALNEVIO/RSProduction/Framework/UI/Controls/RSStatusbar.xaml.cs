/*
 * Drives a status bar user control. A boolean dependency property shows or collapses the status
 * panel. Each change of the message text makes the message label visible and plays a storyboard
 * found under the resource key "a". That storyboard is looked up once and cached in _sb. Its
 * Completed event is hooked on each play and unhooked by FadeOut_Completed, which collapses the
 * label again. ShowStatus and HideStatus toggle the panel directly.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;
using Telerik.Windows.Data;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using Library.DataProxy;
using Library.DataRepositoryShared;
using GalaSoft.MvvmLight.Command;

namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
    /// <summary>
    /// Status bar that shows a status panel and briefly displayed messages.
    /// </summary>
    public partial class RSStatusbar : UserControl
    {
        /// <summary>
        /// Backing field for the StatusMessageIsVisible property.
        /// </summary>
        public static readonly DependencyProperty StatusMessageIsVisibleProperty = DependencyProperty.Register("StatusMessageIsVisible", typeof(bool), typeof(RSStatusbar), new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets whether to display or hide the status.
        /// </summary>
        public bool StatusMessageIsVisible
        {
            get { return (bool)GetValue(StatusMessageIsVisibleProperty); }
            set
            {
                this.SetValue(StatusMessageIsVisibleProperty, value);

                // Panel visibility follows only assignments made through this CLR property; values
                // set by bindings or styles go straight to the dependency property and skip this
                // block.
                if (value)
                {
                    pnlStatus.Visibility = Visibility.Visible;
                }
                else
                {
                    pnlStatus.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Backing field for the StatusMessageText property.
        /// </summary>
        public static readonly DependencyProperty StatusMessageTextProperty = DependencyProperty.Register("StatusMessageText", typeof(string), typeof(RSStatusbar), new PropertyMetadata(StatusMessageTextChanged));

        /// <summary>
        /// Runs on each change of StatusMessageText, including a change to null; assigning the same
        /// text again raises no change and so replays nothing.
        /// </summary>
        private static void StatusMessageTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((d) as RSStatusbar).ShowInformation(d, e);
        }

        /// <summary>
        /// Gets or sets the status message text.
        /// </summary>
        public string StatusMessageText
        {
            get { return (string)GetValue(StatusMessageTextProperty); }
            set
            {
                this.SetValue(StatusMessageTextProperty, value);
            }
        }

        /// <summary>
        /// Cached fade storyboard, null until the first message is shown.
        /// </summary>
        Storyboard _sb = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public RSStatusbar()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(RSStatusbar_Loaded);
        }

        private void RSStatusbar_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing the handler here means it runs only on the first load.
            this.Loaded -= new RoutedEventHandler(RSStatusbar_Loaded);
        }

        private void ShowInformation(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            lblMessage.Visibility = Visibility.Visible;
            // The as-cast yields null when the resource is not a Storyboard; then the label is
            // shown but never collapsed by this class.
            if (_sb == null) _sb = this.FindResource("a") as Storyboard;
            if (_sb != null)
            {
                _sb.Begin();
                // Completed is raised later, when the timeline finishes, so attaching after Begin
                // still catches the current run.
                _sb.Completed += FadeOut_Completed;
            }
        }

        private void ShowError(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            lblMessage.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Makes the status message visible.
        /// </summary>
        public void ShowStatus(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            pnlStatus.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Hides the status message.
        /// </summary>
        public void HideStatus(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            pnlStatus.Visibility = Visibility.Collapsed;
        }

        private void FadeOut_Completed(object sender, EventArgs e)
        {
            // Detaching pairs with the subscription in ShowInformation, so the cached storyboard
            // does not keep this handler for later plays.
            _sb.Completed -= FadeOut_Completed;
            lblMessage.Visibility = Visibility.Collapsed;
        }

        private void LayoutRoot_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

        }
    }
}
