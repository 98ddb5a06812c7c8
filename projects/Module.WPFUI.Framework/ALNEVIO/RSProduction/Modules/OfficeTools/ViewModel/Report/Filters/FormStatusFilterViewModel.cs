using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public class FormStatusFilterViewModel : FilterViewModelBase
    {
        #region Constructor

        public FormStatusFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IEnvironment environment, IRSProxyItem item,
            RenderContext context) : base(container, dispatcherHelper, item, context, true)
        {
            // Only a newly created backend instance gets the default 300x200 size and is hidden
            // during rendering; existing instances keep their own layout.
            if (HasBackend)
            {
                if (BackendInstance.IsNew)
                {
                    Width = 300;
                    Height = 200;
                    VisibleDuringRendering = false;
                }
            }
            SelectionChanged = new RelayCommand(SelectionChangedAction);
            // Each item's initial tick comes from the current SelectedStatuses, so the view
            // reflects any statuses already selected at this point.
            AvailableStatuses = new List<SelectableListItem<FormStatus>>()
            {
                new SelectableListItem<FormStatus>()
                {
                    Item = FormStatus.Completed,
                    Caption = environment.GetLanguageString("COMPLETED_PLURAL", true),
                    IsSelected = SelectedStatuses.Contains((int) FormStatus.Completed)
                },
                new SelectableListItem<FormStatus>()
                {
                    Item = FormStatus.Todo,
                    Caption = environment.GetLanguageString("TODO_PLURAL", true),
                    IsSelected = SelectedStatuses.Contains((int) FormStatus.Todo)
                },
                new SelectableListItem<FormStatus>()
                {
                    Item = FormStatus.Overdue,
                    Caption = environment.GetLanguageString("OVERDUE_PLURAL", true),
                    IsSelected = SelectedStatuses.Contains((int) FormStatus.Overdue)
                }
            }.OrderBy(x => x.Caption).ToList();
        }

        #endregion

        #region Properties

        private List<int> selectedStatuses = new List<int>();

        [Browsable(false)]
        public IEnumerable<SelectableListItem<FormStatus>> AvailableStatuses { get; set; } = new List<SelectableListItem<FormStatus>>();

        private void SelectionChangedAction()
        {
            SelectedStatuses = AvailableStatuses.Where(x => x.IsSelected).Select(x => (int) x.Item).ToList();
            ExecuteFilter();
        }

        [Browsable(false)]
        [FilterSetting(true)]
        public List<int> SelectedStatuses
        {
            get => selectedStatuses;
            // The setter only sets IsSelected to true on items whose status is in the new list; it
            // leaves the other items unchanged.
            set
            {
                selectedStatuses = value;
                foreach (var item in selectedStatuses)
                {
                    var current = AvailableStatuses.FirstOrDefault(x => (int) x.Item == item);
                    if (current.IsSelected == false)
                        current.IsSelected = true;
                }

                NotifyPropertyChangedGUI(nameof(SelectedStatuses));
            }
        }

        [Browsable(false)]
        public RelayCommand SelectionChanged { get; set; }

        #endregion

        #region Methods

        public override string Name => "Form status filter";

        protected override void ApplyFilter()
        {
            // An empty selection means no restriction, so every source row is wrapped and passed
            // through.
            if (SelectedStatuses.Count == 0)
            {
                FilteredSource = Source.Select(x => new ReportDataItem(x)).ToList();
                return;
            }
            FilteredSource = Source.Where(x => ShouldBeForwarded(x)).Select(x => new ReportDataItem(x)).ToList();
        }

        /// <summary>
        /// A row without a Payload is never forwarded. Otherwise the form is re-read from the data
        /// model using the payload ID, and the method returns true as soon as any selected status
        /// matches it.
        /// </summary>
        private bool ShouldBeForwarded(dynamic form)
        {
            if (form.Payload != null)
            {
                var dataModel = env.Model;
                form = dataModel.GetItem(new Guid(form.Payload.ID.ToString()));
                foreach (FormStatus formStatus in SelectedStatuses)
                {
                    if (form.LastCompletedDate == null && form.LastDueDate != null && form.LastDueDate < RSDateTime.Now && formStatus == FormStatus.Overdue)
                        return true;

                    if (form.LastCompletedDate == null && form.LastDueDate != null && form.LastDueDate > RSDateTime.Now && formStatus == FormStatus.Todo)
                        return true;

                    if (form.LastCompletedDate == null && form.LastDueDate == null && formStatus == FormStatus.Todo)
                        return true;

                    // Any form that has a completion date counts as completed, whatever its due
                    // date.
                    if (form.LastCompletedDate != null && formStatus == FormStatus.Completed)
                        return true;
                }
            }

            return false;
        }

        #endregion
        
        /// <summary>
        /// SelectedStatuses stores these statuses as their integer values, which the loop in
        /// ShouldBeForwarded casts back to FormStatus.
        /// </summary>
        public enum FormStatus
        {
            Todo = 1,
            Overdue = 2,
            Completed = 4
        }
    }
}
