/*
 * Builds the reports dashboard by choosing which menu items it shows and wiring its buttons to
 * open report pages. GetMenuItems filters every menu item in the model by page type, user
 * visibility, parts and a tag, then runs the result through the product feature filter.
 * CreateNewAction sends a navigation message. CreateNewScreen and NavigateEmailScheduling each
 * load a fixed page's view model, wake it, and show it in a new tab. model, container and
 * windowController are not declared here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.UI.Services;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Event;
using ALNEVIO.RSProduction.Framework.UI.Data;
using DataRepositoryShared;
using GalaSoft.MvvmLight.Command;
using System.Windows;
using ALNEVIO.RSProduction.Modules.OfficeTools;
using ALNEVIO.RSProduction.Modules.OfficeTools.UX2020.ViewModel;
using ALNEVIO.RSProduction.Framework.Infrastructure.Messages;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel {
    public class ReportsDashboardViewModel : BaseDashboardViewModel {
        public RelayCommand CreateScreenCommand { get; set; }
        public RelayCommand NavigateEmailSchedulingCommand { get; set; }

        public ReportsDashboardViewModel(ILocalDataStore localStore, IUnityContainer container, IEnvironment environment, IEventDispatcher eventDispatcher, IDataModel model, IGuidedTourService guidedTourService)
            : base(localStore, container, environment, eventDispatcher, model, guidedTourService) {

            CreateItemString = environment.GetLanguageString("DASHBOARD_CREATE_REPORT");
            // Bound to the two public methods below, so a bound button runs them directly.
            CreateScreenCommand = new RelayCommand(CreateNewScreen);
            NavigateEmailSchedulingCommand = new RelayCommand(NavigateEmailScheduling);
        }

        protected override List<IRSProxyItem> GetMenuItems() {
            // Casting to dynamic means Page, Users, Parts and Tags are resolved at runtime, so a
            // missing member fails only when the query runs.
            var allItems = model.GetItems(RSEntityTypes.RSMenuItem, true).Cast<dynamic>();

            // An item with no users is visible to everyone; otherwise only to listed users or
            // admins. Only items with no parts qualify. Grouping by caption keeps the first item
            // per caption, so two items both captioned "Sales" yield one entry.
            var systemItems = allItems
                .Where(x => x.Page != null && x.Page.PageType == 11
                    && (x.Users.Count == 0 || x.Users.Contains(environment.CurrentUser) || environment.CurrentUserHasAdminRights)
                    && x.Parts.Count == 0)
                .GroupBy(x => x.Caption)
                .Select(x => x.First())
                .ToList();

            // Items in the second set must carry this tag item.
            var currentStatusTag = model.GetItem(new Guid("7ef3b1c1-27ae-4edb-bb77-427a6086079c"));
            // Requires at least one part while the first set requires none, so no item lands in
            // both sets, though a caption may still appear once in each.
            var currentStatusItems = allItems
                .Where(x => x.ParentMenu != null && x.Page != null
                    && (x.ParentMenu.ID == DataRepositoryShared.RSInstances.ReportsMainMenu || x.ParentMenu.ID == DataRepositoryShared.RSInstances.CurrentStatusMainMenu)
                    && x.Page.PageType == 11
                    && (x.Users.Count == 0 || x.Users.Contains(environment.CurrentUser) || environment.CurrentUserHasAdminRights)
                    && x.Parts.Count > 0
                    && x.Tags.Contains(currentStatusTag))
                .GroupBy(x => x.Caption)
                .Select(x => x.First());

            // Current-status items follow the system items in the returned order.
            systemItems.AddRange(currentStatusItems.ToList<dynamic>());
            // Applied last, so feature rules can still remove items chosen above.
            return environment.ProductFeatureHandler.Filter(systemItems.Cast<IRSProxyItem>()).ToList();
        }

        protected override void CreateNewAction() {
            dynamic reportPage = environment.Model.GetItem(new Guid("82ad1642-69d2-4fff-a680-e55dc39f2d6e"));
            IMessenger messenger = container.Resolve<IMessenger>();
            Dictionary<string, object> parameters = new Dictionary<string, object>();

            // Page type 11 matches the type the menu filter keeps. The parameter dictionary is
            // sent empty.
            NavigateMessage args = new NavigateMessage();
            args.Popup = false;
            args.PopupName = environment.GetLanguageString("ALL_REPORTS");
            args.Destination = reportPage.ID.ToString();
            args.URLType = 11;
            args.Parameters = parameters;
            messenger.Send(args);
        }

        public void CreateNewScreen() {
            dynamic page = environment.Model.GetItem(new Guid("1dc55dbb-b96d-4479-a444-ce3d9bf6ffb2"));
            // Wakeup runs before the popup opens, so the view is shown already activated.
            var view = windowController.LoadPageViewModel(null, page.Page);
            view.Wakeup();
            windowController.ShowViewPopup(view, false, page.Caption, openInNewTab: true);
        }

        public void NavigateEmailScheduling() {
            // Same steps as CreateNewScreen, only with a different page.
            dynamic page = environment.Model.GetItem(new Guid("b220bec0-ff66-4ce3-b5b3-840d740b6617"));
            var view = windowController.LoadPageViewModel(null, page.Page);
            view.Wakeup();
            windowController.ShowViewPopup(view, false, page.Caption, openInNewTab: true);
        }
    }
}
