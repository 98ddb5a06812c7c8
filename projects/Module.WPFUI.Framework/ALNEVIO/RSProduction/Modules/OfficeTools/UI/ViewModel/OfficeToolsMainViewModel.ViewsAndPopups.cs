/*
 * Decides where a page's view model is shown and routes navigation to it: docked as the main
 * content through SwitchView, in a popup through the window controller, or in a plain WPF window.
 * OpenPage chooses among these from the keyboard modifiers held when the page is opened, then logs
 * a page-opened event on a background task. SwitchView puts the previous current model to sleep
 * and disposes it before waking the new one and exposing its view. Plain windows are tracked in
 * externalWindows so that their view models can be disposed when the window closes. Start menu
 * visibility is kept on the start view model.
 */
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Event;
using ALNEVIO.RSProduction.Framework.UI.Controls;
using ALNEVIO.RSProduction.Framework.UI.View;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
using Microsoft.Practices.Unity;
using Module.WPFUI.Framework.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using ALNEVIO.RSProduction.Framework.UI.Model;
using System.Threading.Tasks;
using Telerik.Windows.Controls;
using DataRepositoryShared;
using System.Windows.Controls;
using System.ComponentModel;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public partial class OfficeToolsMainViewModel : ViewModelBase
    {

        /// <summary>
        /// Shows an allowed view model's view in a new 1024 by 768 window titled with the current
        /// content label. A null or disallowed view model gets a localized alert instead.
        /// </summary>
        public void OpenExternalPage(IViewModelBase vm)
        {
            if (this.IsViewModelAllowedInFloatingWindow(vm))
            {
                var w = new Window()
                {
                    Width = 1024,
                    Height = 768,
                    Title = ContentLabel,
                    Content = vm.View as FrameworkElement
                };
                // Recording the window with its view model lets wnd_Closing find and dispose that
                // view model when the window closes.
                externalWindows[w] = vm;
                w.Closing += wnd_Closing;
                // Setting Visibility shows the window without blocking, so the method returns at
                // once.
                w.Visibility = Visibility.Visible;
            }
            else
            {
                RadWindow.Alert(environment.GetLanguageString("OFFICE_TOOLS_CANT_OPEN_PAGE_IN_POPUP:sv-SE|Denna sida kan inte öppnas i ett eget fönster.|en-EN|This page can't be opened in a popup", true));
            }
        }

        /// <summary>
        /// Opens the viewModel in a popup window
        /// </summary>
        /// <param name="vm">The viewmodel with the view that will be shown in the popup window</param>
        /// <param name="caption">The caption of the popup window</param>
        public void OpenInPopup(IViewModelBase vm, string caption, IRSProxyItem docItem = null)
        {
            if (this.IsViewModelAllowedInFloatingWindow(vm))
            {
                // Wakeup is called only after the window controller has been asked to show the
                // view.
                windowController.ShowViewPopup(vm, false, caption, null, null, null, 798, 598, true, docItem);
                vm.Wakeup();
            }
            else {
                RadWindow.Alert(environment.GetLanguageString("OFFICE_TOOLS_CANT_OPEN_PAGE_IN_POPUP:sv-SE|Denna sida kan inte öppnas i ett eget fönster.|en-EN|This page can't be opened in a popup", true));
            }
        }

        /// <summary>
        /// A view model is allowed unless it is null or its exact runtime type is listed in
        /// notAllowedVMsInFloatingWindow. A subclass of a listed type is not matched, because Type
        /// values are compared directly.
        /// </summary>
        public bool IsViewModelAllowedInFloatingWindow(IViewModelBase vm) {
            if (vm == null)
            {
                return false;
            }

            Type vmType = vm.GetType();
            if (notAllowedVMsInFloatingWindow.Contains(vmType))
            {
                return false;
            }
            else {
                return true;
            }

        }


        /// <summary>
        /// Opens page from menu in Office tool
        /// </summary>
        /// <param name="page">The menu item of the page to open</param>
        private void OpenPage(PageMenuItem page)
        {
            // The start time is taken before any view model is built, so the logged duration
            // includes creating and showing the page.
            DateTime openStartTime = DateTime.Now;
            // With Alt held, the menu item's own details view is opened in a popup instead of the
            // page it points to.
            if((System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt) {
                Framework.Data.Model.IRSProxyItem comp = environment.Model.GetItem(Guid.Empty, page.MenuID);

                // The locator is keyed by the item's entity type ID as a string. The item and
                // newItem = false are passed as constructor parameter overrides.
                IDetailsViewModel svm = container.Resolve<IViewModelLocator>().Locate<IDetailsViewModel>(comp.EntityTypeID.ToString(), new ParameterOverride("item", comp), new ParameterOverride("newItem", false));
                this.OpenInPopup(svm, comp.Caption, comp);
            }
            else
            {
                IViewModelBase vm = viewModelService.GetViewModelFromPage(page, null, true, true, page.Parameters);

                // Control or Shift opens the page in a popup. Otherwise it replaces the docked
                // main content.
                if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control || (System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    this.OpenInPopup(vm, page.Title, environment.Model.GetItem(page.MenuID));
                }
                else {
                    if (page.Title != null)
                    {
                        SetMainPageLabel(page.Title, environment.Model.GetItem(page.MenuID));
                        // A content label that equals the menu label after SetMainPageLabel is
                        // blanked to a single space.
                        if (ContentLabel == MenuLabel)
                        {
                            ContentLabel = " ";
                        }
                    }


                    // The start menu is collapsed before switching, so the new page is not left
                    // behind it.
                    ExpandStartMenu(false);
                    SwitchView(vm);

                }
            }



            // Logging runs on a thread-pool task so it does not hold up the UI. The duration is
            // measured when the task runs, so a page shown after 200 ms whose task starts 30 ms
            // later records about 230.
            Task.Run(() => {
                // Log Page Opened Event, ignore unsaved pages
                try
                {
                    // Log to DB
                    var pageRepItem = environment.Model.GetItem(page.ID);

                    // Pages without a stored item are skipped. Any failure is logged and not
                    // rethrown, so it never reaches the caller.
                    if (pageRepItem != null)
                    {
                        dynamic ev = environment.Model.CreateNew(RSEntityTypes.RSPageOpenedEvent);
                        ev.ProducingUnit = null;
                        ev.MillisecondsToOpen = (int)(DateTime.Now - openStartTime).TotalMilliseconds;
                        ev.Page = pageRepItem;
                        eventDispatcher.RaiseEvent(ev);
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Error casting PageOpenedEvent", ex, "OpenPage");
                }
                
            });


        }

        /// <summary>
        /// Disposes the view model mapped to the closing window, unhooks this handler and removes
        /// the map entry, so neither the window nor its view model stays referenced.
        /// </summary>
        private void wnd_Closing(object sender, CancelEventArgs e)
        {
            if (sender is Window)
            {
                externalWindows[sender as Window].Dispose();
                (sender as Window).Closing -= wnd_Closing;
                externalWindows.Remove(sender as Window);
            }
        }

        /// <summary>
        /// Switches the current viewmodel, disposes and sets as new.
        /// </summary>
        /// <param name="model">The ViewModel to put in focus</param>
        private void SwitchView(IViewModelBase model)
        {
            try
            {
                // When both the old and the new model are OperatorToolsViewModel and the modifiers
                // are anything but Shift alone, the old model's OperatorToolsView is replaced with
                // an empty Grid and the model is disposed.
                if (model.GetType() == typeof(OperatorToolsViewModel) &&
                    currentModel != null &&
                    currentModel.GetType() == typeof(OperatorToolsViewModel) &&
                    Keyboard.Modifiers != ModifierKeys.Shift)
                {
                    ((dynamic)currentModel).OperatorToolsView = new Grid();
                    currentModel.Dispose();
                }

                if (currentModel != null)
                {
                    try
                    {
                        // Sleep is skipped when the same instance is being shown again.
                        if (currentModel != model)
                        {
                            currentModel.Sleep();
                        }
                        currentModel.Dispose();
                    }
                    catch (Exception ex)
                    {
                        // A failure while retiring the old model is logged, and the switch still
                        // goes ahead.
                        container.Resolve<ILog>().UnhandledException(ex, "SwitchView");
                    }
                }

                currentModel = model;
                currentModel.Wakeup();
                // The view must be a UserControl. Otherwise the cast throws and the outer catch
                // logs it, with currentModel already pointing at the new model.
                SelectedView = (UserControl)currentModel.View;
            }
            catch (Exception ex)
            {
                container.Resolve<ILog>().UnhandledException(ex, "SwitchView");
            }
        }

        /// <summary>
        /// Gets the RSStartView
        /// </summary>
        /// <value>
        /// The RSStart View (IView)
        /// </value>
        public IView RSStartView
        {
            get
            {
                // Returns null when there is no start view model or it has no view yet.
                if (rSStartViewModel != null && rSStartViewModel.View != null)
                {
                    return rSStartViewModel.View;
                }
                return null;
            }
        }

        public bool StartMenuVisible
        {
            set
            {
                // Without start menu rights or a start view, the value is silently ignored. Only a
                // real change raises the property notification.
                if (this.HasStartMenuRights && rSStartViewModel != null && rSStartViewModel.View != null)
                {
                    if (rSStartViewModel.StartIsVisible != value)
                    {
                        // When the menu opens, the element focused within the start view is
                        // remembered in OldFocusedElement.
                        if (value)
                            this.OldFocusedElement = (Control)System.Windows.Input.FocusManager.GetFocusedElement(rSStartViewModel.View as UIElement);
                        rSStartViewModel.StartIsVisible = value;
                        NotifyPropertyChanged(() => this.StartMenuVisible);
                    }
                }
            }
            get
            {
                return (rSStartViewModel != null && rSStartViewModel.View != null && rSStartViewModel.StartIsVisible);
            }
        }

        /// <summary>
        /// A Guid item becomes a temporary PageMenuItem, built from the URL type and the item's
        /// caption, and is opened through OpenPage. A menu-item proxy is added to history and
        /// passed to the main menu selection. Any other item is ignored.
        /// </summary>
        private void OnNavigateEvent(Object sender, RoutedEventArgs eventArgs)
        {
            NavigateEventArgs args = (NavigateEventArgs)eventArgs;
            PageMenuItem menu = new PageMenuItem();
            if(args.Item is Guid)
            {
                menu.ViewType = (PageType)args.URLType;
                menu.URL = args.Item.ToString();
                menu.Title = environment.Model.GetItem((Guid)args.Item).Caption;
                OpenPage(menu);
            }
            else {
                
                if (args.Item is IRSProxyItem &&  (args.Item as IRSProxyItem).BaseTypeID == RSEntityTypes.RSMenuItem)
                {
                    environment.AddToHistory(args.Item as IRSProxyItem);
                    MainMenuSelectionChangedAction(args.Item as IRSProxyItem);
                }
            }
        }

        /// <summary>
        /// Shows or hides the start menu panel
        /// </summary>
        /// <param name="show">True to show the start menu, false to hide it</param>
        public void ExpandStartMenu(bool show)
        {
            StartMenuVisible = show;
        }

        /// <summary>
        /// Returns false when no environment is set.
        /// </summary>
        public bool HasAdminRights { get { return (environment != null ? environment.CurrentUserHasAdminRights : false); } }

    }
}
