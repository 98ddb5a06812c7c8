/*
 * Presents a view model in one of three ways: as a modal overlay inside the selected tab of the
 * main tabbed window, as a new tab of that window, or as a separate tabbed popup window.
 * ShowViewPopup chooses the path from isModal, openInNewTab and the Shift keys. It builds the
 * header from the title and a context title that GetContextTitle takes from the documentation
 * item. For popup windows it attaches a close handler that puts the view model to sleep, disposes
 * it and runs the caller's callback.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Model;
using ALNEVIO.RSProduction.Framework.UI;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.Services;
using ALNEVIO.RSProduction.Framework.UI.Resources;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.UX2020.ViewModel;
using Microsoft.Practices.Unity;
using Telerik.Windows.Controls;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.Services
{
    public class TabbedWindowService : IWindowService
    {
        private readonly IUnityContainer container;
        private readonly IOfficeToolsModule module;
        private readonly IEnvironment environment;

        public TabbedWindowService(IUnityContainer container, IOfficeToolsModule module, IEnvironment environment) {
            this.container = container;
            this.module = module;
            this.environment = environment;
        }

        public void ShowViewPopup(IViewModelBase viewModel, bool isModal = false, string title = "", Action afterCloseWindowCallback = null, bool maximized = false, ContentControl owner = null, bool disposeOnClose = true, bool canClose = true, object icon = null, int width = 1370, int height = 771, IRSProxyItem documentationItem = null, bool openInNewTab = false) {
            // Cast with as, so the code below assumes the module's main view model is a
            // TabbedWindowManager; any other type leaves this null.
            var mainViewModel = module.MainViewModel as TabbedWindowManager;
            if (isModal)
            {
                // The width and height arguments only cap the overlay's size here, through
                // MaxWidth and MaxHeight.
                var modalPopup = new ModalPopup
                {
                    Header = title,
                    ViewModel = viewModel,
                    CanClose = canClose,
                    Icon = icon,
                    MaxWidth = width,
                    MaxHeight = height
                };
                // Must come before the next line, which reaches the modal popup through
                // viewModel.PopupService.
                viewModel.PopupService = modalPopup;
                viewModel.PopupService.AfterCloseWindow = afterCloseWindowCallback;

                // CurrentModalWindow is raised on every add, so the newest overlay is shown on
                // top.
                mainViewModel.ActiveWindow.SelectedTab.ModalWindows.Add(modalPopup);
                mainViewModel.ActiveWindow.SelectedTab.NotifyPropertyChanged("CurrentModalWindow");
                // A count of 1 means this tab has just gone from no overlays to one, so
                // ModalWindows and the window's CanUseUI are refreshed only at that change.
                if (mainViewModel.ActiveWindow.SelectedTab.ModalWindows.Count == 1)
                {
                    mainViewModel.ActiveWindow.SelectedTab.NotifyPropertyChanged("ModalWindows");
                    mainViewModel.ActiveWindow.NotifyPropertyChanged("CanUseUI");
                }

            }
            else //Popup
            {
                string iconPath = string.Empty;
                // The icon is used only if its text names an existing image resource; otherwise
                // the path comes from the documentation item.
                if (icon != null && !string.IsNullOrEmpty(icon.ToString()) &&
                    ResourceHelper.ImageExists(icon.ToString()))
                {
                    iconPath = icon.ToString();
                }
                else
                {
                    iconPath = IconHelper.GetRelevantIconPath(documentationItem);
                }
                var tabHeader = title;
                string contextTitle = GetContextTitle(documentationItem);
                if (!string.IsNullOrEmpty(contextTitle))
                {
                    // For example, context title "Order" with an empty title gives "Order : N/A".
                    tabHeader = (contextTitle + " : " + (string.IsNullOrEmpty(title) ? "N/A" : title));
                }

                // Holding either Shift key sends the view to its own window even when a new tab
                // was asked for.
                if (openInNewTab && !Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.RightShift))
                {
                    // The last argument is true when the icon path lies under EntityIcons.
                    var tab = mainViewModel.AddTab(tabHeader, iconPath, viewModel, true, null ,iconPath.Contains("EntityIcons"));
                    // Added to what the view model set when it got the tab, so both run when it
                    // closes its tab.
                    tab.AfterCloseWindow += afterCloseWindowCallback;
                }
                else
                {
                    // A new popup view model is resolved from the container for each window and
                    // registered with the main manager before its tab is added.
                    var popViewModel = container.Resolve<TabbedPopupViewModel>();
                    mainViewModel.AddNewWindow(popViewModel);
                    var tab = popViewModel.AddTab(tabHeader, iconPath, viewModel, true,
                        iconPath.Contains("EntityIcons"));
                    // Plain assignment here, unlike the += used for a tab in the main window.
                    tab.AfterCloseWindow = afterCloseWindowCallback;

                    RadTabbedWindow window = popViewModel.Window;
                    AnimationManager.SetIsAnimationEnabled(window, false);
                    if (owner != null)
                    {
                        window.Owner = owner;
                    }
                    // The view model's popup service is the tab itself, not the popup window.
                    viewModel.PopupService = tab;

                    // Runs when the popup window closes. A failure in Sleep is logged and not
                    // rethrown, so disposal and the caller's callback still run.
                    popViewModel.PopupService.AfterCloseWindow = () =>
                    {
                        // Reflection on the runtime type decides whether Sleep is called; the call
                        // itself goes through the interface.
                        if (viewModel.GetType().GetMethod("Sleep") != null)
                        {
                            try
                            {
                                viewModel.Sleep();
                            }
                            catch (Exception ex)
                            {
                                container.Resolve<ILog>().UnhandledException(ex, "ShowViewPopup");
                            }
                        }

                        if (disposeOnClose)
                        {
                            // PopupService is cleared before Dispose, so the view model no longer
                            // refers to the closed tab.
                            viewModel.PopupService = null;
                            viewModel.Dispose();
                        }

                        if (afterCloseWindowCallback != null)
                        {
                            afterCloseWindowCallback();
                            // Clearing the captured callback means it runs at most once, even if
                            // this handler is invoked again.
                            afterCloseWindowCallback = null;
                        }
                    };

                    window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    window.Width = width;
                    window.Height = height;
                    window.CanClose = canClose;
                    if (isModal && !maximized)
                    {
                        window.ShowDialog();
                    }
                    else
                    {
                        // The window stays hidden while it is shown, sized and positioned, and
                        // becomes visible at the end of this branch.
                        window.Visibility = Visibility.Collapsed;

                        window.Show();
                        Window win32window = null;
                        try
                        {
                            // This looks for the WPF Window that hosts the tabbed window. Any
                            // exception is logged as a warning and leaves win32window null, which
                            // skips the taskbar and sizing steps.
                            if (window.Parent != null)
                            {
                                win32window = window.ParentOfType<Window>();
                            }
                        }
                        catch (Exception)
                        {
                            // When the popup title is null, the message ends with "[NULL]" and
                            // leaves out the view model.
                            container.Resolve<ILog>().Warning("Couldn't find win32window for a popup with the title " +
                                                              (popViewModel.Title == null
                                                                  ? "[NULL]"
                                                                  : popViewModel.Title + " and ViewModel " +
                                                                    viewModel), "ShowViewPopup");
                        }
                        if (win32window != null)
                        {
                            win32window.ShowInTaskbar = true;
                            // The taskbar entry shows the plain title, without the context prefix
                            // used for the tab header.
                            win32window.Title = title;
                            if (window.Icon is Image)
                            {
                                // Only an Image icon is carried over, by taking its Source.
                                win32window.Icon =  ((Image)(window.Icon)).Source;
                            }
                        }

                        window.BringToFront();
                        if (maximized)
                        {
                            // A maximized popup is made topmost and placed over the main window by
                            // copying that window's actual size and its top-left screen point.
                            window.IsTopmost = true;
                            if (win32window != null)
                            {
                                win32window.Width = Application.Current.MainWindow.ActualWidth;
                                win32window.Height = Application.Current.MainWindow.ActualHeight;
                                var point = Application.Current.MainWindow.PointToScreen(new Point(0, 0));
                                win32window.Left = point.X;
                                win32window.Top = point.Y;
                                win32window.Margin = new Thickness(0);
                            }
                        }
                        window.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty string for null. For a proxy item whose entity type is an entity
        /// definition, it returns the localized entity name; for other found types it returns the
        /// type's caption. In every other case it falls back to ToString.
        /// </summary>
        private string GetContextTitle(dynamic item)
        {
            if (item == null)
            {
                return "";
            }
            if (item is IRSProxyItem)
            {
                // The proxy's EntityTypeID is resolved through the environment's model, and the
                // call is bound at run time because item is dynamic.
                var EntityDefinition = environment.Model.GetItem(item.EntityTypeID);
                if (EntityDefinition != null && EntityDefinition.EntityTypeID == DataRepositoryShared.RSEntityTypes.RSEntityDefinition)
                {
                    // The language key is "ENTITY_" plus the upper-cased caption, so the caption
                    // "Order" gives "ENTITY_ORDER".
                    return environment.GetLanguageString("ENTITY_" + EntityDefinition.Caption.ToUpper());
                }
                if (EntityDefinition != null)
                {
                    return EntityDefinition.Caption;
                }
            }

            // This is also reached by a proxy item whose entity type is not found in the model.
            return item.ToString();
        }
    }
}
