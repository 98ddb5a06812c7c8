/*
 * Declares a view model that holds the URL of an external page as a settable string.
 */
using System;
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public interface IExternalPageViewModel : IViewModelBase
    {
        String ExternalPageURL { get; set; }
    }
}
