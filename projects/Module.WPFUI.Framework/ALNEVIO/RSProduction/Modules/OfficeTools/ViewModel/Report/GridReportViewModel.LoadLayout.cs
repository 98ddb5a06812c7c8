/*
 * Turns a saved report item into a displayed grid and creates a copy of the current report with
 * its own page and menu entry. LoadReportTemplate stores the item's layout settings string, builds
 * its filters and sets the background. LoadLayout then uses that string and the filter collection
 * to build either the designed layout or a plain grid, and sets up the print state for each.
 * SavePageAs builds a new report view, a page pointing at it and a menu item for the current user,
 * then opens the menu editor popup on that item.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using DataRepositoryShared;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Layout;
using Library.DataProxy;
using Library.Reports.ViewModel.Report;
using Microsoft.Practices.Unity;
using Newtonsoft.Json;
using UnityResolver = Unity.Resolution.ParameterOverride;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{
    public partial class GridReportViewModel : ViewModelBase, IGridReportViewModel
    {
        #region public methods

        public void SavePageAs()
        {
            // create new page param
            newReport = _environment.Model.CreateNew(RSEntityTypes.RSReportView);

            ((dynamic) newReport).Name = _environment.GetLanguageString("COPY_OF", true) + " " + GetMenuTemplate(GetSaveFilters());

            dynamic rsPage = _environment.Model.CreateNew(RSEntityTypes.RSPage);

            rsPage.PageType = 11;
            // The page is linked to the new report only through this URL, which holds the report's
            // ID as text.
            rsPage.URL = newReport.ID.ToString();

            // add menu item
            dynamic menu = _environment.Model.CreateNew(RSEntityTypes.RSMenuItem);

            menu.Page = rsPage;
            menu.Users.Add(_environment.CurrentUser);
            menu.CreatedBy = _environment.CurrentUser;
            menu.LastVisited = DateTime.Now;
            menu.Name = newReport.Caption;

            // The menu is kept in the newMenu field next to newReport; the popup receives it as
            // the "menu" parameter and returns through EditMenuCallbackNew.
            newMenu = menu;
            _windowController.ShowViewPopup(_container.Resolve<EditMenuItemViewModel>(new UnityResolver("menu", newMenu),
                new UnityResolver("createMenu", true)), true, newMenu.Caption, EditMenuCallbackNew, width: 798,
                height: 598, resizable: true);
        }

        #endregion

        #region private methods

        private void LoadReportTemplate(dynamic reportItem)
        {
            // LoadLayout builds the designed layout only when this string is non-empty, so this
            // call has to run before it.
            _layoutSettingsString = (string) reportItem.Settings;

            BuildFilters(reportItem);

            BackgroundColor = new SolidColorBrush(reportItem.BackgroundColor);
        }

        /// <summary>
        /// This attribute lets the catch block below also receive corrupted-state exceptions such
        /// as access violations, which are then logged like any other error.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private void LoadLayout()
        {
            try
            {
                // With a null or empty filter collection nothing is built and no property
                // notifications are raised.
                if (_filters != null && _filters.Count > 0)
                {
                    if (!string.IsNullOrEmpty(_layoutSettingsString))
                    {
                        Layout = GridLayoutViewModel.BuildView(_layoutSettingsString, _filters, _container);

                        GridView = new Grid();

                        GridView.Children.Add(Layout.BuiltCellContent);

                        if (Layout.AbsoluteHeight)
                        {
                            // Setting min and max to the same value fixes the grid at exactly that
                            // height; width is handled the same way below.
                            GridView.MaxHeight = Layout.AbsoluteHeightValue;
                            GridView.MinHeight = Layout.AbsoluteHeightValue;
                        }

                        if (Layout.AbsoluteWidth)
                        {
                            GridView.MaxWidth = Layout.AbsoluteWidthValue;
                            GridView.MinWidth = Layout.AbsoluteWidthValue;
                        }

                        // A designed layout can supply several printable parts, unlike the plain
                        // grid branch.
                        localPrintObjects = Layout.GetPrintableOjects();

                        HasLayout = true;

                        NotifyPropertyChangedGUI(() => HasLayout);
                        NotifyPropertyChangedGUI(() => GridView);

                        GridView.UpdateLayout();
                    }
                    else
                    {
                        // Without saved settings a plain grid is built, and that grid becomes the
                        // only printable object.
                        BuildGridView();

                        DumbPrint = true;
                        HasLayout = false;
                        MultiPrint = false;
                        SinglePrintableObject = GridView;

                        NotifyPropertyChangedGUI(() => HasLayout);
                    }

                    // This runs after either branch, so the view always gets the print settings
                    // that branch chose.
                    NotifyPrintProperties();
                }
            }
            catch (Exception ex)
            {
                _log.Error("Error loading layout", ex, "LoadLayout");
            }
        }

        #endregion
    }
}
