/*
 * Declares the grid view model that lists proxy items with commands for create, copy, paste,
 * delete, save and details.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Framework.Collections;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel 
{
	public interface IGridViewModel : IViewModelBase
    {
		RelayCommand Connect { get; set; }
		/// <summary>
		/// Item commands take the target IRSProxyItem as their parameter; Connect, Create and Paste
		/// take none.
		/// </summary>
		RelayCommand<IRSProxyItem> Copy { get; set; }
        RelayCommand<IRSProxyItem> CopyGuidToClipboard { get; set; }
        RelayCommand Create { get; set; }
		RelayCommand<IRSProxyItem> Delete { get; set; }
		/// <summary>
		/// HasItemSelected, HasReference and HasDirtyData are read-only and can only be computed by
		/// the implementation.
		/// </summary>
		bool HasItemSelected { get; }
		bool HasReference { get; }
		bool HasDirtyData { get; }
        /// <summary>
        /// Items is a RangeObservableCollection, unlike the plain lists in the sibling view models.
        /// </summary>
        RangeObservableCollection<IRSProxyItem> Items { get; set; }
		IRSProxyItem ParentItem { get; set; }
        RSReferenceInfo ParentReference { get; set; }
		RelayCommand Paste { get; set; }
        void Refresh();
		/// <summary>
		/// Save receives a whole sequence of items in one call.
		/// </summary>
		RelayCommand<IEnumerable<IRSProxyItem>> Save { get; set; }
		IRSProxyItem SelectedItem { get; set; }
        RelayCommand<IRSProxyItem> ShowDetails { get; set; }
		/// <summary>
		/// SelectedView is write-only: setting a view ID is possible, reading it back through this
		/// interface is not.
		/// </summary>
		Guid SelectedView { set; }
		Guid BaseType { get; set; }
		String BaseTypeIcon { get; }
	}
}
