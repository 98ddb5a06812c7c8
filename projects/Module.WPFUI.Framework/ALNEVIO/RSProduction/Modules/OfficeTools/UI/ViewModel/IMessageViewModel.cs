/*
 * Declares the message view model: a list of proxy items, the selected one, and commands to
 * create, delete, forward, reply to and show messages.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public interface IMessageViewModel : IViewModelBase
    {
        /// <summary>
        /// Create takes no parameter; every other command receives the target IRSProxyItem.
        /// </summary>
        RelayCommand Create { get; set; }

        RelayCommand<IRSProxyItem> Delete { get; set; }

        RelayCommand<IRSProxyItem> Forward { get; set; }

        /// <summary>
        /// HasItemSelected is read-only, while SelectedItem is settable.
        /// </summary>
        Boolean HasItemSelected { get; }

        List<IRSProxyItem> Items { get; set; }

        RelayCommand<IRSProxyItem> Reply { get; set; }

        IRSProxyItem SelectedItem { get; set; }

        RelayCommand<IRSProxyItem> ShowDetails { get; set; }
    }
}
