/*
 * Offers one card, titled with a localized header, that starts the basic guided tour when its
 * command runs. The tour service comes in through the constructor and is used only by
 * StartGuidedTour, which the RelayCommand built in Initialize calls. Icon, type name and
 * description are exposed as properties, with the texts localized through the environment. The
 * card holds no time-dependent data, so UpdateInstance does nothing.
 */
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.Converters;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.Services;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.View;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class GuidedTourCardViewModel : BaseCardViewModel
    {
        private readonly IGuidedTourService guidedTours;

        public GuidedTourCardViewModel(IUnityContainer container, IEnvironment environment, IDispatcherHelper dispatcher, ILog log, IGuidedTourService guidedTours)
            : base(container, environment, dispatcher, log)
        {
            this.guidedTours = guidedTours;
            base.Priority = 100;
        }

        private void StartGuidedTour()
        {
            // Runs on the card instance whose Initialize bound the command, using that instance's
            // injected tour service.
            this.guidedTours.Start(GuidedTour.Basic, true);
        }

        public override BaseCardViewModel GetInstance(object scope, DateTime? start, DateTime? end)
        {
            // Initialize is what attaches the command, so a resolved card that skips it has no
            // action.
            GuidedTourCardViewModel cardModel = this.ResolveWithoutView<GuidedTourCardViewModel>();
            cardModel.Scope = scope;
            cardModel.Initialize();

            return cardModel;

        }

        public override List<object> GetScopes()
        {
            // The single scope is the localized header string, so its value depends on the current
            // language.
            return new List<object>() { this.environment.GetLanguageString("CARD_HEADER_GUIDEDTOUR", true) };
        }

        public override bool DisabledBySanityCheck()
        {
            return false;
        }

        public string NiceTypeName
        {
            get
            {
                return this.environment.GetLanguageString("CARD_TYPE_GUIDEDTOUR", true);
            }
        }

        public string IconPath
        {
            get
            {
                return @"/RSPResource;component/Images/social/flag-line-64.png";
            }
        }

        public string Description
        {
            get
            {
                return this.environment.GetLanguageString("CARD_DESCRIPTION_GUIDEDTOUR", true);
            }
        }

        public override void UpdateInstance(DateTime? start, DateTime? end)
        {
            
        }

        public override void ResolveView()
        {
            base.View = this.container.Resolve<GuidedTourCardView>();
        }

        public override void Initialize()
        {
            // Each card is hot, stamped with local time, held at priority 100 and drawn in the
            // contrast colour computed for black.
            this.Command = new RelayCommand(new Action(this.StartGuidedTour));
            base.Priority = 100;
            this.IsHot = true;
            this.Timestamp = DateTime.Now;
            this.CommandText = this.environment.GetLanguageString("CARD_COMMAND_GUIDEDTOUR", true);
            base.Priority = 100;
            this.Foreground = ColorContrastConverter.GetContrastColor(Colors.Black);

        }      
    }
}
