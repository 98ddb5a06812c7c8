/*
 * Holds the data store's synchronization settings and its list of changes not yet saved, so a
 * diagnostics view can bind to them; both values are read from the store once, when the view model
 * is built.
 */
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using DataRepositoryShared.Syncronization;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class CommunicationDiagnosticsViewModel : ViewModelBase, ICommunicationDiagnosticsViewModel
    {
        private IUnityContainer _container;

        public RelayCommand RefreshServerCache { get; set; }

        public CommunicationDiagnosticsViewModel(IUnityContainer container, IDataStore store) : base(container)
        {
            _container = container;
            this.CurrentSettings = store.CurrentSettings;
            // Fetched only here, so later changes in the store show up only in a new instance.
            this.NotSavedChanges = store.GetCurrentChanges();
        }

        public List<ChangeBase> NotSavedChanges { get; set; }
        public SyncronizationSettings CurrentSettings { get; set; }
    }
}
