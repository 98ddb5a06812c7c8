/*
 * Declares the communication diagnostics view model: synchronisation settings, a list of unsaved
 * changes, and a command that refreshes the server cache.
 */
using System.Collections.Generic;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Framework.Data.Model;
using GalaSoft.MvvmLight.Command;
using DataRepositoryShared.Syncronization;
namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public interface ICommunicationDiagnosticsViewModel : IViewModelBase
    {
        SyncronizationSettings CurrentSettings { get; set; }
        List<ChangeBase> NotSavedChanges { get; set; }
        RelayCommand RefreshServerCache { get; set; }
    }
}
