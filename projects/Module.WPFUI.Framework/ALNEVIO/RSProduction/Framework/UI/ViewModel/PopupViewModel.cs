// The popup window that WindowService shows a view model in: a window holding the popup view,
// which shows the content view under the title; closing the window runs AfterCloseWindow.
using System;
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Microsoft.Practices.Unity;
using Telerik.Windows.Controls;

namespace ALNEVIO.RSProduction.Framework.UI.ViewModel
{
    public class PopupViewModel : ViewModelBase, IPopupService
    {
        private RadWindow window;

        public PopupViewModel(IUnityContainer container) : base(container)
        {
            PopupService = this;
        }

        private UserControl contentView;
        private string title;
        private string contextTitle;

        // Set after the popup view is bound to this view model: each change is announced.
        public UserControl ContentView { get { return contentView; } set { contentView = value; NotifyPropertyChanged(); } }

        public string Title { get { return title; } set { title = value; NotifyPropertyChanged(); } }

        public string ContextTitle { get { return contextTitle; } set { contextTitle = value; NotifyPropertyChanged(); } }

        public string Icon { get; set; }

        public IRSProxyItem DocumentationItem { get; set; }

        /// <summary>
        /// The window, made on first use: it shows the popup view (or the content view when the
        /// popup has no view) and runs AfterCloseWindow once it is closed.
        /// </summary>
        public RadWindow Window
        {
            get
            {
                if (window == null)
                {
                    window = new RadWindow { Header = Title, Content = (object)View ?? ContentView };
                    window.Closed += (sender, args) => AfterCloseWindow?.Invoke();
                }
                return window;
            }
        }

        object IPopupService.Window => Window;

        public Action AfterCloseWindow { get; set; }

        public void CloseWindow()
        {
            Window.Close();
        }
    }
}
