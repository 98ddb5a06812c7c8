/*
 * Code-behind for the main shell window, which draws its own title bar: its buttons close,
 * minimize and maximize the application's main window, and a rectangle drags it. The window's
 * placement is read from a local data store in OnSourceInitialized and written back in the Closing
 * handler, so size and position carry over between runs. ShellRegion and the explicit
 * IView.DataContext give callers the host element and the binding context without depending on the
 * concrete window type.
 */
using Module.WPFUI.Framework.UI.Helpers;
using ALNEVIO.RSProduction.Framework.UI.Data;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using Microsoft.Practices.Unity;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace ALNEVIO.RSProduction.Framework.UI.View
{
    /// <summary>
    /// Interaction logic for ShellView.xaml
    /// </summary>
    public partial class ShellView : Window, IShellView, IView
    {
        public ShellView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A fresh Resolve call is made on every access, through a Container property reached
        /// dynamically on Application.Current; no instance is kept in this class.
        /// </summary>
        private Data.ILocalDataStore LocalSettings
        {
            get
            {
                return (((dynamic)Application.Current).Container as IUnityContainer).Resolve<Data.ILocalDataStore>();
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // Placement is applied once the native window handle exists, which is what a saved
            // placement needs.
            WindowPlacementHelper.SetPlacement(this, LocalSettings.LastMainWindowSavedState);
        }

        #region Button Events

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.MainWindow.Close();
        }

        private void MinButton_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.MainWindow.WindowState = WindowState.Minimized;
        }

        public FrameworkElement ShellRegion
        {
            get
            {                
                return MainShellRegion;
            }
        }

        private void MaxButton_Click(object sender, RoutedEventArgs e)
        {
            // Toggles between Maximized and Normal; a Minimized window is left as it is.
            if (Application.Current.MainWindow.WindowState == WindowState.Maximized)
            {
                Application.Current.MainWindow.WindowState = WindowState.Normal;
            }
            else if (Application.Current.MainWindow.WindowState == WindowState.Normal)
            {
                Application.Current.MainWindow.WindowState = WindowState.Maximized;
            }
        }

        #endregion

        #region Drag

        private void Rectangle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only the left button starts a drag, because DragMove requires the left button to be
            // pressed.
            if (e.ChangedButton == MouseButton.Left)
                Application.Current.MainWindow.DragMove(); 
        }

        #endregion

        private void MainContentWindow_Closing(object sender, CancelEventArgs e)
        {
            // The placement is saved while the window still exists, so the next start can restore
            // it in OnSourceInitialized.
            LocalSettings.LastMainWindowSavedState = WindowPlacementHelper.GetPlacement(this);
        }

        /// <summary>
        /// Implemented explicitly so IView callers reach the window's own DataContext, which the
        /// XAML bindings use.
        /// </summary>
        object IView.DataContext
        {
            get
            {
                return this.DataContext;
            }
            set
            {
                this.DataContext = value;
            }
        }
            
    }
}
