/*
 * Collects filter errors and timed filter executions for a report template and exposes them to
 * bindings. Callers push data in through AddError, AddExecution and AddParentExecution.
 * AddExecution prunes entries created before its previous call and then recomputes the total time,
 * so Executions and ExecutionTime describe the latest run. Every property notification here runs
 * through the dispatcher helper. Dispose releases each entry's filter and drops the template.
 */
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;
using System.Collections.ObjectModel;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{
    /// <summary>
    /// Base record for a logged filter event. The timestamp is taken when the object is
    /// constructed, not when it is added, and AddExecution prunes by that value.
    /// </summary>
    public class FilterInfo
    {
        public FilterInfo()
        {
            Timestamp = DateTime.Now;
        }

        public string Name { get; set; }
        public object Filter { get; set; }
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Only clears the filter reference; FilterDebugViewModel.Dispose calls this for each
        /// logged entry.
        /// </summary>
        public void Dispose()
        {
            Filter = null;
        }
    }

    public class FilterError : FilterInfo
    {
        public string Description { get; set; }
    }

    public class FilterExecution : FilterInfo
    {
        public double ExecutionTimeSeconds { get; set; }

        public int Executions { get; set; }

        public FilterError Error { get; set; }
    }

    public class FilterDebugViewModel : PropertyChangedBase
    {
        IDispatcherHelper _dispatcherHelper;
        IWindowController _windowController;
        /// <summary>
        /// The window controller is resolved once here. The container itself is captured by the
        /// OpenFilter command, which resolves a fresh editor view model on each invocation.
        /// </summary>
        public FilterDebugViewModel(IDispatcherHelper helper, IUnityContainer container, object reportTemplate)
        {
            _windowController = container.Resolve<IWindowController>();
            _dispatcherHelper = helper;

            ReportTemplate = reportTemplate;

            Errors = new ObservableCollection<FilterError>();
            Executions = new ObservableCollection<FilterExecution>();

            ClearErrors = new RelayCommand(() =>
            {
                // The list is cleared and Errors is re-announced on the dispatcher helper, so
                // bindings refresh.
                _dispatcherHelper.Invoke(() =>
                {
                    Errors.Clear();
                    NotifyPropertyChanged(() => Errors);
                });
            });

            OpenFilter = new RelayCommand<FilterViewModelBase>(filter =>
            {
                var vm = container.Resolve<EditFilterViewModel>();
                vm.Filter = filter;

                // The popup title joins the filter's name and signature with a colon. The last
                // argument is a callback that disposes the editor view model.
                _windowController.ShowViewPopup(vm,
                                false,
                                filter.Name + ": " + filter.Signature,
                                () => vm.Dispose());
            });
        }

        /// <summary>
        /// Each entry's filter reference is released before the two collections are emptied.
        /// </summary>
        public void Dispose()
        {
            foreach (var error in Errors)
            {
                error.Dispose();
            }

            Errors.Clear();

            foreach (var execution in Executions)
            {
                execution.Dispose();
            }

            Executions.Clear();

            ReportTemplate = null;
        }

        public object ReportTemplate { get; set; }

        /// <summary>
        /// Running total of ExecutionTimeSeconds over the retained executions; it is recomputed
        /// only in AddExecution.
        /// </summary>
        double execTime = 0;
        public double ExecutionTime
        {
            get
            {
                return execTime;
            }
        }

        public ObservableCollection<FilterError> Errors { get; set; }

        /// <summary>
        /// Number of executions with an error
        /// </summary>
        public int ErrorsCurrentRun
        {
            get
            {
                return Executions.Count(x => x.Error != null);
            }
        }

        public ObservableCollection<FilterExecution> Executions { get; set; }

        public RelayCommand<FilterViewModelBase> OpenFilter { get; set; }

        public RelayCommand ClearErrors { get; set; }

        public void AddError(FilterError error)
        {
            // The newest error goes first.
            Errors.Insert(0, error);

            //notify bindings when the first error arrives
            if (Errors.Count < 2)
            {
                _dispatcherHelper.Invoke(() =>
                {
                    NotifyPropertyChanged(() => Errors);
                });
            }
        }

        public void AddParentExecution(FilterExecution execution)
        {
            // Inserts at the front without pruning, without recomputing ExecutionTime and without
            // raising notifications.
            Executions.Insert(0, execution);
        }

        /// <summary>
        /// Time of the previous AddExecution call, starting at construction; entries whose
        /// Timestamp is earlier are pruned on the next call.
        /// </summary>
        DateTime lastExecution = DateTime.Now;

        public void AddExecution(FilterExecution execution)
        {
            _dispatcherHelper.Invoke(() =>
            {
                Executions.Insert(0, execution);

                // The total is rebuilt from zero after pruning, so it sums only the entries that
                // survive.
                execTime = 0;

                //remove executions older than the previous run
                foreach (var exec in Executions.ToList())
                {
                    // For example, with lastExecution at t=10s, an entry stamped t=12s stays and
                    // one stamped t=8s is removed. The new execution is removed too if it was
                    // constructed before the previous call.
                    if (exec.Timestamp < lastExecution)
                        Executions.Remove(exec);
                }

                foreach (var exec in Executions)
                {
                    execTime += exec.ExecutionTimeSeconds;
                }

                NotifyPropertyChanged(() => ExecutionTime);
                NotifyPropertyChanged(() => ErrorsCurrentRun);

                // This is set last, so the next call drops everything created before this call
                // finished.
                lastExecution = DateTime.Now;
            });
        }
    }
}
