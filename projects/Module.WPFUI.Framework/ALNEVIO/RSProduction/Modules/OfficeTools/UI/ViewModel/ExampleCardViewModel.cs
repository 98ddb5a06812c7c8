/*
 * Demonstration card that turns each of two fixed scope strings into a text card. It uses the
 * scope itself as the content and marks the card hot depending on its text.
 */
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.View;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.View;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class ExampleCardViewModel : BaseCardViewModel
    {      
        public ExampleCardViewModel(IUnityContainer container, IEnvironment environment, IDispatcherHelper dispatcher, ILog log)
            : base(container, environment, dispatcher, log)
        {
            // Default content only. Initialize replaces it with the scope, so only instances that
            // are never initialized keep this text.
            this.Content = "Example Card";
        }

        /// <summary>
        /// Scope is set before Initialize because Initialize copies it into Content.
        /// </summary>
        public override BaseCardViewModel GetInstance(object scope, DateTime? start, DateTime? end)
        {
            ExampleCardViewModel cardModel = this.ResolveWithoutView<ExampleCardViewModel>();
            cardModel.Scope = scope;
            cardModel.Initialize();

            return cardModel;
        }

        public override List<object> GetScopes()
        {
            return new List<object>()
            {
                "Important Example",
                "Not Important Example"
            };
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
           base.View = this.container.Resolve<TextCardView>();
        }

        public override void Initialize()
        {
            this.Content = Scope;
            // Tests ToString(), not Scope directly. The check is case-sensitive and only ever sets
            // IsHot to true.
            if (!ToString().Contains("Not")) 
            { 
                IsHot = true;
            }

            // Stamped with local time at initialization. UpdateInstance does nothing, so the stamp
            // never changes afterwards.
            Timestamp = DateTime.Now;
        }
    }
}
