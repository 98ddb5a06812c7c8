/*
 * Report filter that narrows report rows to the group entities the user picks. On construction it
 * runs an editable Python script to get the candidate entities, wraps each in a selectable list
 * item sorted by caption, and pre-checks those already in SelectedGroupEntities. The
 * SelectionChanged command copies the checked items into SelectedGroupEntities and calls
 * ExecuteFilter, after which ApplyFilter keeps rows whose GroupEntity is in that list.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.Model;
using ALNEVIO.RSProduction.Framework.Scripting;
using DataRepositoryShared;
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public class GroupEntityFilterViewModel : FilterViewModelBase
    {

        public GroupEntityFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
            : base(container, dispatcherHelper, item, context, true)
        {

            if (HasBackend)
            {
                // The default size and hiding during rendering are set only when the backend
                // instance is new.
                if (BackendInstance.IsNew)
                {
                    this.Width = 300;
                    this.Height = 200;
                    this.VisibleDuringRendering = false;
                }
            }

            // The last line of this script asks the model for RSForm items; ExecutePython returns
            // the script's result as the candidate list.
            AvailableGroupEntitiesScript.Value = "import System\r\n" +
                "from System import *\r\n" +
                "import clr\r\n" +
                "clr.ImportExtensions(System.Linq)\r\n" +
                "from DataRepositoryShared import * \t\t\t\t\t\t#RSEntityTypes\r\n" +
                "from System.Collections.Generic import *\t\t\t\t#List etc\r\n" +
                "from System.Windows.Media import Color\t\t\t\t\t#Color\r\n" +
                "from ALNEVIO.RSProduction.Data.Client.Model import * \t\t#OEEDataItem etc\r\n" +
                "from ALNEVIO.RSProduction.Framework.Data.Model import *\t#ReportDataItem etc\r\n" +
                "\r\n" +
                "_environment.Model.GetItems(RSEntityTypes.RSForm)\r\n";

            SelectionChanged = new RelayCommand(() => SelectionChangedAction());

            // Any result that is not an IEnumerable<IRSProxyItem>, including null from a failed or
            // empty script, becomes an empty list. Pre-checking uses whatever
            // SelectedGroupEntities holds at this point, matched with Contains.
            AvailableGroupEntities = (ExecutePython(AvailableGroupEntitiesScript) as IEnumerable<IRSProxyItem> ?? Enumerable.Empty<IRSProxyItem>()).Select(x => new SelectableListItem<IRSProxyItem>
            {
                Item = x,
                Caption = x.ToString(),
                IsSelected = SelectedGroupEntities.Contains(x)
            })
            .OrderBy(x => x.Caption)
            .ToList();
        }


        private void SelectionChangedAction()
        {
            // The checked list items are the source of truth: the selection is rebuilt from them,
            // then the filter reruns.
            this.SelectedGroupEntities = AvailableGroupEntities
                .Where(x => x.IsSelected)
                .Select(x => x.Item)
                .ToList();

            ExecuteFilter();
        }

        public override string Name
        {
            get { return "GroupEntity filter"; }

        }

        protected override void ApplyFilter()
        {
            // An empty selection means no filtering, so every source row is wrapped and passed
            // through.
            if (SelectedGroupEntities.Count == 0)
            {
                FilteredSource = Source.Select(x => new ReportDataItem(x));
                return;
            }
            // Contains uses the list's equality, while the setter below matches list items by
            // reference.
            FilteredSource = Source.Where(x => SelectedGroupEntities.Contains(x.GroupEntity)).Select(x => new ReportDataItem(x));
        }


        [Browsable(false)]
        [FilterSetting(true)]
        public List<IRSProxyItem> SelectedGroupEntities
        {
            get { return selectedGroupEntities; }
            set {
                selectedGroupEntities = value;
                // Items named in the new list are only ever checked, never unchecked; setting
                // IsSelected here raises no change notice of its own.
                foreach (var item in selectedGroupEntities)
                {
                    // The == on the interface type compares references, so an equal but distinct
                    // proxy object is not matched.
                    var gItem = AvailableGroupEntities.FirstOrDefault(x => x.Item == item);
                    if (gItem != null && !gItem.IsSelected)
                    {
                        gItem.IsSelected = true;
                    }
                }
                NotifyPropertyChangedGUI("SelectedGroupEntities");
            }
        }

        RSPythonString availableGroupEntitiesScript = new RSPythonString();
        [Browsable(true)]
        [FilterSetting(true)]
        public RSPythonString AvailableGroupEntitiesScript
        {
            get
            {
                return this.availableGroupEntitiesScript;
            }

            set
            {
                if (availableGroupEntitiesScript != value)
                {
                    availableGroupEntitiesScript = value;

                    NotifyPropertyChangedGUI(() => AvailableGroupEntitiesScript);
                }
            }
        }


        [Browsable(false)]
        public IEnumerable<SelectableListItem<IRSProxyItem>> AvailableGroupEntities { get; set; } = new List<SelectableListItem<IRSProxyItem>>();


        List<IRSProxyItem> selectedGroupEntities = new List<IRSProxyItem>();

        [Browsable(false)]
        public RelayCommand SelectionChanged { get; set; }


        /// <summary>
        /// Script variables: item is this view model, _selectedItem is the optional row, and
        /// _container is the Unity container. An empty script returns null without running
        /// anything.
        /// </summary>
        object ExecutePython(RSPythonString script, ReportDataItem selectedItem = null)
        {
            if (!String.IsNullOrEmpty(script.Value))
            {
                try
                {
                    IScriptScope scope = python.CreateEmptyScopeWithEnvironment();
                    scope.SetVariable("item", this);
                    scope.SetVariable("_selectedItem", selectedItem);

                    scope.SetVariable("_container", container);
                    return python.ExecuteExpression(script.Value, scope);
                }
                catch (Exception e)
                {
                    // Script errors are logged under a python-prefixed source and the method falls
                    // through to return null.
                    env.Log.Error(e.Message, "python::" + nameof(GroupEntityFilterViewModel));
                }
            }
            return null;
        }
    }


    /// <summary>
    /// Checkbox wrapper used for the list: IsSelected is a plain property, so callers must call
    /// NotifySelection to tell bindings it changed.
    /// </summary>
    public class SelectableListItem<T> : PropertyChangedBase
    {
        public bool IsSelected { get; set; }
        public void NotifySelection()
        {
            NotifyPropertyChanged(() => IsSelected);
        }

        public string Caption { get; set; }
        public T Item { get; set; }

        bool isDisabled;
        /// <summary>
        /// IsDisabled raises PropertyChanged only when the value actually changes.
        /// </summary>
        public bool IsDisabled { get { return isDisabled; } set { if (isDisabled != value) {
                    isDisabled = value;
                    NotifyPropertyChanged("IsDisabled");
                } } }
    }
}
