/*
 * Keeps a queue of banner messages keyed by a string and exposes the first one as the message
 * shown. Construction registers the instance with the banner service resolved from the container,
 * so callers reach it through that service. AddBannerMessage translates the message and button
 * text when the environment has a language entry for them. It then updates the entry with the same
 * key, or appends a new one. RemoveBannerMessage and RemoveCommand drop entries. Every change
 * raises a notification for CurrentMessage only, because Messages is a plain list that bindings
 * cannot observe.
 */
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.UI.Data;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.Services;
using ALNEVIO.RSProduction.Utils;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ALNEVIO.RSProduction.Framework.UI.ViewModel
{
      public class BannerViewModel : ViewModelBase
    {
        IUnityContainer container;
        IEnvironment environment;
        ILocalDataStore localDataStore;

        /// <summary>
        /// Plain List in insertion order, so the oldest remaining message is the current one; views
        /// learn of changes only through the CurrentMessage notification.
        /// </summary>
        public List<BannerMessage> Messages { get; set; } = new List<BannerMessage>();


        public BannerViewModel(IUnityContainer container, IEnvironment environment, ILocalDataStore localDataStore) : base(container)
        {
            this.container = container;
            this.environment = environment;
            this.localDataStore = localDataStore;


            // Registration happens inside the constructor, so the service holds this instance as
            // soon as the container builds it.
            var service = container.Resolve<IBannerService>();
            service.RegisterBanner(this);

            RemoveCommand = new RelayCommand<BannerMessage>(Remove);
        }

        /// <summary>
        /// Runs the message's button action before removing it, so pressing the button both
        /// performs the action and dismisses the banner; a message without an action is just
        /// removed.
        /// </summary>
        private void Remove(BannerMessage message)
        {
            if (message.ButtonAction != null)
            {
                message.ButtonAction();
            }

            this.Messages.Remove(message);

            NotifyPropertyChanged(() => CurrentMessage);
        }

        public RelayCommand<BannerMessage> RemoveCommand { get; set; }

        /// <summary>
        /// Does nothing when banners are disabled in the local store unless forceBanner is true.
        /// Calls that leave key at its default all match one another, so a later one overwrites the
        /// earlier entry instead of adding a second.
        /// </summary>
        public void AddBannerMessage(string message, string key = "", string buttonContent = "", Action buttonAction = null,
                BannerMessageSeverity severity = BannerMessageSeverity.Medium, string url = "", bool forceBanner = false)
        {
            if (!localDataStore.BannerDisabled || forceBanner)
            {
                // The text counts as a language key only when the environment has an instance for
                // it; otherwise the literal text is kept.
                if (environment.GetLanguageStringInstance(message) != null)
                    message = environment.GetLanguageString(message, true);

                if (environment.GetLanguageStringInstance(buttonContent) != null)
                    buttonContent = environment.GetLanguageString(buttonContent, true);

                // Only the first entry with this key is considered, so keys are treated as unique.
                BannerMessage existingMessage = Messages.FirstOrDefault(x => x.Key == key);

                // Updating in place keeps the entry's position, so an updated message becomes
                // current only if it already was.
                if (existingMessage != null)
                {
                    existingMessage.Message = message;
                    existingMessage.ButtonContent = buttonContent;
                    existingMessage.BannerMessageSeverity = severity;
                    existingMessage.ButtonAction = buttonAction;
                    // The button shows only when there is button text after translation.
                    existingMessage.ButtonVisible = !string.IsNullOrEmpty(buttonContent);
                    existingMessage.URL = url;
                }
                else
                {
                    BannerMessage bannerMessage = new BannerMessage()
                    {
                        Key = key,
                        BannerMessageSeverity = severity,
                        Message = message,
                        ButtonAction = buttonAction,
                        ButtonContent = buttonContent,
                        ButtonVisible = !string.IsNullOrEmpty(buttonContent),
                        URL = url
                    };

                    Messages.Add(bannerMessage);
                }

                NotifyPropertyChanged(() => CurrentMessage);
            }
        }

        /// <summary>
        /// An unknown key changes nothing, but the notification is still raised.
        /// </summary>
        public void RemoveBannerMessage(string key)
        {
            BannerMessage existingMessage = Messages.FirstOrDefault(x => x.Key == key);
            if (existingMessage != null)
            {
                Messages.Remove(existingMessage);
            }
            NotifyPropertyChanged(() => CurrentMessage);
        }

        /// <summary>
        /// Null when the list is empty.
        /// </summary>
        public BannerMessage CurrentMessage => Messages.FirstOrDefault();
    }
}
