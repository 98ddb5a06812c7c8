/*
 * A settings screen: when woken it refreshes the producing-unit configuration, loads all setting
 * menus and fills two category lists from the current menu, one for normal and one for advanced
 * settings. Categories and items are narrowed by the product feature handler and by the current
 * user's groups. Setting FilterString rebuilds both lists from every loaded setting menu, so
 * WakingUp must run first because only it assigns settingMenues. Commands from the view open a
 * multi-reference selector, open a page, and add or remove setting overrides; GoingToSleep puts
 * non-link page items in the normal list to sleep.
 */
using CefSharp;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Xml.Serialization;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Infrastructure.License;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel;
using ALNEVIO.RSProduction.Utils;
using Microsoft.Practices.Unity;
using Telerik.Windows.Controls;
using ALNEVIO.RSProduction.Modules.OfficeTools.Settings;
using ALNEVIO.RSProduction.Framework.Data.Model;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel
{
    /// <summary>
    /// View model behind the settings view; it owns the category collections bound by the view and
    /// the commands acting on their items.
    /// </summary>
    public class GeneratedSettingsViewModel : ALNEVIO.RSProduction.Framework.UI.ViewModel.ViewModelBase
    {
        #region Constructors

        /// <summary>
        /// Commands take dynamic arguments, so NavigateToPage, AddOverride and RemoveOverride are
        /// bound at run time and throw if the view passes an object of another type.
        /// </summary>
        public GeneratedSettingsViewModel(IUnityContainer container, IWindowController windowController, ALNEVIO.RSProduction.Framework.UI.Model.IEnvironment environment)
            : base(container)
        {
            this.container = container;
            this.windowController = windowController;
            this.environment = environment;
            this.NavigateCommand = new RelayCommand<dynamic>(x => NavigateToPage(x));
            this.AddOverrideCommand = new RelayCommand<dynamic>(x => AddOverride(x));
            this.RemoveOverrideCommand = new RelayCommand<dynamic>(x => RemoveOverride(x));
            this.AdvancedSettingViewCommand = new RelayCommand(() => AdvancedSettingView());
            this.ManyReferenceSelectorCommand = new RelayCommand<dynamic>(x => ManyReferenceSelectorPopup(x));
        }
        #endregion

        #region Popup Handling Wakeup, ManyReferenceSelector
        /// <summary>
        /// Candidates are all items of the setting's value type; the chosen list is written back to
        /// item.Value only when the selector returns it.
        /// </summary>
        public void ManyReferenceSelectorPopup(dynamic item)
        {
            var vm = container.Resolve<InstanceSelectorViewModel>();
            var model = environment.Model;
            dynamic col = model.GetItems((Guid)item.SettingProxyItem.SettingValueType.ID, true);
            // When a filter script is set, it is run with the item and the full candidate
            // collection, and its result replaces the candidates.
            if (!String.IsNullOrWhiteSpace(item.SettingProxyItem.ReferenceFilterScript.ToString()))
            {
                col = item.SettingProxyItem.Python.ExecuteExpression(item.SettingProxyItem.ReferenceFilterScript.ToString(), item, col);
            }
            Action<object> complete = obj =>
            {
                // Any result that is not a List<object>, including null, leaves item.Value
                // unchanged.
                List<object> cmd = obj as List<object>;
                if (cmd != null)
                {
                    item.Value = cmd;
                }
            };



            // If item.Value is not an IEnumerable<object>, the as cast gives null and nothing is
            // preselected.
            vm.Initialize(
                selectionComplete: complete,
                multiSelectionEnabled: true,
                availableEntities: col,
                preselectedEntities: item.Value as IEnumerable<object>,
                configureAttribute: item.SettingProxyItem.ManyReferenceEditField.ToString()
            );

            // The popup uses the item caption as its title and a size of 1024 by 768.
            windowController.ShowViewPopup(
                vm,
                true,
                item.Caption,
                null,
                null,
                null,
                1024,
                768
            );
        }


        /// <summary>
        /// Opens the page linked to a page setting's menu, passing each menu parameter's default
        /// value under its name.
        /// </summary>
        public void NavigateToPage(PageSettingItem parameter)
        {
            var proxyitem = ((dynamic)parameter.ProxyItem).Menu;

            var parameters = new Dictionary<string, Object>();
            // Dictionary.Add throws ArgumentException if two parameters share a name.
            foreach (var x in proxyitem.Parameters)
            {
                parameters.Add(x.Name, x.DefaultValue);
            }
            var vm = windowController.LoadPageViewModel(null, proxyitem.Page, parameters);
            // The loaded view model is woken before it is shown so it can prepare its state.
            vm.Wakeup();
            windowController.ShowViewPopup(vm, false, parameter.Caption, openInNewTab: true);
        }

        /// <summary>
        /// New overrides start with EditActive set and are appended to the setting's Overrides.
        /// </summary>
        public void AddOverride(SettingItem parameter)
        {
            var newitem = new SettingOverride(null, null, parameter);
            newitem.EditActive = true;
            parameter.Overrides.Add(newitem);
            // Raised by hand so bindings on HasOverrides re-read after the collection grows.
            parameter.NotifyPropertyChanged("HasOverrides");
        }

        /// <summary>
        /// The parent's Value is read before the override is removed and assigned back afterwards,
        /// then UpdateValue recomputes it from the remaining overrides.
        /// </summary>
        public void RemoveOverride(SettingOverride parameter)
        {
            object current = parameter.ParentSettingItem.Value;
            parameter.ParentSettingItem.Overrides.Remove(parameter);
            parameter.ParentSettingItem.Value = current;
            parameter.ParentSettingItem.UpdateValue();
        }



        /// <summary>
        /// Runs on each activation and rebuilds the view from scratch.
        /// </summary>
        protected override void WakingUp()
        {
            // update ProducingUnit-Configuration
            foreach (dynamic pu in environment.Model.GetItems(RSEntityTypes.RSProducingUnit, true))
            {
                // Each producing unit is updated on its own; a failure is logged and the loop
                // continues with the next unit.
                try
                {
                    pu.UpdateProducingUnitConfiguration();
                }
                catch (Exception ex)
                {
                    environment.Log.UnhandledException(ex, "Update producingunit configuration for settingsview");
                }
            }


            // Build the settings view
            settingMenues = environment.Model.GetItems(RSEntityTypes.SettingMenu, true);
            // Both lists are cleared first because UpdateSettingCategoryItems only appends with
            // AddRange.
            SettingCategoryItems.Clear();
            SettingCategoryItemsAdvanced.Clear();
            // Only the categories of this view's menu are shown here, unlike the FilterString
            // setter, which walks all menus.
            this.UpdateSettingCategoryItems(base.MenuItem.SettingCategories);
        }
        #endregion

        #region user properties

        /// <summary>
        /// Each assignment clears both lists and rebuilds them from every setting menu, so a search
        /// covers all menus, even when the text is shorter than three characters.
        /// </summary>
        public string FilterString
        {
            get
            {
                return filterString;
            }
            set
            {
                filterString = value;
                SettingCategoryItems.Clear();
                SettingCategoryItemsAdvanced.Clear();
                // Build the settings view
                foreach (dynamic settings in settingMenues)
                {
                    this.UpdateSettingCategoryItems(settings.SettingCategories);
                }
            }
        }
        #endregion

        #region Update setting item view
        /// <summary>
        /// For each feature-enabled category it gathers normal and advanced items sorted by
        /// SettingNumber, drops categories left empty, then appends the categories sorted by their
        /// own SettingNumber.
        /// </summary>
        private void UpdateSettingCategoryItems(dynamic settingCategoriesProxy)
        {
            var tmp = new List<SettingCategoryItem>();
            var tmpAdvanced = new List<SettingCategoryItem>();
            foreach (var settingCategory in environment.ProductFeatureHandler.Filter(settingCategoriesProxy))
            {
                var settingItemList = new List<object>();
                var settingItemListAdvanced = new List<object>();

                this.UpdateSettingItems(settingCategory, settingItemList, settingItemListAdvanced);
                // SettingCategory is visible
                var newcat = new SettingCategoryItem(settingCategory, settingItemList.OrderBy(x => ((dynamic)x).ProxyItem.SettingNumber).ToList());
                // SettingCategory with no settings?
                if (newcat.SettingItems.Count > 0)
                {
                    tmp.Add(newcat);
                }
                var newcatAdvanced = new SettingCategoryItem(settingCategory, settingItemListAdvanced.OrderBy(x => ((dynamic)x).ProxyItem.SettingNumber).ToList());
                // SettingCategory with no settings?
                if (newcatAdvanced.SettingItems.Count > 0)
                {
                    tmpAdvanced.Add(newcatAdvanced);
                }
            }
            SettingCategoryItems.AddRange(tmp.OrderBy(x => ((dynamic)x.ProxyItem).SettingNumber));
            SettingCategoryItemsAdvanced.AddRange(tmpAdvanced.OrderBy(x => ((dynamic)x.ProxyItem).SettingNumber));

            // SetAdvancedViewButton depends on the advanced list's count, so its change is raised
            // after the rebuild.
            NotifyPropertyChanged("SetAdvancedViewButton");
            NotifyPropertyChangedGUI("SettingCategoryItems");
            NotifyPropertyChangedGUI("SettingCategoryItemsAdvanced");
        }
        /// <summary>
        /// Case-insensitive substring match against the item caption, then the category caption,
        /// then the menu caption; for example "temp" matches an item captioned "Temperature limit".
        /// </summary>
        bool Filter(dynamic item)
        {
            if (item.Caption.ToString().ToLower().Contains(FilterString.ToLower())){
                return true;
            } else if (item.SettingCategory.Caption.ToString().ToLower().Contains(FilterString.ToLower())){
                return true;
            } else if (item.SettingCategory.SettingMenuItem.Caption.ToString().ToLower().Contains(FilterString.ToLower()))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Fills the two lists passed in for one category, after checking user groups and the
        /// search text.
        /// </summary>
        private void UpdateSettingItems(dynamic settingCategoryProxy, List<object> settingItemList, List<object> settingItemListAdvanced)
        {
            // get usergroups of the setting menu
            var settingCategoryUserGroups = ((RSReferenceCollectionBase)settingCategoryProxy.SettingMenuItem.UserGroups).ToList();
            // empty intersection calculation, user group not found
            if (settingCategoryUserGroups.Intersect((RSReferenceCollectionBase)environment.CurrentUser.Groups).Count() == 0) return;

            foreach (var item in environment.ProductFeatureHandler.Filter(settingCategoryProxy.SettingItems))
            {
                // Show only items without usergroups or which have at least one usergroup in common with the user
                if (!(item.AllowedUserGroups.Count == 0 || ((RSReferenceCollectionBase)item.AllowedUserGroups).ToList().Intersect((RSReferenceCollectionBase)environment.CurrentUser.Groups).Count() > 0))
                {
                    continue;
                }

                // NOTE: Filtering the SettingItems will be done in Filter()
                bool useFilter = (FilterString.Length < 3);

                if (useFilter || Filter(item))
                {
                    var instance = CreateSettingItem(item, windowController);
                    var visible = instance.ProxyItem.Advanced;
                    // Advanced items go to the advanced list only while no search is active;
                    // during a search every match goes to the normal list.
                    if (visible && FilterString.Length < 3)
                    {
                        settingItemListAdvanced.Add(instance);
                    }
                    else
                    {
                        settingItemList.Add(instance);
                    }
                }
            }
        }
        /// <summary>
        /// Proxies that have a SettingValueType property become value settings; all others become
        /// page settings.
        /// </summary>
        static object CreateSettingItem(dynamic settingItemProxy, IWindowController windowController)
        {
            if (TypeHelper.PropertyExist(settingItemProxy, "SettingValueType"))
            {
                return new SettingItem(settingItemProxy);
            }
            else
            {
                return new PageSettingItem(settingItemProxy, windowController);
            }
        }
        #endregion

        #region release property change listeners
        /// <summary>
        /// Only non-link page items in SettingCategoryItems are put to sleep; items in
        /// SettingCategoryItemsAdvanced are not visited.
        /// </summary>
        protected override void GoingToSleep()
        {
            // Remove all property changed listeners
            foreach (var category in this.SettingCategoryItems)
            {
                foreach (var setting in category.SettingItems)
                {
                    if (setting is PageSettingItem)
                    {
                        if (!((PageSettingItem)setting).IsLink)
                        {
                            ((PageSettingItem)setting).Sleep();
                        }
                    }
                }
            }
        }
        #endregion
        #region Commands & Properties
        /// <summary>
        /// True when at least one advanced category exists after the last rebuild.
        /// </summary>
        public bool SetAdvancedViewButton
        {
            get
            {
                if (SettingCategoryItemsAdvanced.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }

        public RelayCommand AdvancedSettingViewCommand { get; set; }

        // AdvancedSettingView: toggle the setting category view
        public bool setAdvancedView;

        public bool SetAdvancedView
        {
            get
            {
                return setAdvancedView;
            }
        }

        /// <summary>
        /// Flips setAdvancedView and raises change notifications so the view switches between the
        /// normal and advanced lists.
        /// </summary>
        void AdvancedSettingView()
        {
            if (SetAdvancedView)
            {
                setAdvancedView = false;
            }
            else
            {
                setAdvancedView = true;
            }
            NotifyPropertyChanged("AdvancedSettingView");
            NotifyPropertyChanged("SetAdvancedView");
        }

        public ObservableCollection<SettingCategoryItem> SettingCategoryItems { get; set; } = new ObservableCollection<SettingCategoryItem>();
        public ObservableCollection<SettingCategoryItem> SettingCategoryItemsAdvanced { get; set; } = new ObservableCollection<SettingCategoryItem>();
        public ICommand AddOverrideCommand { get; set; }
        public ICommand RemoveOverrideCommand { get; set; }
        public ICommand NavigateCommand { get; set; }
        public ICommand ManyReferenceSelectorCommand { get; set; }

        #endregion
        #region Private members
        private IUnityContainer container;
        private IWindowController windowController;
        private ALNEVIO.RSProduction.Framework.UI.Model.IEnvironment environment;

        IList<IRSProxyItem> settingMenues;
        /// <summary>
        /// Starts empty so FilterString.Length is valid before any input and the first build runs
        /// unfiltered.
        /// </summary>
        private string filterString = "";
        #endregion
    }
}
