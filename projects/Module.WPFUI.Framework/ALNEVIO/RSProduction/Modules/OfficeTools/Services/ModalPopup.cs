/*
 * A modal popup that holds a view model and its view, and raises change notifications so bindings
 * refresh. When it closes, it removes itself from the selected tab of the active window, which it
 * reaches through a static window manager shared by all popups. CloseWindow dereferences that
 * manager directly, so the manager must be assigned before any popup closes.
 */
using System;
using System.Windows;
using ALNEVIO.RSProduction.Framework.Model;
using ALNEVIO.RSProduction.Framework.UI;
using ALNEVIO.RSProduction.Framework.UI.View;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel;
using IView = ALNEVIO.RSProduction.Framework.UI.View.IView;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.Services
{
    public class ModalPopup : PropertyChangedBase, IPopupService
    {
        private IView view;
        private IViewModelBase viewModel;

        /// <summary>
        /// Both Window and CloseWindow read the active window from this shared manager.
        /// </summary>
        public static TabbedWindowManager TabbedWindowManager
        {
            get;
            set;
        }

        public int MaxWidth
        {
            get;
            set;
        } = 700;

        public int MaxHeight
        {
            get;
            set;
        } = 500;

        public ModalPopup()
        {
        }

        public string Header
        {
            get;
            set;
        }

        public IViewModelBase ViewModel
        {
            get
            {
                return this.viewModel;
            }

            set
            {
                if (value != this.viewModel)
                {
                    this.viewModel = value;
                    // View follows the assigned view model and raises its own notification before
                    // ViewModel's.
                    this.View = this.viewModel.View;

                    this.NotifyPropertyChanged("ViewModel");
                }
            }
        }

        public IView View
        {
            get
            {
                return this.view;
            }

            set
            {
                // The reference comparison skips the notification when the same view is assigned
                // again.
                if (value != this.view)
                {
                    this.view = value;
                    this.NotifyPropertyChanged("View");
                }
            }
        }

        public bool CanClose
        {
            get;
            set;
        }

        public object Icon
        {
            get;
            set;
        }

        public bool DisposeOnClose
        {
            get;
            set;
        }

        public Action AfterCloseWindow { get; set; }

        /// <summary>The window of the active tab that the popup is shown in.</summary>
        public object Window => ModalPopup.TabbedWindowManager?.ActiveWindow?.View;

        public void CloseWindow()
        {
            // The callback runs before removal, while the popup is still in the tab's modal
            // windows.
            if (this.AfterCloseWindow != null)
            {
                this.AfterCloseWindow();
            }

            ModalPopup.TabbedWindowManager.ActiveWindow.SelectedTab.ModalWindows.Remove(this);
            // These notifications come after the removal, so listeners such as the current modal
            // window read the updated collection.
            ModalPopup.TabbedWindowManager.ActiveWindow.NotifyPropertyChanged("CanUseUI");
            ModalPopup.TabbedWindowManager.ActiveWindow.SelectedTab.NotifyPropertyChanged("ModalWindows");
            ModalPopup.TabbedWindowManager.ActiveWindow.SelectedTab.NotifyPropertyChanged("CurrentModalWindow");
        }
    }
}
