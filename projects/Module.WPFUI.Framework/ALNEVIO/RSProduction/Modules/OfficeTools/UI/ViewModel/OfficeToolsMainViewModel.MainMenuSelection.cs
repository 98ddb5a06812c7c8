/*
 * Turns a main-menu selection into a page to open. Anything that is not a menu item is ignored;
 * head menus also update the menu label. For items with a page, the item is recorded in
 * environment history, a PageMenuItem is built and handed to OpenPage. The page's parameters and
 * the menu item's own parameters are merged into one dictionary keyed by name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;

using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.Converters;
using DataRepositoryShared;

using Microsoft.Win32;

using System.Windows;

using ALNEVIO.RSProduction.Utils;
using System.Runtime.InteropServices;

using System.Windows.Markup;
using System.Windows.Controls;
using DataRepositoryShared.Data;


namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{    
    public partial class OfficeToolsMainViewModel : ViewModelBase
    {
        public void MainMenuSelectionChangedAction(IRSProxyItem parameters)
        {
            // A null argument fails here on BaseTypeID, and non-menu items return with no effect.
            if (parameters.BaseTypeID == RSEntityTypes.RSMenuItem)
            {
                // Members are bound at run time from here on, so a missing member throws instead
                // of failing to compile.
                dynamic menuItem = parameters;

                if (menuItem.IsHeadMenu)
                {
                    MenuLabel = PrefixStringLanguageConverter.Convert(menuItem.Name.ToString(), "MENU");
                    // A blank label of a single space is set only when the head menu has a page
                    // with view content and also a URL.
                    if (menuItem.Page != null && !string.IsNullOrEmpty(menuItem.Page.ViewContent.Value) && !string.IsNullOrEmpty(menuItem.URL))
                    {
                        SetMainPageLabel(" ");
                    }
                }
                if (menuItem.Page != null)
                {
                    // History is recorded before the page item is built, so the entry is added
                    // even if a later step throws.
                    environment.AddToHistory(menuItem);

                    PageMenuItem item;
                    // Pages of this fixed entity type open as XAML, take the entity type ID as
                    // their URL and get the selected view setting as their first parameter.
                    if (menuItem.Page.EntityTypeID == new Guid("c641e21d-888c-4bc1-858e-bb108912c393"))
                    {
                        item = new PageMenuItem
                        {
                            MenuID = menuItem.ID,
                            URL = menuItem.Page.EntityType.ID.ToString(),
                            ViewType = PageType.XAML,
                            ViewContent = menuItem.Page.ViewContent,
                            ID = menuItem.Page.ID,
                            Parameters = new Dictionary<string, object>(),
                        };

                        item.Parameters.Add("SelectedViewSetting", menuItem.Page.SelectedViewSetting.ID);

                        if (menuItem.Page.Parameters != null)
                        {
                            foreach (var pageParameter in menuItem.Page.Parameters)
                            {
                                // Dictionary.Add throws on a repeated name, so a page parameter
                                // named SelectedViewSetting stops the page from opening.
                                item.Parameters.Add(pageParameter.Name, pageParameter);
                            }
                        }
                        
                        // Menu item parameters are added after page parameters, so a name already
                        // used by a page parameter throws. PropertyExists guards the dynamic
                        // access for items without that member.
                        if (TypeHelper.PropertyExists(menuItem, "Parameters") && menuItem.Parameters != null)
                        {
                            foreach (var item2 in menuItem.Parameters)
                            {
                                item.Parameters.Add(item2.Name, item2);
                            }
                        }
                    }
                    else
                    {
                        // Other pages take their URL and view type straight from the page record.
                        item = new PageMenuItem
                        {
                            MenuID = menuItem.ID,
                            URL = menuItem.Page.URL,
                            ViewType = (PageType)menuItem.Page.PageType,
                            ViewContent = menuItem.Page.ViewContent,
                            ID = menuItem.Page.ID,
                            Parameters = new Dictionary<string, object>()
                        };

                        if (menuItem.Page.Parameters != null)
                        {
                            foreach (var pageParameter in menuItem.Page.Parameters)
                            {
                                item.Parameters.Add(pageParameter.Name, pageParameter);
                            }
                        }
                        
                        if (TypeHelper.PropertyExists(menuItem, "Parameters") && menuItem.Parameters != null)
                        {
                            foreach (var item2 in menuItem.Parameters)
                            {
                                item.Parameters.Add(item2.Name, item2);
                            }
                        }
                    }

                    // The title uses the same MENU-prefixed conversion as the head menu label.
                    item.Title = PrefixStringLanguageConverter.Convert(menuItem.Name.ToString(), "MENU");
                    OpenPage(item);
                }
            }
        }
    }
}
