/*
 * Lets the user pick a report print job collection and prints it on a background task while
 * showing progress. WakingUp loads every RSReportPrintJobCollection item from the data model,
 * keeps those with at least one report, sorts them by caption and creates an empty Reports
 * collection. OpenSelectedPrintJobCollectionCommand runs OpenPrintJobCollection, which marks the
 * view busy, records how many reports the selection holds and hands the selection and the
 * RenderView grid to the PrintingService resolved from the container. The service's progress and
 * completion callbacks are pushed through the dispatcher helper, where they update ReportsLoaded
 * and ReportsLoadedProgress or, at the end, drop the grid, dispose and clear Reports and clear
 * IsBusy.
 */
using System;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.Unity;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class SelectPrintJobViewModel : ViewModelBase
    {
        private readonly IDispatcherHelper _dispatcherHelper;
        private readonly IEnvironment _environment;
        private readonly IDataModel _model;
        private readonly IUnityContainer _container;

        /// <summary>
        /// The setter raises no change notification, so the view can write the selection but is not
        /// told when code changes it.
        /// </summary>
        private IRSProxyItem _selecedPrintJobCollection;
        private List<IRSProxyItem> _printJobCollections;
        /// <summary>
        /// Set only when printing starts; while it is zero, ReportsLoadedProgress shows "0/?".
        /// </summary>
        private int _numberOfReports;

        private int _reportsLoaded;
        private ObservableCollection<ViewModelBase> _reports;

        public RelayCommand OpenSelectedPrintJobCollectionCommand { get; set; }
        public RelayCommand PrintCommand { get; set; }

        public IRSProxyItem SelecedPrintJobCollection
        {
            get { return _selecedPrintJobCollection; }
            set { _selecedPrintJobCollection = value; }
        }

        public List<IRSProxyItem> PrintJobCollections
        {
            get { return _printJobCollections; }
            set
            {
                if (_printJobCollections != value)
                {
                    _printJobCollections = value;
                    NotifyPropertyChanged(() => PrintJobCollections);
                }
            }
        }

        /// <summary>
        /// The setter raises no notification, so each place that changes it raises
        /// ReportsLoadedProgress itself afterwards.
        /// </summary>
        public int ReportsLoaded
        {
            get { return _reportsLoaded; }
            set { _reportsLoaded = value; }
        }


        /// <summary>
        /// The grid handed to the printing service as its render target; completion sets it to
        /// null, and the next OpenPrintJobCollection creates a new one.
        /// </summary>
        private Grid _renderGrid = new Grid();

        public SelectPrintJobViewModel(IUnityContainer container, IDataModel dataModel, IEnvironment environment, IDispatcherHelper dispatcherHelper) : base(container)
        {
            _dispatcherHelper = dispatcherHelper;
            _model = dataModel;
            _container = container;
            _environment = environment;
            OpenSelectedPrintJobCollectionCommand = new RelayCommand(OpenPrintJobCollection);
        }

        protected override void WakingUp()
        {
            IList<IRSProxyItem> printJobCollections =
                _model.GetItems(DataRepositoryShared.RSEntityTypes.RSReportPrintJobCollection);

            // Reports is read through dynamic, so an item without that member fails at runtime
            // with a binder exception rather than at compile time; collections with zero reports
            // are left out.
            PrintJobCollections = (from x in printJobCollections
                                 where ((dynamic) x).Reports.Count > 0
                                 orderby x.Caption
                                 select x).ToList();

            Reports = new ObservableCollection<ViewModelBase>();

            base.WakingUp();
        }

        protected override void GoingToSleep()
        {
            base.GoingToSleep();
        }

        #region Public Property

        /// <summary>
        /// With 5 reports, 3 loaded gives "3/5", while 5 loaded gives the localized
        /// WAIT_FOR_PRINTING text.
        /// </summary>
        public string ReportsLoadedProgress
        {
            get
            {
                if (_numberOfReports == 0)
                {
                    return "0/?";
                }

                if (_reportsLoaded != 0 && _numberOfReports != 0 && _reportsLoaded >= _numberOfReports)
                {
                    return _environment.GetLanguageString("WAIT_FOR_PRINTING");
                }
                return ReportsLoaded + "/" + _numberOfReports;
            }
        }

        public Grid RenderView

        {
            get { return _renderGrid; }

            set
            {
                if (_renderGrid != value)
                {
                    _renderGrid = value;
                    NotifyPropertyChanged(() => RenderView);
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Portrait is the default, and Landscape is chosen only when the PaperOrientation ID
        /// equals the one fixed GUID; report and copy count are copied across unchanged.
        /// </summary>
        private Library.Reports.Service.PrintContainer ParseReportPrintJob(dynamic reportPrintJob)
        {
            var orientation = Library.Reports.Service.PageOrientation.Portrait;

            if (reportPrintJob.PaperOrientation.ID == new Guid("100464c3-6e79-4393-8e09-7543904d6384"))
            {
                orientation = Library.Reports.Service.PageOrientation.Landscape;
            }

            var container = new Library.Reports.Service.PrintContainer
            {
                Report = reportPrintJob.Report,
                PageOrientation = orientation,
                NumberOfCopies = reportPrintJob.NumberOfCopies
            };

            return container;
        }

        private void OpenPrintJobCollection()
        {
            // Completion of a previous run sets RenderView to null, so a grid is needed again
            // before printing.
            if (RenderView == null)
            {
                RenderView = new Grid();
            }

            if (SelecedPrintJobCollection != null)
            {
                IsBusy = true;
                // The dynamic Reports member is cast to IEnumerable<object> so LINQ Count can be
                // used on it.
                var reportStack = (IEnumerable<object>) ((dynamic) SelecedPrintJobCollection).Reports;
                _numberOfReports = reportStack.Count();
                // Progress is reset and announced before the task starts, so the view shows "0/N"
                // from the beginning.
                ReportsLoaded = 0;
                NotifyPropertyChangedGUI(() => ReportsLoadedProgress);

                // Printing runs on a thread-pool task, so the command returns at once while IsBusy
                // stays true.
                var tsk = System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    System.Threading.Thread.Sleep(500);
                    // The last two arguments are passed as fixed values: false and the text "RS
                    // Production".
                    _container.Resolve<Library.Reports.Service.PrintingService>().PrintPrintJobCollection(
                        SelecedPrintJobCollection,
                        RenderView, reportsLoaded =>
                        {
                            // The callback is raised from the printing work rather than the UI
                            // thread, so bound properties are changed only inside the dispatcher
                            // invoke.
                            _dispatcherHelper.Invoke(() =>
                            {
                                ReportsLoaded = reportsLoaded;
                                NotifyPropertyChanged(() => ReportsLoadedProgress);
                            });
                        }, () =>
                        {
                            _dispatcherHelper.Invoke(() =>
                            {
                                // Dropping the grid and disposing the report view models ends the
                                // run, and only then does IsBusy turn off.
                                RenderView = null;

                                foreach (ViewModelBase viewModelBase in Reports)
                                {
                                    viewModelBase.Dispose();
                                }
                                Reports.Clear();

                                IsBusy = false;
                            });
                        }, false, "RS Production");
                });
            }
        }

        #endregion

        #region IDispose

        /// <summary>
        /// Each report view model is disposed before the base class disposes itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Reports is created in WakingUp, so an instance that never woke up has no
            // collection to walk here.
            if (Reports != null)
            {
                foreach (ViewModelBase viewModelBase in Reports)
                {
                    viewModelBase.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        public ObservableCollection<ViewModelBase> Reports
        {
            get { return _reports; }
            set
            {
                _reports = value;
                // Notification is raised on every set, even when the same collection is assigned
                // again.
                NotifyPropertyChanged(() => Reports);
            }
        }

        /// <summary>
        /// Resolves a GridReportViewModel from Unity, using an empty settings string, the toolbar
        /// turned on and an empty object as parameters. ParameterOverride matches constructor
        /// parameters by name, so renaming any of the four parameters breaks this call at runtime.
        /// </summary>
        public dynamic GetReportViewModel(dynamic report)
        {
            var parameters = new object();

            if (report.ReportTemplate != null)
            {
                return (_container.Resolve<GridReportViewModel>(new ParameterOverride("reportViewItem", report),
                    new ParameterOverride("useToolBar", true),
                    new ParameterOverride("overrideInitialSettingsString", ""),
                    new ParameterOverride("parameters", parameters)));
            }
            // A report without a ReportTemplate gets no view model.
            return null;
        }
    }
}
