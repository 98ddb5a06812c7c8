/*
 * Declares the parts manager view model, which pairs parts, types and instances with WPF check
 * boxes and tree items.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public interface IPartsManagerViewModel : IViewModelBase
    {
        /// <summary>
        /// The check boxes and tree items are WPF controls, so this view model holds UI elements
        /// directly.
        /// </summary>
        List<CheckBox> AllCheckBoxes { get; set; }
        List<IRSProxyItem> AllCheckedEntities { get; set; }
        List<IRSProxyItem> AvailableParts { get; set; }
        String ConnectedEntitiesDesc { get; set; }
        List<IRSProxyItem> Instances { get; set; }
        Boolean NewItem { get; set; }
        List<IRSProxyItem> SelectedInstances { get; set; }
        IRSProxyItem SelectedPart { get; set; }
        IRSProxyItem SelectedType { get; set; }
        List<TreeViewItem> TreeItems { get; set; }
        /// <summary>
        /// Types is read-only, unlike the other lists here.
        /// </summary>
        List<IRSProxyItem> Types { get; }
        /// <summary>
        /// Returns a list of TreeViewItem, the same type as TreeItems.
        /// </summary>
        List<TreeViewItem> PopulateTreeItemsWithTypes();
    }
}
