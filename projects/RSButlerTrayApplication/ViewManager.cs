using System;
using System.Diagnostics;
using System.Windows.Forms;

using System.Reflection;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using System.Windows;

using GalaSoft.MvvmLight.Threading;
using DispatcherHelper = GalaSoft.MvvmLight.Threading.DispatcherHelper;
using RSButlerTrayApplication.Properties;
using RSButlerTrayApplication.Views;
using RSButlerTrayApplication.ViewModels;
using PriroRia.Services;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using System.ComponentModel;
using System.Windows.Forms.Integration;

namespace RSButlerTrayApplication
{
    /// <summary>
    /// The ViewManager is the main part of the tray application. It creates the WPF application and
    /// shows/hides the various views as the user interacts with the application.
    /// </summary>
    public class ViewManager
    {

        Window _hiddenWindow;
        IContainer _components;
        NotifyIcon _notifyIcon;

        private RSButler _butler;

        AboutView _aboutView;
        AboutViewModel _aboutViewModel;

        SettingsView _settingsView;
        SettingsViewModel _settingsViewModel;

        LogView _logView;
        LogViewModel _logViewModel;

        STAButlerApplicationContext _appcontext;

        public ViewManager(RSButler butler, ILog log,STAButlerApplicationContext appcontext)
        {
            // Must run on the UI thread before any CheckBeginInvokeOnUI call, which the view
            // models rely on for state-change updates.
            DispatcherHelper.Initialize();
                       
            _butler = butler;
            _appcontext = appcontext;

            _components = new Container();

            // The icon starts as "not ready" and is only updated when the butler raises its first
            // state change.
            _notifyIcon = new NotifyIcon(_components) 
            { 
                ContextMenuStrip = new ContextMenuStrip(), 
                Icon = Properties.Resources.NotReadyIcon, 
                Text = "Butler is not initialized", 
                Visible = true 
            };

            // context menu strip gives us one main menu item that just displays the "about" and "exit" menu items:
            _notifyIcon.ContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(ContextMenuStrip_Opening);

            // setup some notify icon events:

            // An event for left-double click (show About)
            _notifyIcon.DoubleClick += new EventHandler(notifyIcon_DoubleClick);

            // An event for right-click (show context menu)
            _notifyIcon.MouseUp += new MouseEventHandler(notifyIcon_MouseUp);

            _aboutViewModel = new AboutViewModel(this);

            _settingsViewModel = new SettingsViewModel(this,_butler);

            _logViewModel = new LogViewModel(this,log);

            _settingsViewModel.Icon = AppIcon;
            _aboutViewModel.Icon = AppIcon;
            _logViewModel.Icon = AppIcon;

            // creating a hidden window to serve as the UI dispatcher window that the notifyIcon can use.
            // we use an instance of the Window class to avoid manually wiring-in dispatcher support:
            _hiddenWindow = new Window();

            // the window is never displayed, it is kept hidden:
            _hiddenWindow.Hide();
            
        }

        ImageSource AppIcon
        {
            get
            {
                // Recomputed on every read from the current butler state: the ready icon only
                // while Running, otherwise the not-ready icon.
                return Imaging.CreateBitmapSourceFromHIcon(
                    (_butler.State == ButlerState.Running ? Properties.Resources.ReadyIcon : Properties.Resources.NotReadyIcon).Handle,
                    Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());

            }
        }

        void DisplayStatusMessage(string text)
        {
            // Invoke blocks the caller until the balloon is shown on the UI thread; the tip shows
            // for 3000 ms.
            _hiddenWindow.Dispatcher.Invoke(() =>
            {
                _notifyIcon.BalloonTipText = "Butler: " + text;
                _notifyIcon.ShowBalloonTip(3000);
            });
        }

        public void Shutdown()
        {
            // Stops the butler before ending the message loop so no job keeps running after the
            // tray disappears.
            _butler.Stop();
            System.Windows.Forms.Application.Exit();
        }

        /// <summary>
        /// Responds to status change events and switch icon.
        /// </summary>
        public void OnStatusChange()
        {
            // Runs on whatever thread raised the event; the tray text and icon are set directly,
            // while the WPF windows are updated through the dispatcher below.
            switch (_butler.State)
            {
                // BreakPoint and NotInit share the plain application icon; Starting already uses
                // the ready icon.
                case ButlerState.Initialized:
                    _notifyIcon.Text = "Ready";
                    _notifyIcon.Icon = Properties.Resources.AppIcon;
                    break;
                case ButlerState.Running:
                    _notifyIcon.Text = "Running";
                    _notifyIcon.Icon = Properties.Resources.ReadyIcon;
                    break;
                case ButlerState.Starting:
                    _notifyIcon.Text = "Starting";
                    _notifyIcon.Icon = Properties.Resources.ReadyIcon;
                    break;
                case ButlerState.ExecutingJob:
                    _notifyIcon.Text = "Executing";
                    _notifyIcon.Icon = Properties.Resources.IsExecutingIcon;
                    break;
                case ButlerState.Uninitialised:
                    _notifyIcon.Text = "Not Ready";
                    _notifyIcon.Icon = Properties.Resources.AppIcon;
                    break;
                case ButlerState.Error:
                    _notifyIcon.Text = "Error Detected";
                    _notifyIcon.Icon = Properties.Resources.NotReadyIcon;
                    break;
                default:
                    _notifyIcon.Text = "N/A";
                    _notifyIcon.Icon = Properties.Resources.AppIcon;
                    break;

            }

            // The window can be closed between this check and the queued call, since Closing sets
            // the field to null.
            if (_aboutView != null)
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    _aboutView.Icon = AppIcon;

                });
            }

            if (_settingsView != null)
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    _settingsView.Icon = AppIcon;

                });
            }


            
        }


        // Context Menu Handling and Events:
        System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemWithHandler(string displayText, string tooltipText, EventHandler eventHandler)
        {
            var item = new ToolStripMenuItem(displayText);
            if (eventHandler != null)
            {
                item.Click += eventHandler;
            }
            item.ToolTipText = tooltipText;
            return item;
        }
        #region Settings Elements

        void ShowSettingsView()
        {
            // If the view doesn't exist, create the view new up a ViewModel and set the view's data context:
            if (_settingsView == null)
            {
                _settingsView = new SettingsView();
                _settingsView.DataContext = _settingsViewModel;

                // handle the view's Closing event so we can free up our resources
                _settingsView.Closing += (sender, e) => { _settingsView = null; };
                
                // position the window and show it:
                _settingsView.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                _settingsView.Show();

                //Fix Modeless Keyboard Input 
                ElementHost.EnableModelessKeyboardInterop(_settingsView);
            }
            else
                _settingsView.Activate(); // just activate existing view if opened.

              
            // Refreshed on every show so the window icon matches the current butler state.
            _settingsView.Icon = AppIcon;
        }

        void ShowSettingsItem_Click(object sender, EventArgs e)
        {
            ShowSettingsView();
        }

        #endregion

        #region Help Elements
        void ShowAboutView()
        {
            // If the view doesn't exist, create the view new up a ViewModel and set the view's data context:
            if (_aboutView == null)
            {
                _aboutView = new AboutView() { DataContext = _aboutViewModel };

                // handle the view's Closing event so we can free up our resources
                _aboutView.Closing += (sender, e) => { _aboutView = null; };

                // position the window and show it:
                _aboutView.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                _aboutView.Show();
            }
            else
                _aboutView.Activate(); // just activate existing view if opened.


            _aboutView.Icon = AppIcon;

        }

        void showHelpItem_Click(object sender, EventArgs e)
        {
            ShowAboutView();
        }
        void showWebSite_Click(object sender, EventArgs e)
        {
            Process.Start("http://www.tray-product.example/");
        }


        void showLog_Click(object sender,EventArgs e)
        {
            ShowLogView();
        }
        #endregion

        #region Log Elements
        void ShowLogView()
        {
            if (_logView == null)
            {
                _logView = new LogView();
                _logView.DataContext = _logViewModel;

                // Each new window reads LogText again, so the log is only as current as when the
                // window was opened.
                _logView.Closing += (sender, e) => { _logView = null; };

                // position the window and show it:
                _logView.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                _logView.Show();
            }
            else
                _logView.Activate(); // just activate existing view if opened.

                _logView.Icon = AppIcon;
        }
        #endregion

        /// <summary>
        /// On Double Click show the About View.
        /// </summary>
        void notifyIcon_DoubleClick(object sender, EventArgs e)
        {
            ShowAboutView();
        }

        // This is attached to the NotifyIcon.MouseUp event
        private void notifyIcon_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Opens the context menu on a left click too; ShowContextMenu is a non-public
            // NotifyIcon method, so this reflection call depends on the Windows Forms
            // implementation.
            if (e.Button == MouseButtons.Left)
            {
                // get the currently used ContextMenu
                MethodInfo methodInfo = typeof(NotifyIcon).GetMethod("ShowContextMenu", BindingFlags.Instance | BindingFlags.NonPublic);
                methodInfo.Invoke(_notifyIcon, null);
            }

        }

        /// <summary>
        /// Sets items enabled/disabled based on state.
        /// </summary>
        void SetMenuItems()
        {
            switch (_butler.State)
            {

                case ButlerState.Uninitialised:
                    break;

                case ButlerState.Starting:
                    break;

                case ButlerState.Initialized:
                    break;

                case ButlerState.Running:
                    break;

                case ButlerState.ExecutingJob:
                    break;

                case ButlerState.Error:
                    break;
            }
        }



        /// <summary>
        /// The context menu (main menu) is requested to be shown.
        /// </summary>
        void ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {

            e.Cancel = false; // ensure the menu is displayed

            // The menu is built lazily on the first opening only; later openings reuse the same
            // items.
            if (_notifyIcon.ContextMenuStrip.Items.Count == 0)
            {
                _notifyIcon.ContextMenuStrip.Items.Add(ToolStripMenuItemWithHandler("&Settings", "Shows the Settings dialog", new EventHandler(ShowSettingsItem_Click)));
                _notifyIcon.ContextMenuStrip.Items.Add(ToolStripMenuItemWithHandler("&Log", "Shows log", new EventHandler(this.showLog_Click)));
                _notifyIcon.ContextMenuStrip.Items.Add(new ToolStripSeparator());

                _notifyIcon.ContextMenuStrip.Items.Add(ToolStripMenuItemWithHandler("&About", "Shows the About dialog", new EventHandler(showHelpItem_Click)));
                _notifyIcon.ContextMenuStrip.Items.Add(ToolStripMenuItemWithHandler("&Web", "Navigates to the RS Production web site", new EventHandler(showWebSite_Click)));

            }

            SetMenuItems();

        }
    }
}
