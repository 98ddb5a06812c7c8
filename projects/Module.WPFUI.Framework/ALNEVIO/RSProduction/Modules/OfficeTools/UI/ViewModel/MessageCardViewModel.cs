/*
 * Card type with one fixed "Example" scope that hands instance creation to the example card and
 * reports itself as disabled.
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

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class MessageCardViewModel : BaseCardViewModel
    {
        public MessageCardViewModel(IUnityContainer container, IEnvironment environment, IDispatcherHelper dispatcher, ILog log)
            : base(container, environment, dispatcher, log)
        {
        }

        public override BaseCardViewModel GetInstance(object scope, DateTime? start, DateTime? end)
        {
            // Ignores scope and dates and returns an ExampleCardViewModel from the container
            // without setting Scope or calling Initialize. That card therefore shows only the
            // "Example Card" content set in its constructor.
            return container.Resolve<ExampleCardViewModel>();
        }

        public override List<object> GetScopes()
        {
            return new List<object>()
            {
                "Example"
            };
        }

        public override bool DisabledBySanityCheck()
        {
            // Returns true, unlike the configuration, blog, guided tour and example cards, which
            // return false.
            return true;
        }
    }
}
