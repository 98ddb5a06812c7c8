/*
 * Builds the Office Tools main view model's startup: Initialize resolves child view models,
 * creates the UI commands, subscribes handlers to messenger messages, adds window hotkeys and sets
 * the terminal ID. Finishing the startup depends on framework state. If the framework is already
 * initialized, FrameworkInitializedAction runs at once with the stored message. Otherwise it runs
 * later, when a FrameworkInitialized message arrives. That action either starts the application or
 * shows the error, and in both cases it clears IsBusy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Framework.UI;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Microsoft.Practices.Unity;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Infrastructure.Messages;
using System.ComponentModel.Composition.Hosting;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.View;
using Library.DataRepositoryShared;
using Telerik.Windows.Controls;
using ALNEVIO.RSProduction.Framework.Data;
using Library.DataProxy;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public partial class OfficeToolsMainViewModel : Framework.UI.ViewModel.ViewModelBase
    {
        #region Initialize function
        private void Initialize() {
            log.Information("Initialize", "Initialize");
            clientStatusVM = container.Resolve<ClientStatusViewModel>();
            // Resolves the view model registered under the name "RSStart" and passes true to its
            // fetchDefaultSections constructor parameter.
            rSStartViewModel = container.Resolve<RSStartViewModel>("RSStart", new ParameterOverride("fetchDefaultSections", true));
            // Signals that ClientStatusView changed, after clientStatusVM has been assigned above.
            NotifyPropertyChanged(() => ClientStatusView);

            // The can-execute delegate returns true, so the command is always enabled.
            MainMenuSelectionChangedCommand = new RelayCommand<IRSProxyItem>
            (
                (c) =>
                {
                    MainMenuSelectionChangedAction(c);
                },
                (ce) => { return true; }
            );

            ToggleFavorite = new RelayCommand<IRSProxyItem>
            (
                (c) =>
                {
                    // Because item is dynamic, FavoritedBy is bound at runtime, and an item
                    // without that member throws RuntimeBinderException. The current user is
                    // removed if already present and added otherwise.
                    dynamic item = c;

                    if (item.FavoritedBy.Contains(environment.CurrentUser))
                    {
                        item.FavoritedBy.Remove(environment.CurrentUser);
                    }
                    else
                    {
                        item.FavoritedBy.Add(environment.CurrentUser);
                    }

                    // The item is saved after either branch, so both adding and removing are
                    // persisted.
                    environment.Model.Save(item);
                },
                (ce) => { return true; }
            );

            SwitchToModernUICommand = new RelayCommand(() =>
            {
                container.Resolve<IOfficeToolsModule>().SwitchToModernUI();
            });

            // Only "MessageInboxView" and "LogView" are handled. Any other string, including null,
            // does nothing.
            SwitchViewCommand = new RelayCommand<string>
            (
                (c) =>
                {

                    if (c == "MessageInboxView")
                    {
                        MessageViewModel rs = container.Resolve<MessageViewModel>();
                        SwitchView(rs);
                    }

                    else if (c == "LogView") { ConsoleHotkey(); }

                },
                (ce) => { return true; }
            );

            SearchCommand = new RelayCommand<string>
            (
                (searchString) =>
                {
                }
            );

            // Each handler is registered with this instance as the recipient.
            messenger.Register<InformationMessage>(this, ShowInformationAction);
            messenger.Register<ErrorMessage>(this, ShowErrorAction);
            messenger.Register<MenuChangedMessage>(this, BuildMenuAction);
            messenger.Register<MessageBoxUpdatedMessage>(this, UpdateMessageInbox);
            messenger.Register<GlobalKeyInput>(this, GotKeyboardInput);
            messenger.Register<NavigateMessage>(this, NavigateAction);
            messenger.Register<RestartApplicationMessage>(this, ShowRestartMessage);
            messenger.Register<ALNEVIO.RSProduction.Framework.Infrastructure.License.ProductFeatureConfigurationChangedMessage>(this, UpdateUI);
            

            // This covers both orders of events. If initialization has already happened, the
            // stored FrameworkInitialized message is passed in directly. Otherwise the handler
            // waits for the message to arrive.
            if (!environment.FrameworkInitialized)
            {
                messenger.Register<FrameworkInitialized>(this, FrameworkInitializedAction);
            }
            else
            {
                FrameworkInitializedAction((FrameworkInitialized)environment.FrameworkInitializedMessage);
            }

            // Errors while opening the start page are logged and swallowed, so the hotkey setup
            // and the terminal ID below still run.
            try
            {
                if (environment.CurrentUser.StartPage != null)
                {
                    MainMenuSelectionChangedAction(environment.CurrentUser.StartPage);
                }
            }
            catch (Exception ex)
            {
                log.UnhandledException(ex, "Initialize");
            }

            ViewLoaded += OfficeToolsMainViewModel_ViewLoaded;
            // Ctrl+F and F1 both toggle the start menu, and F12 opens diagnostics.
            // Application.Current.MainWindow must already exist here, or adding the bindings
            // throws.
            InputBinding KeyF = new InputBinding(new RelayCommand(() => StartMenuHotkey()), new KeyGesture(Key.F, ModifierKeys.Control));
            InputBinding KeyF1 = new InputBinding(new RelayCommand(() => StartMenuHotkey()), new KeyGesture(Key.F1));
            InputBinding KeyConsole = new InputBinding(new RelayCommand(() => ConsoleHotkey()), new KeyGesture(Key.F12));
            Application.Current.MainWindow.InputBindings.Add(KeyConsole);
            Application.Current.MainWindow.InputBindings.Add(KeyF);
            Application.Current.MainWindow.InputBindings.Add(KeyF1);

            // Receives Guid.Empty if the lookup in GetTerminalID failed.
            environment.TerminalID = GetTerminalID();
            
        }

        /// <summary>
        /// Rebuilds the menu on the dispatcher with a new MenuChangedMessage, taking the same path
        /// as a menu-change message.
        /// </summary>
        private void UpdateUI(ALNEVIO.RSProduction.Framework.Infrastructure.License.ProductFeatureConfigurationChangedMessage obj)
        {
            dispatcherHelper.Invoke(() => {
                this.BuildMenuAction(new MenuChangedMessage());
            });
        }

        /// <summary>
        /// Operator-tool and big-screen clients keep the existing environment.TerminalID. Other
        /// clients derive an ID from the data store's installation ID and load the matching item.
        /// If none exists, they create and save one of their client type. Any exception is logged
        /// and Guid.Empty is returned.
        /// </summary>
        private Guid GetTerminalID() 
        {
            try
            {
                if (RSClientInformation.GetClientType() == DataRepositoryShared.RSEntityTypes.RSOperatorToolClient || RSClientInformation.GetClientType() == DataRepositoryShared.RSEntityTypes.RSBigScreenClient)
                {
                    return environment.TerminalID;
                }
                else
                {
                    var id = RSClientInformation.GetClientID(environment.Container.Resolve<DataRepositoryShared.Syncronization.IDataStore>().CurrentSettings.InstallationID);
                    var item = environment.Model.GetItem(id);

                    // On the first run for an installation the record is created. Later runs find
                    // it under the same derived ID.
                    if (item == null)
                    {
                        item = environment.Model.CreateNew(RSClientInformation.GetClientType());
                        item.ID = id;
                        environment.Model.Save(item);
                    }

                    return item.ID;
                }
            }
            catch (Exception ex)
            {
                log.UnhandledException(ex, "GetTerminalID");
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Sets the page label before switching to the diagnostics view model.
        /// </summary>
        private void ConsoleHotkey()
        {
            SetMainPageLabel("Diagnostics");
            DiagnosticsViewModel diagnostics = container.Resolve<DiagnosticsViewModel>();
            SwitchView(diagnostics);
        }

        void OfficeToolsMainViewModel_ViewLoaded(object sender, EventArgs e)
        {
            // Selects the first menu item, or null when MenuItems is empty.
            SelectedMainMenuItem = MenuItems.FirstOrDefault();
            NotifyPropertyChanged(() => SelectedMainMenuItem);
            NotifyPropertyChanged(() => IsNeon);
        }

        private void StartMenuHotkey()
        {
            // Each press flips the current visibility, so pressing the key twice restores the
            // original state.
            StartMenuVisible = !StartMenuVisible;
        }

        #endregion

        #region Messaging
        private void ShowRestartMessage(RestartApplicationMessage obj)
        {
            // Shows a blocking message box with the localized text returned by GetLanguageString.
            System.Windows.MessageBox.Show(environment.GetLanguageString("OFFICE_TOOLS_RESTART_MESSAGE:sv-SE|Klienten har inte varit ansluten till servern på över 24 timmar och behöver startas om för att få de förändringar som skapats upp av andra klienter|en-EN|The application has not had an active connection for over 24 hours to the server and needs to be restarted in order to get all data changes.", true));
        }

        private void ShowErrorAction(ErrorMessage message)
        {
            // Errors and information use the same status line, so whichever message arrives last
            // replaces the earlier one.
            StatusMessage = message.Message;
        }

        private void ShowInformationAction(InformationMessage message)
        {
            StatusMessage = message.Message;
        }


        public IViewModelBase Banner
        {
            get{
                // The banner view model is resolved on first access and the cached instance is
                // returned afterwards.
                if (bannerViewModel == null)
                {
                    bannerViewModel = container.Resolve<Framework.UI.ViewModel.BannerViewModel>();
                }
                return bannerViewModel;
            }
        }
        #endregion

        private void FrameworkInitializedAction(FrameworkInitialized msg)
        {
            // A null Error means initialization succeeded. Any exception from the application
            // setup is logged rather than propagated.
            if (msg.Error == null)
            {
                try
                {
                    InitializeOfficeToolsApplication();
                }
                catch (Exception ex)
                {
                    log.UnhandledException(ex, "FrameworkInitializedAction");
                }
            }
            else //Visa ett fel till användaren om något gick fel med att initialisera (Prova att starta programmet igen)
            {
                // The error box is shown through dispatcherHelper, so it is created on the
                // dispatcher thread. It includes both the message text and the full exception.
                dispatcherHelper.Invoke(new Action(() =>
                {
                    System.Windows.MessageBox.Show(
                                msg.Message + "\n\nException:\n" + msg.Error.ToString(), "Fel vid initiering",
                                System.Windows.MessageBoxButton.OK);
                }));
                
            }

            // Cleared on success, on failure and when InitializeOfficeToolsApplication throws, so
            // the busy state always ends.
            IsBusy = false;

            // The shared style environment is only assigned when it is still null, so an existing
            // value is kept.
            if (Framework.UI.Resources.Styles.Style.Environment == null)
            {
                Framework.UI.Resources.Styles.Style.Environment = environment;
            }
        }
    }
}
