/*
 * Produces a single configuration card, only while the configuration service reports missing
 * configuration. GetScopes always offers the one "Configuration" scope. GetInstance returns null
 * instead of a card when nothing is missing.
 */
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.Services;
using ALNEVIO.RSProduction.Framework.UI.Converters;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.View;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.View;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class ConfigurationCardViewModel : BaseCardViewModel
    {
        private readonly IConfigService configService;

        public ConfigurationCardViewModel(IUnityContainer container, IEnvironment environment, IDispatcherHelper dispatcher, ILog log)
            : base(container, environment, dispatcher, log)
        {
            // Resolved once from the container. GetInstance checks it on the instance it is called
            // on, before any card is created.
            this.configService = container.Resolve<IConfigService>();
            base.Priority = 100;
        }

        public string Subtitle { get; set; }

        public override BaseCardViewModel GetInstance(object scope, DateTime? start, DateTime? end)
        {
            if (this.configService.MissingConfig())
            {
                // A new instance becomes the card, and its scope is fixed whatever scope argument
                // was passed.
                ConfigurationCardViewModel cardModel = this.ResolveWithoutView<ConfigurationCardViewModel>();
                cardModel.Scope = "Configuration";
                cardModel.Initialize();

                return cardModel;
            }

            return null;
        }

        public override List<object> GetScopes()
        {
            return new List<object>() { "Configuration" };
        }

        public override bool DisabledBySanityCheck()
        {
            return false;
        }

        public override void UpdateInstance(DateTime? start, DateTime? end)
        {
            
        }

        public override void ResolveView()
        {
            base.View = this.container.Resolve<ConfigurationCardView>();
        }

        public override void Initialize()
        {
            this.Subtitle = "All configuration is not set";
            this.Content = "Configure";
            base.Hidden = false;
            // Initialize overwrites the constructor's priority of 100 with 60 and marks the card
            // hot and visible. The subtitle and content are fixed English strings, not localized
            // texts.
            base.Priority = 60u;
            base.IsHot = true;
            this.Foreground = ColorContrastConverter.GetContrastColor(Colors.Black);
        }

    }
}
