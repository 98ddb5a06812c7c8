/*
 * Presents a main-menu view model where picking a main menu item exposes its child items and a
 * selected view control. Child items are rebuilt on every read from the item's static children
 * plus, optionally, items returned by a Python expression. User actions are exposed as command
 * properties.
 */
using GalaSoft.MvvmLight.Command;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Scripting;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Utils;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public partial class OfficeToolsMainViewModel : ViewModelBase
    {
        #region Properties and Attributes

        public object ChildMenuItems
        {
            get
            {
                // ToList makes a new list, so appending script results below leaves the menu
                // item's own ChildMenus untouched.
                List<IRSProxyItem> items = ((IEnumerable<IRSProxyItem>)selectedMainMenuItem.ChildMenus).ToList();

                // The PropertyExists check comes first, so the script is read only from items that
                // have it; a null or empty script skips evaluation.
                if (TypeHelper.PropertyExists(SelectedMainMenuItem, "ChildMenuItemsScript") && !string.IsNullOrEmpty(SelectedMainMenuItem.ChildMenuItemsScript.Value))
                {
                    var pythonHost = container.Resolve<IPythonHost>();
                    // The selected item is passed as the expression's context, and each returned
                    // item is appended after the static children.
                    var menuitems = pythonHost.ExecuteExpression(SelectedMainMenuItem.ChildMenuItemsScript.Value, SelectedMainMenuItem, null);

                    foreach (var menuitem in menuitems)
                    {
                        items.Add(menuitem);
                    }

                }
                // Sorting by ToString text mixes static and script items alphabetically.
                items = items.OrderBy(x => x.ToString()).ToList();
                return items;
            }

        }
        public UserControl SelectedView
        {
            get => selectedView;
            // Raising the notification lets bindings swap in the newly chosen control.
            set
            {
                selectedView = value;
                NotifyPropertyChanged(() => SelectedView);
            }
        }


        public ObservableCollection<IRSProxyItem> MenuItems { get; }
        public ICommand MainMenuSelectionChangedCommand { get; set; }
        public ICommand SwitchViewCommand { get; set; }
        public ICommand SearchCommand { get; set; }
        public ICommand ToggleFavorite { get; set; }
        #endregion
    }
}
