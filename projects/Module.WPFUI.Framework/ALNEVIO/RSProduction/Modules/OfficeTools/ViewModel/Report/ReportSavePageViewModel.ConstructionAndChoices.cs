using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using DataRepositoryShared;
using GalaSoft.MvvmLight.Command;
using Library.Reports.ViewModel.Report;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{
    /// <summary>
    /// The save page of a report: the template and filters it saves, the report view it saves
    /// into or the name of a new one, and the menu entry it can add for the saved view.
    /// </summary>
    public partial class ReportSavePageViewModel
    {
        private readonly IDataModel _model;
        private readonly object _reportTemplate;
        private readonly List<FilterViewModelBase> _filters;
        private dynamic _lastSavedView;

        public ReportSavePageViewModel(IUnityContainer container, object reportTemplate, List<FilterViewModelBase> filters, IRSProxyItem baseReportView)
            : base(container)
        {
            _model = container.Resolve<IEnvironment>().Model;
            _reportTemplate = reportTemplate;
            _filters = filters ?? new List<FilterViewModelBase>();
            SelectedPage = baseReportView;
            _lastSavedView = baseReportView;
            Users = _model.GetItems(RSEntityTypes.RSUser, true).Select(x => new UserSelect { User = x }).ToList();

            SaveExisting = new RelayCommand(SaveExistingMenuAction, () => SelectedPage != null && _reportTemplate != null);
            SaveNew = new RelayCommand(SaveNewAction);
            CreateMenuEntry = new RelayCommand(CreateMenuEntryAction);
        }

        public RelayCommand SaveExisting { get; private set; }
        public RelayCommand SaveNew { get; private set; }
        public RelayCommand CreateMenuEntry { get; private set; }

        /// <summary>The report view that the filters are saved into.</summary>
        public dynamic SelectedPage { get; set; }
        public string NewPageName { get; set; }
        public IRSProxyItem CurrentPart { get; set; }
        /// <summary>Set once a new view is saved, so a menu entry for it can be offered.</summary>
        public bool MenuSuggestions { get; set; }
        /// <summary>The menu the new entry is added under.</summary>
        public dynamic SelectedParentMenu { get; set; }
        /// <summary>Whether the new entry is shown only to the selected users.</summary>
        public bool UserLimits { get; set; }
        public List<UserSelect> Users { get; private set; }
    }
}
