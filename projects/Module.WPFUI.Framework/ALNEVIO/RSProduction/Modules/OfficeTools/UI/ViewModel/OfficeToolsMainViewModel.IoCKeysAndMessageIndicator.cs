/*
 * Sets up the office tools view model: it logs, registers named action types in the Unity
 * container and a class-wide navigate handler, then builds the menu. Afterwards it reacts to
 * global keys by toggling the start menu and turns inbox updates into a MessageStatus change
 * notification.
 */
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Messages;
using ALNEVIO.RSProduction.Framework.UI.Controls;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Framework.Workflow.Actions;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public partial class OfficeToolsMainViewModel : ViewModelBase
    {
        private void InitializeOfficeToolsApplication()
        {
            container.Resolve<ILog>().Information("OfficeTools:InitializeOfficeToolsApplication()", "InitializeOfficeToolsApplication");
            InitializeIoC();
            BuildMenuAction(new MenuChangedMessage());
            // Setting true then false leaves the start menu hidden, but it passes through the
            // visible state first.
            StartMenuVisible = true;
            StartMenuVisible = false;
        }

        private void InitializeIoC()
        {
            container.Resolve<ILog>().Information("OfficeTools:InitializeIoC()", "InitializeIoC");
            // Each name is the key for resolving that IAction implementation.
            container.RegisterType<IAction, MultiplicationAction>("MultiplicationAction");
            container.RegisterType<IAction, ToStringAction>("ToStringAction");
            container.RegisterType<IAction, EntityPickerAction>("EntityPicker");
            // The handler is class-wide, so it covers every RSNavigateLink instance rather than
            // one control.
            EventManager.RegisterClassHandler(typeof(RSNavigateLink), RSNavigateLink.NavigateEvent, new RoutedEventHandler(OnNavigateEvent));
        }

        private void GotKeyboardInput(GlobalKeyInput msg)
        {
            if (msg.KeyPressed == Key.F1)
            {
                // F1 flips visibility on each press, while Escape only hides it.
                StartMenuVisible = !StartMenuVisible;
            }

            if (msg.KeyPressed == Key.Escape)
            {
                StartMenuVisible = false;
            }
        }

        public MessageIndicatorViewModel MessageIndicator
        {
            get
            {
                // Resolved on first access, then cached in messageIndicator.
                if (messageIndicator == null)
                {
                    messageIndicator = container.Resolve<MessageIndicatorViewModel>();
                }
                return messageIndicator;
            }
        }

        private void UpdateMessageInbox(MessageBoxUpdatedMessage msg)
        {
            // Bindings reread MessageStatus after any inbox update.
            NotifyPropertyChanged(() => MessageStatus);
        }
    }
}
