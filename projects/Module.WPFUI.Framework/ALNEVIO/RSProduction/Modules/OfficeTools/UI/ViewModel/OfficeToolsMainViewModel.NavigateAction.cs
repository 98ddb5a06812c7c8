/*
 * Resolves a navigation message into a view model and shows it, either in a popup or by switching
 * the main view. A destination may be a proxy item for a page or menu item, a ready view model, or
 * a Guid that is fetched from the model and then handled again by a recursive call. Proxy
 * destinations are added to history and set the header caption before a page menu item is built
 * and handed to the view model service. Laptime messages are kept and hook a stamping callback
 * onto the report or the view's Loaded event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using System.Windows;
using ALNEVIO.RSProduction.Framework.UI.Model;
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.Infrastructure.Messages;
using ALNEVIO.RSProduction.Framework.Data.Model;
using DataRepositoryShared;
using GalaSoft.MvvmLight.Messaging;
using Prism.Regions;
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;




namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public partial class OfficeToolsMainViewModel: ViewModelBase
    {
        #region NavigateAction

        private void NavigateAction(NavigateMessage msg)
        {
            IViewModelBase navigateTargetViewModel = null;

            if (msg.Destination is IRSProxyItem)
            {
                // This first check uses BaseTypeID, so both pages and menu items pass; isPage is
                // reassigned below from EntityTypeID to tell plain and localized pages from menu
                // items.
                var isPage = msg.Destination.BaseTypeID == RSEntityTypes.RSPage;

                //only pages and menu items can be navigated to
                if (isPage || msg.Destination.BaseTypeID == RSEntityTypes.RSMenuItem)
                {
                    //add to history
                    environment.AddToHistory(msg.Destination);

                    //update header label
                    SetMainPageLabel(msg.Destination.Caption);

                    isPage = msg.Destination.EntityTypeID == RSEntityTypes.RSPage || msg.Destination.EntityTypeID == RSEntityTypes.RSLocalizedPage;

                    //a menu item points to its page
                    var destinatationPage = (isPage || msg.Destination.EntityTypeID == RSEntityTypes.RSCustomPage) ? msg.Destination : msg.Destination.Page;

                    // A menu item without a page ends navigation here, after history and the
                    // header label have already been updated.
                    if (destinatationPage == null)
                    {
                        return;
                    }

                    var pageMenuItem = new PageMenuItem();
                    pageMenuItem.URL = destinatationPage.URL;
                    pageMenuItem.ViewType = (PageType)destinatationPage.PageType;
                    pageMenuItem.ViewContent = destinatationPage.ViewContent;
                    pageMenuItem.ID = destinatationPage.ID;

                    pageMenuItem.Parameters = null;
                    // Parameters on the message take precedence over the page's stored ones, which
                    // are keyed by their Name; Add throws if two stored parameters share a name.
                    if (msg.Parameters != null)
                    {
                        pageMenuItem.Parameters = msg.Parameters;
                    }
                    else
                    {
                        if (destinatationPage.Parameters != null)
                        {
                            pageMenuItem.Parameters = new Dictionary<string, object>();
                            foreach (var parameter in destinatationPage.Parameters)
                            {
                                pageMenuItem.Parameters.Add(parameter.Name, parameter);
                            }
                        }
                        else
                        {
                            // With no parameters on either the message or the page, an empty
                            // dictionary is passed on rather than null.
                            pageMenuItem.Parameters = new Dictionary<string, object>();
                        }
                    }

                    navigateTargetViewModel = viewModelService.GetViewModelFromPage(pageMenuItem, null, true, true, pageMenuItem.Parameters);
                }
            }
            else if (msg.Destination is IViewModelBase)
            {
                navigateTargetViewModel = msg.Destination;
            }
            else if (msg.Destination is Guid)
            {
                //get the item from the server
                var itm = environment.Model.GetItem(Guid.Empty, msg.Destination);
                // The fetched item replaces the Guid and the message is handled again; if the item
                // is null or of none of the handled kinds, that call navigates nowhere.
                msg.Destination = itm;
                this.NavigateAction(msg);
                return;
            }

            //handle the laptimemessage
            if (msg is ALNEVIO.RSProduction.Framework.UI.UIHelpers.LaptimeNavigateMessage && navigateTargetViewModel != null)
            {
                // Kept in a field so StampLaptime, run later from the callbacks below, can read
                // it.
                currentLaptimeMessage = msg as ALNEVIO.RSProduction.Framework.UI.UIHelpers.LaptimeNavigateMessage;

                //Report? it should be the report viewmodel not the view because of navigation order.
                if (navigateTargetViewModel is GridReportViewModel)
                {
                    (navigateTargetViewModel as GridReportViewModel).ReportExecuted = (x) =>
                    {
                        // For reports the laptime is stamped once the report has executed, not
                        // when its view loads.
                        StampLaptime(null, null);
                    };
                }
                else
                {
                    ((UserControl)navigateTargetViewModel.View).Loaded += this.StampLaptime;
                }
            }

            // Destinations of other kinds, or pages the service could not resolve, leave this null
            // and nothing is opened.
            if (navigateTargetViewModel != null)
            {
                if (msg.Popup)
                {
                    //Open the view model inside popup window
                    OpenInPopup(navigateTargetViewModel, msg.PopupName, null);
                }
                else
                {
                    //Do the MVVM like navigation
                    SwitchView(navigateTargetViewModel);
                }
            }

        }


        #endregion
    }
}
