/*
 * Shows a view model's view inside a popup built from a container-resolved PopupViewModel and its
 * RadWindow. ShowViewPopup sets the view, title, icon and context title, hands the popup's
 * PopupService to the view model, and registers a close handler that calls Sleep, may dispose the
 * view model, and runs the caller's callback. The window then opens either modally or hidden, so
 * that its hosting WPF window can get a taskbar entry, title, icon and, when maximized, the main
 * window's bounds before it is shown. GetContextTitle turns the documentation item into a display
 * caption.
 */
using System;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.UI;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.Resources;
using ALNEVIO.RSProduction.Framework.UI.View;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Utils;
using Microsoft.Practices.Unity;
using Telerik.Windows.Controls;
using Environment = ALNEVIO.RSProduction.Framework.UI.Model.Environment;
namespace ALNEVIO.RSProduction.Framework.UI.Services
{
    public class WindowService : IWindowService
    {
        private readonly IUnityContainer container;
        public WindowService(IUnityContainer container)
        {
            this.container = container;
        }
        public void ShowViewPopup(IViewModelBase viewModel, bool isModal = false, string title = "", Action afterCloseWindowCallback = null, bool maximized = false, System.Windows.Controls.ContentControl owner = null, bool disposeOnClose = true, bool canClose = true, object icon = null, int width = 800, int height = 600, IRSProxyItem documentationItem = null, bool openInNewTab = false)
        {
            // Each call resolves a new PopupViewModel; the cast throws if the view is not a
            // UserControl.
            var win = this.container.Resolve<PopupViewModel>();
            win.ContentView = (System.Windows.Controls.UserControl)viewModel.View;

            win.Title = title;
            win.DocumentationItem = documentationItem;

           var contextTitle = GetContextTitle(documentationItem);
            win.ContextTitle = contextTitle;
            // The icon is kept only when its string form names an existing image resource;
            // otherwise it is cleared.
            if (icon != null && !string.IsNullOrEmpty(icon.ToString()) && ResourceHelper.ImageExists(icon.ToString()))
            {
                win.Icon = icon.ToString();
            }
            else
            {
                win.Icon = null;
            }

            RadWindow window = win.Window;

            AnimationManager.SetIsAnimationEnabled(window, false);

            if (owner != null)
            {
                window.Owner = owner;
            }

            // This is set before the close handler so the view model can close its own popup
            // through the service.
            viewModel.PopupService = win.PopupService;

            win.PopupService.AfterCloseWindow = () =>
            {
                // Reflection only checks that the runtime type has a public method named Sleep; an
                // exception from Sleep is logged so disposal and the callback still run.
                if (viewModel.GetType().GetMethod("Sleep")!=null)
                {
                    try
                    {
                        viewModel.Sleep();
                    }
                    catch (Exception exc)
                    {
                        this.container.Resolve<ILog>().UnhandledException(exc, "ShowViewPopup");
                    }
                }


                if (disposeOnClose)
                {
                    viewModel.PopupService = null;
                    viewModel.Dispose();
                }

                if (afterCloseWindowCallback != null)
                {
                    afterCloseWindowCallback();
                    // Clearing the callback after its first call keeps a repeated AfterCloseWindow
                    // from running it again.
                    afterCloseWindowCallback = null;
                }

            };


            window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            window.Width = width;
            window.Height = height;
            window.CanClose = canClose;

            // ShowDialog is used only when the popup is modal, not maximized, and EntityTypeID
            // matches neither ID; every other case takes the non-modal path.
            if (isModal && maximized == false && viewModel.GetProperty<Guid>("EntityTypeID") != new Guid("3cd07c1f-f1e6-4b20-af14-6ebbc608ceed")
                && viewModel.GetProperty<Guid>("EntityTypeID") != new Guid("a5e5b871-b674-4911-b1f4-137db0468f75"))
            {
                window.ShowDialog();
            }
            else
            {
                // The window stays hidden until its parent window has been adjusted, and it is
                // made visible at the end.
                window.Visibility = System.Windows.Visibility.Hidden;
               
                window.Show();
                System.Windows.Window parentWindow=null;
                try
                {
                    // The lookup runs only when the RadWindow has a parent; on failure a warning
                    // is logged and the parent adjustments are skipped.
                    if(window.Parent!=null)
                        parentWindow = window.ParentOfType<System.Windows.Window>();
                }catch(Exception)
                {
                    this.container.Resolve<ILog>().Warning("Couldn't find win32window for a popup with the title " + (win.Title == null ? "[NULL]" : win.Title) + " and ViewModel " + viewModel.ToString(), "ShowViewPopup");
                }
                if (parentWindow != null)
                {
                    parentWindow.ShowInTaskbar = true;
                    parentWindow.Title = title;
                    if (window.Icon is System.Windows.Controls.Image)
                    {
                        parentWindow.Icon = ((System.Windows.Controls.Image)window.Icon).Source;
                    }
                }

                window.BringToFront();


                if (maximized)
                {
                    window.IsTopmost = true;
                    if (parentWindow!= null)
                    {
                        // The popup copies the main window's actual size and its top-left point in
                        // screen coordinates. For example, a main window at screen point (100,50)
                        // gives Left 100 and Top 50.
                        parentWindow.Width = System.Windows.Application.Current.MainWindow.ActualWidth;
                        parentWindow.Height = System.Windows.Application.Current.MainWindow.ActualHeight;
                        System.Windows.Point realPoint = System.Windows.Application.Current.MainWindow.PointToScreen(new System.Windows.Point(0, 0));
                        parentWindow.Left = realPoint.X;
                        parentWindow.Top = realPoint.Y;
                        parentWindow.Margin = new System.Windows.Thickness(0);
                    }
                }
                window.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// A null item gives an empty title, and the dynamic parameter lets EntityTypeID be read
        /// without a cast.
        /// </summary>
        private string GetContextTitle(dynamic item)
        {
            if (item==null)
                return "";
            var m = Environment.Current;
            if (item is IRSProxyItem)
            {
                var modelItem = m.Model.GetItem(item.EntityTypeID);
                if (modelItem != null)
                {
                    // Entity definitions use the localized string for "ENTITY_" plus the
                    // upper-cased caption. Other model items use their caption, and unmatched
                    // items fall back to ToString.
                    if (modelItem.EntityTypeID == DataRepositoryShared.RSEntityTypes.RSEntityDefinition)
                        return m.GetLanguageString("ENTITY_" + modelItem.Caption.ToUpper());
                    else
                        return modelItem.Caption;
                }
            }
            return item.ToString();
        }

    }
}
