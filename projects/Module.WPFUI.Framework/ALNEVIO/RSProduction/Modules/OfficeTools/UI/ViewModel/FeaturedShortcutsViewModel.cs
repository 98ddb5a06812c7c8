/*
 * Builds the three tile collections of a shortcut page from the environment's model, all during
 * construction. InitializeFeaturedPages looks up fixed menu items and passes each one found to
 * AddMenu, which wraps it as a top-level MenuSection. Report children come from
 * GenerateMenuSectionsFromProxyParent, which walks the menu tree recursively and lifts the
 * children of filtered-out nodes into the parent's level. Operator-tool children come from the
 * section tree and from producing units that have no section. FeaturedObjects then gathers every
 * tile's destination.
 */
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI;
using ALNEVIO.RSProduction.Framework.UI.IxnoLor;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class FeaturedShortcutsViewModel : ViewModelBase
    {
        /// <summary>
        /// Supplies model lookups and language strings; it is assigned in the constructor before
        /// InitializeFeaturedPages reads it.
        /// </summary>
        private readonly IEnvironment environment;

        /// <summary>
        /// Filled by InitializeFeaturedPages, which appends without clearing, so calling it a
        /// second time adds a second set of tiles.
        /// </summary>
        public ObservableCollection<MenuSection> ReportShortcuts { get; private set; } = new ObservableCollection<MenuSection>();
        public ObservableCollection<MenuSection> FeaturedShortcuts { get; private set; } = new ObservableCollection<MenuSection>();
        public ObservableCollection<MenuSection> OperatorToolsShortcuts { get; private set; } = new ObservableCollection<MenuSection>();

        public FeaturedShortcutsViewModel(IUnityContainer container, IEnvironment environment) : base(container)
        {
            this.environment = environment;
            // Runs after the environment field is set, because every lookup below goes through it.
            InitializeFeaturedPages();
        }

        public void InitializeFeaturedPages()
        {
            // Each fixed menu item is optional: when the model returns null, that tile is simply
            // left out.
            var reportsMenuItem = environment.Model.GetItem(RSInstances.StandardReportsMenu);

            if (reportsMenuItem != null)
            {
                // Keeps only menus that have parts, and excludes the standard reports item so it
                // cannot appear as a child of its own tile.
                List<MenuSection> reportMenus = GenerateMenuSectionsFromProxyParent(environment.Model.GetItem(RSInstances.ReportsMainMenu), true, new List<Guid>() { reportsMenuItem.ID });

                // The cast to dynamic resolves Color at runtime on whatever object the model
                // returned.
                AddMenu(ReportShortcuts,
                    reportsMenuItem.Caption,
                    IconHelper.GetRelevantIconPath(reportsMenuItem),
                    ((dynamic)reportsMenuItem).Color,
                    environment.GetLanguageString("FEATURED_REPORTS_DESCRIPTION:sv-SE|Se rapporter och analysera data|en-EN|Look at reports and analyze data", true),
                    reportsMenuItem,
                    pageType: PageType.Reports,
                    children: reportMenus);
            }

            var formsMenuItem = environment.Model.GetItem(RSInstances.FormsMenuItem);

            if (formsMenuItem != null)
            {
                AddMenu(FeaturedShortcuts,
                    formsMenuItem.Caption,
                    IconHelper.GetRelevantIconPath(formsMenuItem),
                    ((dynamic)formsMenuItem).Color,
                    environment.GetLanguageString("FEATURED_FORMS_DESCRIPTION:sv-SE|Skapa och hantera dina egna formulär|en-EN|Create and manage your own forms", true),
                    formsMenuItem);
            }

            var screensMenuItem = environment.Model.GetItem(RSInstances.ScreensMenuItem);

            if (screensMenuItem != null)
            {
                AddMenu(FeaturedShortcuts,
                    screensMenuItem.Caption,
                    IconHelper.GetRelevantIconPath(screensMenuItem),
                    ((dynamic)screensMenuItem).Color,
                    environment.GetLanguageString("FEATURED_SCREENS_DESCRIPTION:sv-SE|Visualisera din data, snabbt och enkelt|en-EN|Easily visualize your data", true),
                    screensMenuItem);
            }

            var operatorToolsMenuItem = environment.Model.GetItem(RSInstances.OperatorToolsMenuItem);
            if (operatorToolsMenuItem != null)
            {
                // The tile's Destination is null, so its content comes from these generated
                // submenus.
                List<MenuSection> operatorToolMenus = GenerateOperatorToolsSubMenus();
                // The first submenu's parameters become the tile's parameters; with an empty list
                // this is null and AddMenu leaves Parameters untouched.
                var parameters = operatorToolMenus?.FirstOrDefault()?.Parameters;
                AddMenu(OperatorToolsShortcuts,
                    operatorToolsMenuItem.Caption,
                    IconHelper.GetRelevantIconPath(operatorToolsMenuItem),
                    ((dynamic)operatorToolsMenuItem).Color,
                    environment.GetLanguageString("FEATURED_OPTOOLS_DESCRIPTION:sv-SE|Öppna samma gränssnitt som dina operatörer ser|en-EN|Open the same interface your operators use", true),
                    null,
                    PageType.Reports,
                    operatorToolMenus,
                    parameters);
            }

            // User saved Report
            List<MenuSection> userMenus = new List<MenuSection>();

            // Head menus are visited in SortingNumber order, and each one can become one group
            // under the "My reports" tile.
            foreach (var report in ((IEnumerable<dynamic>)environment.Model.GetItems(RSEntityTypes.RSMenuItem, true)).Where(x => x.IsHeadMenu).OrderBy(x => x.SortingNumber).ToList())
            {
                // Here shouldHavePart is false, so menus with parts are dropped and only pages of
                // type 11 are kept; kept descendants still surface through the hoisting in the
                // recursion.
                var subMenus = GenerateMenuSectionsFromProxyParent(report, false, new List<Guid>(), new List<int>() { 11 });
                if (subMenus.Count > 0)
                {
                    // The group has no Destination; it only carries the head menu's colour and
                    // name above its submenus.
                    MenuSection userMenu = new MenuSection
                    {
                        Color = report.Color,
                        Name = report.ToString()
                    };

                    foreach (var subMenu in subMenus)
                    {
                        userMenu.Menus.Add(subMenu);
                    }

                    userMenus.Add(userMenu);
                }
            }

            // The tile appears only when at least one head menu produced a non-empty group; it
            // uses a fixed icon path and the highlight brush.
            if (userMenus.Count > 0)
            {
                AddMenu(ReportShortcuts,
                    environment.GetLanguageString("USER_SAVED_REPORTS:sv-SE|Egna rapporter|en-EN|My reports", true),
                    "/RSPResource;component/Images/technology/line-chart-outline-badged-32.png",
                    IxnoLor.HighlightBrush,
                    environment.GetLanguageString("USER_SAVED_REPORTS_DESCRIPTION:sv-SE|Sparade rapporter och visualiseringar|en-EN|Saved reports and vizualisations", true),
                    null,
                    PageType.Reports,
                    userMenus,
                    null);
            }
        }

        /// <summary>
        /// Recursively turns a menu's children into sections. A child that fails a filter is not
        /// added itself, but its already-built children take its place. For example, with
        /// shouldHavePart true, if parent A has B (with parts) and C (no parts, whose child D has
        /// parts), the result for A is [B, D].
        /// </summary>
        private List<MenuSection> GenerateMenuSectionsFromProxyParent(dynamic parent, bool shouldHavePart, List<Guid> excludeIDs, List<int> requiredPageTypes = null)
        {
            List<MenuSection> returning = new List<MenuSection>();
            // Sorted by display name first; SortingNumber only breaks ties between equal names.
            foreach (var menu in (parent.ChildMenus as IEnumerable<dynamic>).OrderBy(x => x.ToString()).ThenBy(x => x.SortingNumber).ToList())
            {
                // Check if page type exist and is required to be shown
                bool shouldShowPageType = requiredPageTypes == null || requiredPageTypes.Count == 0 || (menu.Page != null && requiredPageTypes.Contains(menu.Page.PageType));

                // Children are built before the keep-or-drop decision so they survive in both
                // branches.
                var children = GenerateMenuSectionsFromProxyParent(menu, shouldHavePart, excludeIDs, requiredPageTypes);

                // A menu is dropped when its page type is filtered out, its ID is excluded, or its
                // part count does not match shouldHavePart.
                if (!shouldShowPageType || excludeIDs.Contains(menu.ID) || (menu.Parts.Count == 0 && shouldHavePart) || (menu.Parts.Count > 0 && !shouldHavePart))
                {
                    returning.AddRange(children);
                }
                else
                {
                    MenuSection menuSection = new MenuSection()
                    {
                        Color = menu.Color,
                        Destination = menu,
                        IconPath = IconHelper.GetRelevantIconPath(menu),
                        Name = menu.ToString()
                    };

                    foreach (var parameter in menu.Parameters)
                    {
                        menuSection.Parameters.Add(parameter.Key, parameter.Value);
                    }

                    foreach (var child in children)
                    {
                        menuSection.Menus.Add(child);
                    }

                    returning.Add(menuSection);
                }
            }

            return returning;
        }

        /// <summary>
        /// Leaf tile for one producing unit, pointing at the operator tools view model by type name
        /// and passing the unit's ID keyed by its display name.
        /// </summary>
        private MenuSection GenerateProducingUnitOperatorToolsMenu(dynamic producingUnit)
        {
            MenuSection proUnitMenu = new MenuSection()
            {
                Name = producingUnit.ToString(),
                Color = producingUnit.Color,
                Destination = "ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel.OperatorToolsViewModel",
                PageType = (int)PageType.Reports
            };

            proUnitMenu.Parameters.Add(producingUnit.ToString(), producingUnit.ID);
            return proUnitMenu;
        }

        /// <summary>
        /// Builds a section tile from its child sections and producing units, and returns null when
        /// both yield nothing, so empty branches are pruned all the way up.
        /// </summary>
        private MenuSection GenerateOperatorToolsMenuItemForSection(dynamic section)
        {
            MenuSection operatorToolsMenu = new MenuSection()
            {
                Name = section.ToString(),
                Color = section.ColorField
            };

            foreach (var childSection in section.ChildSections)
            {
                var childMenu = GenerateOperatorToolsMenuItemForSection(childSection);
                if (childMenu != null)
                {
                    operatorToolsMenu.Menus.Add(childMenu);
                }
            }

            // Only a section that directly holds producing units gets a destination of its own;
            // sections with only child sections stay as plain groups.
            if (section.ProducingUnits.Count > 0)
            {
                operatorToolsMenu.Destination = "ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel.OperatorToolsViewModel";
                operatorToolsMenu.PageType = (int)PageType.Reports;

                foreach (var proUnit in section.ProducingUnits)
                {
                    MenuSection proUnitMenu = GenerateProducingUnitOperatorToolsMenu(proUnit);
                    operatorToolsMenu.Menus.Add(proUnitMenu);

                    // The section gathers every unit's ID. If two units share a display name, only
                    // the first ID is kept here, although each unit tile keeps its own.
                    foreach (var param in proUnitMenu.Parameters)
                    {
                        if (!operatorToolsMenu.Parameters.ContainsKey(param.Key))
                        {
                            operatorToolsMenu.Parameters.Add(param.Key, param.Value);
                        }
                    }
                }
            }

            // Returning null lets the callers skip the section rather than add an empty group.
            if (operatorToolsMenu.Menus.Count == 0)
            {
                return null;
            }

            return operatorToolsMenu;
        }

        private List<MenuSection> GenerateOperatorToolsSubMenus()
        {
            List<MenuSection> toolsMenu = new List<MenuSection>();

            // Starts only from root sections; deeper sections are reached through ChildSections in
            // the recursion.
            foreach (var section in environment.Model.GetItems(RSEntityTypes.RSSection, true).Where(x => ((dynamic)x).ParentSection == null))
            {
                var sectionMenu = GenerateOperatorToolsMenuItemForSection(section);
                if (sectionMenu != null)
                {
                    toolsMenu.Add(sectionMenu);
                }
            }

            // Producing units without a section are added after all the section tiles, each as a
            // separate leaf.
            foreach (var element in environment.Model.GetItems(RSEntityTypes.RSProducingUnit, true).Where(x => ((dynamic)x).Section == null))
            {
                toolsMenu.Add(GenerateProducingUnitOperatorToolsMenu(element));
            }

            return toolsMenu;
        }

        /// <summary>
        /// Shared factory for top-level tiles. Children are appended only when the list is
        /// non-empty, and a non-empty parameters dictionary replaces Parameters outright; otherwise
        /// Parameters stays as MenuSection set it up.
        /// </summary>
        private void AddMenu(ObservableCollection<MenuSection> collection, string name, string iconPath, dynamic color, string description, dynamic proxyItem, PageType pageType = PageType.Reports, List<MenuSection> children = null, Dictionary<string, object> parameters = null)
        {
            var shortcut = new MenuSection
            {
                IconPath = iconPath,
                Name = name,
                Description = description,
                Color = color,
                Destination = proxyItem,
                PageType = (int)pageType
            };

            if (children != null && children.Count > 0)
            {
                shortcut.Menus.AddRange(children);
            }

            if (parameters != null && parameters.Count > 0)
            {
                shortcut.Parameters = parameters;
            }

            collection.Add(shortcut);
        }

        /// <summary>
        /// Returns destinations in the order featured, reports, operator tools. The operator-tools
        /// and "My reports" tiles were given a null proxy item, so the list can hold nulls.
        /// </summary>
        public List<object> FeaturedObjects()
        {
            List<dynamic> returning = FeaturedShortcuts.Select(x => x.Destination).ToList();
            returning.AddRange(ReportShortcuts.Select(x => x.Destination).ToList());
            returning.AddRange(OperatorToolsShortcuts.Select(x => x.Destination).ToList());
            return returning;
        }
    }
}
