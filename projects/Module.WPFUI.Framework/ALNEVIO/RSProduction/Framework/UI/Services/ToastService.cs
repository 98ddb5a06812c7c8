/*
 * Shows Telerik desktop alerts through one shared static RadDesktopAlertManager, and uses Win32
 * calls to tell whether this process owns the foreground window and to bring the main window
 * forward. ToastNotification builds and queues an alert. Clicking an alert runs Alert_Click, which
 * raises the application and then detaches itself, while an optional caller action runs as the
 * alert's command.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Telerik.Windows.Controls;
using GalaSoft.MvvmLight.Command;
using Telerik.Windows;
using System.Windows.Media;
using System.Runtime.InteropServices;
using ALNEVIO.RSProduction.Framework.UI.Model;

namespace ALNEVIO.RSProduction.Framework.UI.Services
{
    public class ToastService
    {
        /// <summary>
        /// Shared by every call and replaced at most once in the static constructor, so all alerts
        /// queue on the same manager.
        /// </summary>
        static RadDesktopAlertManager _manager;

        [DllImport("User32.dll", EntryPoint = "GetForegroundWindow")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern int GetWindowThreadProcessId(IntPtr handle, out int processId);
        [DllImport("User32.dll", EntryPoint = "FindWindow")]
        private static extern int FindWindow(String ClassName, String WindowName);
        [DllImport("User32.dll", EntryPoint = "SetForegroundWindow")]
        private static extern int SetForegroundWindow(int hWnd);

        static ToastService()
        {
            _manager = new RadDesktopAlertManager();
            // Client applications get a manager anchored at the bottom-right with a fixed offset;
            // every other application type keeps the default manager created just above.
            if (ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.ApplicationState.AppType == ApplicationType.Client)
            {
                _manager = new RadDesktopAlertManager(AlertScreenPosition.BottomRight, new Point(-10, 60), 5);
            }

        }


        public static void ToastNotification(Image icon, string content, string header = "RS Production", int ShowDuration = 7000, bool hideIfAppIsActive = false, Brush opacityMask = null, Action clicked = null)
        {
            // The alert is skipped only when hideIfAppIsActive is true and this process owns the
            // foreground window; in every other case it is shown.
            if (!ApplicationIsActivated() || !hideIfAppIsActive)
            {
                var alert = new RadDesktopAlert();
                alert.Header = header;
                

                // With a brush given, the icon's image serves only as an opacity mask over a
                // rectangle filled with that brush, so the image's shape is drawn in the brush's
                // color.
                if (opacityMask != null)
                {
                    // gamle behov af image source for emergency ikon
                    Rectangle icon1 = new Rectangle();
                    icon1.Fill = opacityMask;
                    icon1.Width = icon.Height;
                    icon1.Height = icon.Width;
                    icon1.OpacityMask = new ImageBrush()
                    {
                        Stretch = Stretch.Uniform,
                        ImageSource = icon.Source
                    };
                    
                    alert.Icon = icon1;
                }
                else
                {
                   alert.Icon = icon;
                }

                // A null icon collapses the icon column to zero width, so the text can use the
                // full alert.
                if (icon != null)
                {
                    alert.IconColumnWidth = 70;
                }
                else
                {
                    alert.IconColumnWidth = 0;
                }
                
                alert.Background = new SolidColorBrush(IxnoLor.IxnoLor.SignatureColor);
                alert.Foreground = new SolidColorBrush(Colors.White);

                alert.Content = content;
                alert.ShowDuration = ShowDuration;
                alert.Click += Alert_Click;

                if (clicked != null)
                    alert.Command = new RelayCommand(clicked);

                _manager.ShowAlert(alert, true);
            }
        }

        /// <summary>
        /// Raises the main window, then unsubscribes only when the event's original source is the
        /// alert itself.
        /// </summary>
        static void Alert_Click(object sender, RadRoutedEventArgs e)
        {
            ToastService.ApplicationToForeground();

            var temp = e.OriginalSource as RadDesktopAlert;
            if (temp != null)
                temp.Click -= Alert_Click;
        }

        public static bool ApplicationIsActivated()
        {
            var activatedHandle = GetForegroundWindow();
            if (activatedHandle == IntPtr.Zero)
            {
                return false;       // No window is currently activated
            }

            var procId = Process.GetCurrentProcess().Id;
            int activeProcId;
            // Compares the process owning the foreground window with this process, so any window
            // of this process counts as active, not just the main one.
            GetWindowThreadProcessId(activatedHandle, out activeProcId);

            return activeProcId == procId;
        }

        public static void ApplicationToForeground()
        {
            string title = Application.Current.MainWindow.Title;
            // Looks up a top-level window by the main window's title alone; a non-positive result
            // means none was found, and nothing is done.
            int hWnd = FindWindow(null, title);
            if (hWnd > 0)
            {
                SetForegroundWindow(hWnd);
            }
        }
    }
}
