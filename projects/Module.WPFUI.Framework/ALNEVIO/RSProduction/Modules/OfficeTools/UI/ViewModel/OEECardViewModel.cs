/*
 * Card type with one fixed "Example" scope that gives back an example card and reports itself as
 * disabled.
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
    public class OEECardViewModel : BaseCardViewModel
    {
        public OEECardViewModel(IUnityContainer container, IEnvironment environment, IDispatcherHelper dispatcher, ILog log)
            : base(container, environment, dispatcher, log)
        {
        }

        public override BaseCardViewModel GetInstance(object scope, DateTime? start, DateTime? end)
        {
            // Scope and dates are ignored, and the resolved ExampleCardViewModel gets no Scope and
            // no Initialize call. It keeps only its constructor content, "Example Card".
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
            // Always true here, while the working cards in this folder return false from this
            // check.
            return true;
        }
    }
}
