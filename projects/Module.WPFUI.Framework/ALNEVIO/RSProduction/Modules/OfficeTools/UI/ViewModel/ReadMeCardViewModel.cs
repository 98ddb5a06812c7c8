/*
 * A dashboard card view model that shows one read-me item per card and navigates to that item's
 * page when its command runs. GetScopes collects every read-me entity from the environment model.
 * For each scope, GetInstance resolves a fresh instance, sets Scope and calls Initialize, which
 * copies the title, description, priority and page ID from the dynamic scope object. OpenPage
 * later uses that stored page ID to find the page to navigate to.
 */
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Messages;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.View;
using Microsoft.Practices.Unity;
using DataRepositoryShared;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class ReadMeCardViewModel : BaseCardViewModel
    {
        /// <summary>
        /// Set only by Initialize from the scope's page, and read by OpenPage when the command
        /// runs.
        /// </summary>
        private Guid pageID;
        public string Title { get; private set; }
        private string description = "";
        public ReadMeCardViewModel(IUnityContainer container, IEnvironment environment, IDispatcherHelper dispatcher, ILog log)
            : base(container, environment, dispatcher, log)
        {
            Command = new RelayCommand(OpenPage);
            // These defaults stay in place when Initialize skips a string scope; otherwise the
            // scope's values replace them.
            this.Priority = 50;
            this.Description = this.environment.GetLanguageString("CARD_READ_ME_DESCRIPTION");
        }

        private void OpenPage()
        {
            var page = this.environment.Model.GetItem(pageID);
            // If the model no longer holds the page, the command does nothing.
            if (page != null)
            {
                this.container.Resolve<IMessenger>().Send<NavigateMessage>(new NavigateMessage() { Destination = page });
            }
        }

        public string NiceTypeName { get { return this.environment.GetLanguageString("LINK_SUGGESTIONS"); } }
        public string IconPath { get { return "/RSPResource;component/Images/essential/lightbulb-line-64.png"; } }
        public string Description
        {
            get { return description; }
            private set
            {
                description = value;
            }
        }
        public override BaseCardViewModel GetInstance(object scope, DateTime? start, DateTime? end)
        {
            ReadMeCardViewModel result = null;
            // A null scope skips the check. For a non-null scope, Page.ID is resolved at runtime,
            // and IsWebIOConfigured runs only when the page matches. Returning null means no card
            // is produced for that scope.
            if (scope != null && ((dynamic)scope).Page.ID == RSInstances.IntegrateWithWebIO && IsWebIOConfigured())
                return result;
            result = this.ResolveWithoutView<ReadMeCardViewModel>();
            result.Scope = scope;
            result.Initialize();
            return result;
        }

        public override List<object> GetScopes()
        {
            var result = new List<object>();
            // Each read-me entity becomes one scope, so GetInstance is called once per item.
            foreach (dynamic item in environment.Model.GetItems(RSEntityTypes.RSReadMeItem))
                result.Add(item);

            return result;
        }

        private bool IsWebIOConfigured()
        {
            try
            {
                foreach (dynamic PU in this.environment.Model.GetItems(RSEntityTypes.RSProducingUnit, true))
                {
                    dynamic cycleSignalActions = PU.ExtendedCycleSignalActions;
                    foreach (dynamic item in cycleSignalActions)
                    {
                        // Matches only an extended cycle signal action whose input is a web
                        // service I/O gateway input; the first match ends the whole search.
                        if (item.EntityTypeID == RSEntityTypes.RSExtendedCycleSignalAction && item.IOInterfaceInput != null && item.IOInterfaceInput.EntityTypeID == RSEntityTypes.RSWebServiceIoGatewayInput)
                            return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure while walking the model is logged and then treated as "not
                // configured", so the card is still shown.
                this.log.UnhandledException(ex, "IsWebIOConfigured");
            }
            return false;
        }
        public override bool DisabledBySanityCheck()
        {
            return false;
        }
        /// <summary>
        /// Card content does not depend on the date range, so there is nothing to refresh.
        /// </summary>
        public override void UpdateInstance(DateTime? start, DateTime? end)
        {
        }
        public override void ResolveView()
        {
            View = this.container.Resolve<ReadMeCardView>();
        }

        public override void Initialize()
        {
            dynamic page = this.Scope;
            // String scopes leave the constructor's defaults untouched.
            if (page.GetType() != typeof(String))
            {
                this.IsHot = (bool)page.IsHot;
                this.Timestamp = DateTime.Now;
                this.Title = page.Title;
                pageID = page.Page.ID;
                this.CommandText = page.Commandtext;
                this.Description = page.Description;
                // The dynamic value is cast explicitly to the uint type the base priority uses.
                this.Priority = (uint)page.Priority;
                this.CommandDescription = "";
                this.Foreground = ALNEVIO.RSProduction.Framework.UI.Converters.ColorContrastConverter.GetContrastColor(Colors.Black);
            }
        }
    }
}
