/*
 * A WPF filter view model that shows one selectable entry per group entity and passes downstream
 * only the report data items of the chosen group. Three replaceable Python scripts do the work.
 * When Source is assigned, the source-updated script builds the selectable list and picks a
 * selection. When an item is chosen, the save script turns it into the SavedSelection string. When
 * the filter is applied, the forward-stream script produces FilteredSource. Every script runs
 * through ExecutePython, which does nothing unless the filter has child filters.
 */
using DataRepositoryShared;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.Scripting;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public class SelectReportDataItemViewModel : FilterViewModelBase
    {
        private ReportDataItem selectedReportDataItem;
        private int maxCachedCollections = 3;
        private Color shadowColor = Color.FromArgb(255, 234, 234, 234);
        private Color mainColor = Colors.White;
        private List<ReportDataItem> availableReportDataItems = new List<ReportDataItem>();
        private RSPythonString itemSelectedSaveScript = new RSPythonString();
        private RSPythonString sourceUpdatedScript = new RSPythonString();
        private RSPythonString forwardStreamScript = new RSPythonString();
        /// <summary>
        /// Key of the chosen group as produced by the save script. Both the source-updated script
        /// and the first ApplyFilter call read it to restore the selection.
        /// </summary>
        private string savedSelection = "";
        /// <summary>
        /// Cleared by the first ApplyFilter call, so the SavedSelection lookup against Source
        /// happens only once per instance.
        /// </summary>
        private bool firstExec = true;

        /// <summary>
        /// Appearance defaults are set only for a backend instance that is new, so values an
        /// existing instance already has are not overwritten here.
        /// </summary>
        public SelectReportDataItemViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
            : base(container, dispatcherHelper, item, context, false)
        {
            if (HasBackend)
            {
                if (BackendInstance.IsNew)
                {
                    this.Width = 450;
                    this.Height = 200;
                    this.BorderThickness = new System.Windows.Thickness(0);
                    this.Padding = new System.Windows.Thickness(5);
                    this.FontFamily = new System.Windows.Media.FontFamily("Segoe UI Light");
                    this.FontSize = 20;
                }
            }
            // Bound from the view; routes every selection through ItemSelectedAction so that
            // saving and filtering follow each change.
            this.ItemSelected = new RelayCommand<ReportDataItem>(x => { this.ItemSelectedAction(x); });
            // The default script clears the selection and walks items with a group caption and
            // group entity, ordered by caption. It keeps the first item per group entity and gives
            // it a default colour if none is set. For example, with A and B in G1 and C in G2, it
            // returns [A, C]. The selection is taken, in order, from the item matching
            // SavedSelection, then from the 'selectedReportEntity' parameter when nothing is
            // saved, and otherwise from the first kept item.
            this.sourceUpdatedScript.Value = @"
import System
from System import *
import clr
clr.ImportExtensions(System.Linq)
from DataRepositoryShared import * 				
from ALNEVIO.RSProduction.Modules.OfficeTools.Controllers import * #RSEntityTypes
from System.Collections.Generic import *				#List etc
from System.Windows.Media import Color					#Color
from ALNEVIO.RSProduction.Data.Client.Model import * 		#OEEDataItem etc
from ALNEVIO.RSProduction.Framework.Data.Model import *	#ReportDataItem etc

availableReportDataItems = List[ReportDataItem]()

item.SelectedReportDataItem = None


for src in item.Source.Where(lambda x: x.GroupCaption != None and x.GroupEntity != None).OrderBy(lambda x: x.GroupCaption):
    if not availableReportDataItems.Any(lambda x: x.GroupEntity == src.GroupEntity):
        if src.Color == None:
            src.Color = Color.FromRgb(0, 27, 60)
        availableReportDataItems.Add(src)
        if not String.IsNullOrWhiteSpace(item.SavedSelection) and src.GroupEntity.ID.ToString() == item.SavedSelection:
            item.SelectedReportDataItem = src
        elif String.IsNullOrWhiteSpace(item.SavedSelection) and item.SelectedReportDataItem == None:
            #maybe fetch args?:
            paramItem = item.GetParameterValue('selectedReportEntity')
            if paramItem != None and src.GroupEntity.ID.ToString() == paramItem.ToString(): 
                item.SelectedReportDataItem = src

if item.SelectedReportDataItem == None and availableReportDataItems.Count > 0: 
    item.SelectedReportDataItem = availableReportDataItems.FirstOrDefault()

availableReportDataItems

";
            // The default script returns only the first source item when nothing is selected.
            // Otherwise it returns every source item whose group entity equals the selected one,
            // not just the single representative item that was selected.
            this.forwardStreamScript.Value = @"
import System
from System import *
import clr
clr.ImportExtensions(System.Linq)
from DataRepositoryShared import * 				
from ALNEVIO.RSProduction.Modules.OfficeTools.Controllers import * #RSEntityTypes
from System.Collections.Generic import *				#List etc
from System.Windows.Media import Color					#Color
from ALNEVIO.RSProduction.Data.Client.Model import * 		#OEEDataItem etc
from ALNEVIO.RSProduction.Framework.Data.Model import *	#ReportDataItem etc

selectedReportDataItems = List[ReportDataItem]()

if item.SelectedReportDataItem == None: 
    selectedReportDataItems.AddRange(item.Source.Take(1))
else: 
    selectedReportDataItems.AddRange(item.Source.Where(lambda x: x.GroupEntity == item.SelectedReportDataItem.GroupEntity))

selectedReportDataItems

";
            // The default script returns the selected item's group entity ID as a string, or an
            // empty string when nothing is selected.
            this.itemSelectedSaveScript.Value = @"
import System
from System import *
import clr
clr.ImportExtensions(System.Linq)
from DataRepositoryShared import * 				
from ALNEVIO.RSProduction.Modules.OfficeTools.Controllers import * #RSEntityTypes
from System.Collections.Generic import *				#List etc
from System.Windows.Media import Color					#Color
from ALNEVIO.RSProduction.Data.Client.Model import * 		#OEEDataItem etc
from ALNEVIO.RSProduction.Framework.Data.Model import *	#ReportDataItem etc

retValue = ''
if _selectedItem != None:
    retValue = _selectedItem.GroupEntity.ID.ToString()

retValue
";
            // Called after the default scripts are assigned, so anything it sets on those
            // properties replaces the defaults rather than being overwritten by them.
            this.LoadBackendInstanceFilterSettings();
        }

        [System.ComponentModel.Category("Appearance")]
        [FilterSetting(true)]
        public Color ShadowColor
        {
            get { return shadowColor; }
            set
            {
                if (value != shadowColor)
                {
                    shadowColor = value;
                    this.NotifyPropertyChangedGUI(() => this.ShadowColor);
                }
            }
        }

        [System.ComponentModel.Category("Appearance")]
        [FilterSetting(true)]
        public Color MainColor
        {
            get { return mainColor; }
            set
            {
                if (value != mainColor)
                {
                    mainColor = value;
                    this.NotifyPropertyChangedGUI(() => this.MainColor);
                }
            }
        }

        public override IEnumerable<ReportDataItem> Source
        {
            get
            {
                return base.Source;
            }
            set
            {
                // The base source is stored first because the script reads item.Source.
                base.Source = value;
                var key = this.ExecutePython(SourceUpdatedScript, SelectedReportDataItem);
                // Only a List<ReportDataItem> or a subclass is accepted. A null result, such as
                // when there are no child filters or the script fails, or any other type leaves
                // the previous list in place.
                if (key != null && typeof(List<ReportDataItem>).IsAssignableFrom(key.GetType()))
                    this.AvailableReportDataItems = (List<ReportDataItem>)key;
            }
        }
        /// <summary>
        /// The list the view offers for selection, filled from the source-updated script's result.
        /// </summary>
        public List<ReportDataItem> AvailableReportDataItems
        {
            get { return availableReportDataItems; }
            set
            {
                if (availableReportDataItems != value)
                {
                    availableReportDataItems = value;
                    this.NotifyPropertyChangedGUI(() => this.AvailableReportDataItems);
                }
            }
        }

        [FilterSetting]
        [System.ComponentModel.Category("Data")]
        public RSPythonString ItemSelectedSaveScript
        {
            get { return itemSelectedSaveScript; }
            set
            {
                if (itemSelectedSaveScript != value)
                {
                    itemSelectedSaveScript = value;
                    this.NotifyPropertyChangedGUI(() => this.ItemSelectedSaveScript);
                }
            }
        }

        [FilterSetting]
        [System.ComponentModel.Category("Data")]
        public RSPythonString SourceUpdatedScript
        {
            get { return sourceUpdatedScript; }
            set
            {
                if (sourceUpdatedScript != value)
                {
                    sourceUpdatedScript = value;
                    this.NotifyPropertyChangedGUI(() => this.SourceUpdatedScript);
                }
            }
        }

        [FilterSetting]
        [System.ComponentModel.Category("Data")]
        public RSPythonString ForwardStreamScript
        {
            get { return forwardStreamScript; }
            set
            {
                if (forwardStreamScript != value)
                {
                    forwardStreamScript = value;
                    this.NotifyPropertyChangedGUI(() => this.ForwardStreamScript);
                }
            }
        }

        public void ItemSelectedAction(ReportDataItem item)
        {
            // Reselecting the current item does nothing, so the save script and the filter are not
            // run again.
            if (item != this.SelectedReportDataItem)
            {
                this.SelectedReportDataItem = item;
                // A null script result becomes an empty string, so SavedSelection is never set to
                // null here.
                this.SavedSelection = ExecutePython(this.ItemSelectedSaveScript, SelectedReportDataItem)?.ToString() ?? "";
                this.ExecuteFilter();
            }
        }

        /// <summary>
        /// Compared against group entity ID strings, both by the default source-updated script and
        /// by ApplyFilter.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [FilterSetting(true)]
        public string SavedSelection
        {
            get { return savedSelection; }
            set { if (value != savedSelection) { savedSelection = value; this.NotifyPropertyChangedGUI(() => this.SavedSelection); } }
        }

        public RelayCommand<ReportDataItem> ItemSelected { get; set; }

        public ReportDataItem SelectedReportDataItem
        {
            get { return selectedReportDataItem; }
            set
            {
                if (selectedReportDataItem != value)
                {
                    selectedReportDataItem = value;
                    this.NotifyPropertyChangedGUI(() => this.SelectedReportDataItem);
                }
            }
        }

        /// <summary>
        /// Runs the forward-stream script against the current selection and publishes its result as
        /// FilteredSource.
        /// </summary>
        protected override void ApplyFilter()
        {

            if (this.firstExec)
            {
                if (!String.IsNullOrEmpty(this.SavedSelection))
                {
                    // The comparison ignores case. If no source item matches, the selection
                    // becomes null, and the default forward script then falls back to the first
                    // source item.
                    this.SelectedReportDataItem = this.Source.FirstOrDefault(x => { return x.GroupEntity != null && x.GroupEntity.ID.ToString().ToLower() == this.SavedSelection.ToLower(); });
                }
                this.firstExec = false;
            }

            var key = this.ExecutePython(this.ForwardStreamScript, SelectedReportDataItem);
            // Any IEnumerable<ReportDataItem> is accepted. On a null or other result,
            // FilteredSource keeps its previous value.
            if (key != null && typeof(IEnumerable<ReportDataItem>).IsAssignableFrom(key.GetType()))
                this.FilteredSource = (IEnumerable<ReportDataItem>)key;

        }

        public override string Name
        {
            // A fixed display name, the same for every instance.
            get { return "Collapsible Data Item Selection"; }
        }

        /// <summary>
        /// Runs a script in a fresh scope that exposes this view model as item, the given selection
        /// as _selectedItem and the container as _container. Each default script ends with a bare
        /// variable name, and that value is what callers test and cast.
        /// </summary>
        private object ExecutePython(RSPythonString script, ReportDataItem selectedItem = null)
        {
            // Without child filters, or with an empty script, nothing runs and null is returned,
            // so callers keep their current state.
            if (this.ChildFilters != null && this.ChildFilters.Count > 0 && !String.IsNullOrEmpty(script.Value))
            {
                try
                {
                    var scope = python.CreateEmptyScopeWithEnvironment();
                    scope.SetVariable("item", this);
                    scope.SetVariable("_selectedItem", selectedItem);
                    scope.SetVariable("_container", container);
                    return python.ExecuteExpression(script.Value, scope);
                }
                catch (Exception e)
                {
                    // Failures are logged with their message only, and null is returned, which
                    // callers treat the same as "no result".
                    env.Log.Error(e.Message, "python::SelectReportDataItemViewModel");
                }
            }
            return null;
        }
    }
}
