/*
 * Declares the details view model used to edit an item and its parts.
 */
using System;
using System.Collections.ObjectModel;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public interface IDetailsViewModel : IViewModelBase 
    {
        /// <summary>
        /// Caption, References and Items have getters only; callers change Items by modifying the
        /// collection, not by replacing it.
        /// </summary>
        String Caption { get; }
        /// <summary>
        /// Close, Save and SaveAndClose are plain RelayCommands without a parameter.
        /// </summary>
        RelayCommand Close { get; set; }
        RelayCommand Save { get; set; }
        RelayCommand SaveAndClose { get; set; }
        ObservableCollection<IViewModelBase> References { get; }
        IRSProxyItem CurrentPart { get; set; }
        IRSProxyItem CurrentItem { get; set; }
        ObservableCollection<IRSProxyItem> Items { get; }

        /// <summary>
        /// Settable flag named NewItem, alongside CurrentItem and CurrentPart.
        /// </summary>
        Boolean NewItem { get; set; }
        
    }
}
