/*
 * Holds the state of a report editing view: three settable commands, the current part and item, a
 * flag for a new item, and two observable collections that the constructor creates empty.
 */
using System.Collections.ObjectModel;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Generic;
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{
    /// <summary>
    /// The report editor as a details view: the report template being edited and its commands.
    /// </summary>
    public partial class ReportEditorViewModel : DiagramEditorViewModelBase, IDetailsViewModel
    {
        public ReportEditorViewModel(IUnityContainer container)
            : base(container)
        {
            // Both collections are created here and their setters are private, so bindings can
            // rely on the same non-null instances and callers change only their contents.
            References = new ObservableCollection<IViewModelBase>();
            Items = new ObservableCollection<IRSProxyItem>();
        }

        /// <summary>
        /// The constructor assigns none of the three commands, so they stay null until something
        /// sets them.
        /// </summary>
        public RelayCommand Close { get; set; }
        public RelayCommand Save { get; set; }
        public RelayCommand SaveAndClose { get; set; }
        public ObservableCollection<IViewModelBase> References { get; private set; }
        public IRSProxyItem CurrentPart { get; set; }
        public IRSProxyItem CurrentItem { get; set; }
        public ObservableCollection<IRSProxyItem> Items { get; private set; }
        public bool NewItem { get; set; }
    }
}
