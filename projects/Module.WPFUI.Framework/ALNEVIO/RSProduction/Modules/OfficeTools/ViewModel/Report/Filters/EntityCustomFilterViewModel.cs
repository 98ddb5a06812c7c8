/*
 * Provides a report filter whose list of pickable entities comes from a Python script run once in
 * the constructor and sorted by caption into AvailableGroupEntities. Ticking entries in the view
 * fires the SelectionChanged command, which copies the ticked entries into SelectedGroupEntities.
 * Assigning SelectedGroupEntities directly, as from stored filter settings, ticks the matching
 * entries instead. ApplyFilter records this filter on every source item and returns copies of them
 * as the filtered result.
 */
using DataRepositoryShared;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;
using Microsoft.Practices.Unity;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public class EntityCustomFilterViewModel : FilterViewModelBase
    {
        private RSPythonString availableGroupEntitiesScript = new RSPythonString();
        private List<IRSProxyItem> selectedGroupEntities = new List<IRSProxyItem>();

        [Browsable(false)]
        public IEnumerable<SelectableListItem<IRSProxyItem>> AvailableGroupEntities
        {
            get;
            set;
        } = new List<SelectableListItem<IRSProxyItem>>();

        public EntityCustomFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
            : base(container, dispatcherHelper, item, context, true)
        {
            if (HasBackend)
            {
                // A newly created backend instance gets a default 300 by 200 size and stays hidden
                // while rendering.
                if (BackendInstance.IsNew)
                {
                    Width = 300;
                    Height = 200;
                    VisibleDuringRendering = false;
                }
            }

            // When no script is set, a default is used whose final expression asks the model for
            // every item of type RSForm; that expression's value becomes the list of entities.
            if (string.IsNullOrEmpty(availableGroupEntitiesScript.Value))
            {
                availableGroupEntitiesScript.Value = "import System\r\n" +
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
            }

            SelectionChanged = new RelayCommand(SelectionChangedAction);

            // A null result, or one that is not a sequence of IRSProxyItem, gives an empty list.
            // Each entry starts ticked if it is already in SelectedGroupEntities.
            AvailableGroupEntities = (ExecutePython(availableGroupEntitiesScript, null)
                as IEnumerable<IRSProxyItem> ?? Enumerable.Empty<IRSProxyItem>())
                .Select(x => new SelectableListItem<IRSProxyItem>()
                {
                    Item = x,
                    Caption = x.ToString(),
                    IsSelected = SelectedGroupEntities.Contains(x)
                })
                .OrderBy(x => x.Caption)
                .ToList()
                ;
        }

        private void SelectionChangedAction()
        {
            // Rebuilds the selection from scratch, so it always mirrors exactly the ticked
            // entries.
            this.SelectedGroupEntities = AvailableGroupEntities
                .Where(x => x.IsSelected)
                .Select(x => x.Item)
                .ToList();
        }

        public override string Name
        {
            get
            {
                return "Entity custom filter";
            }
        }

        protected override void ApplyFilter()
		{
			// Every source item is cast to ReportDataItem. Each is tagged with this filter before
			// the copies are made.
			foreach (ReportDataItem item in Source)
			{
				item.AppliedFilters.Add(this);
			}

			// Lazily produces one new ReportDataItem per source item, built from that item.
			FilteredSource = Source.Select(x => new ReportDataItem(x));
		}

        [Browsable(false)]
        [FilterSetting(true)]
        public List<IRSProxyItem> SelectedGroupEntities
        {
            get
            {
                return this.selectedGroupEntities;
            }
            set
            {
                this.selectedGroupEntities = value;

                // Visualize in selection. Cannot databind in the xaml, since every entity needs a separate datacontext
                foreach (var item in selectedGroupEntities)
                {
                    // Items are matched by reference. Selected items that are not in the available
                    // list are skipped, and entries that are already ticked are never unticked
                    // here.
                    var availableItem = AvailableGroupEntities.FirstOrDefault(x => x.Item == item);
                    if (availableItem != null && !availableItem.IsSelected)
                    {
                        availableItem.IsSelected = true;
                    }
                }

                NotifyPropertyChangedGUI("SelectedGroupEntities");
            }
        }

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
				// Raises the notification only when a different script object is assigned. Changes
				// to the Value of the same object raise nothing.
				if (this.availableGroupEntitiesScript != value)
				{
					this.availableGroupEntitiesScript = value;
					this.NotifyPropertyChangedGUI(() => this.AvailableGroupEntitiesScript);
				}
			}
		}

        [Browsable(false)]
        public RelayCommand SelectionChanged { get; set; }

        private object ExecutePython(RSPythonString script, ALNEVIO.RSProduction.Framework.Data.Model.ReportDataItem selectedItem = null)
        {
            if (!string.IsNullOrEmpty(script.Value))
            {
                try
                {
                    // Each run uses a fresh scope that exposes this filter as item, plus
                    // _selectedItem and _container.
                    var pyScope = this.python.CreateEmptyScopeWithEnvironment();
                    pyScope.SetVariable("item", this);
                    pyScope.SetVariable("_selectedItem", selectedItem);
                    pyScope.SetVariable("_container", this.container);
                    return python.ExecuteExpression(script.Value, pyScope);
                }
                catch (Exception ex)
                {
                    // A failing script is logged, and the method returns null, which the
                    // constructor treats as an empty list.
                    this.env.Log.Error(ex.Message, "python::EntityCustomFilterViewModel");
                }
            }
            return null;
        }
    }
}
