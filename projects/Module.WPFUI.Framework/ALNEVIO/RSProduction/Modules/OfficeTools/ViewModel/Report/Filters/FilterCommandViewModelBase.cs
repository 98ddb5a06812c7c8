/*
 * Abstract base for filters driven by three editable Python scripts, each bound to a relay
 * command. The default open script resolves a window controller and data model from the container
 * and shows an edit popup. The default filter script rebuilds FilteredSource from items marked
 * IsFilteredOn; a third script has no default. Each command runs its script in a new scope where
 * item is this view model, parameter is the command argument and _container is the Unity
 * container, and it logs any exception instead of rethrowing. Assigning a new Source first clears
 * IsFilteredOn throughout the item tree, so marks from the previous source do not carry over.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using Microsoft.Practices.Unity;
using System.Collections.Generic;
using System.Windows.Media;
using ALNEVIO.RSProduction.Framework.Scripting;
using System.Dynamic;
using DataRepositoryShared;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
	public abstract class FilterCommandViewModelBase : FilterViewModelBase
	{
		public FilterCommandViewModelBase(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
			: base(container, dispatcherHelper, item, context, false)
		{
			PythonCommand = new RelayCommand<object>(PythonCommandAction);
			OpenCommand = new RelayCommand<object>(OpenCommandAction);
			FilterCommand = new RelayCommand<object>(FilterCommandAction);

			// The command parameter must expose a settable Model, because this script assigns the
			// resolved IDataModel to it before passing the parameter to ShowEditViewPopup.
			_openScript.Value = @"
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


windowController = _container.Resolve(clr.GetClrType(IWindowController), None)

parameter.Model = _container.Resolve(clr.GetClrType(IDataModel), None)

windowController.ShowEditViewPopup(parameter)";

			// Toggles the clicked item's IsFilteredOn when a parameter is given, then keeps the
			// marked top-level Source items; if none are marked, all of Source is kept. Example:
			// Source [A, B, C] with nothing marked, clicking B gives [B]; clicking B again gives
			// [A, B, C].
			_filterScript.Value = @"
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

item.FilteredSource = List[ReportDataItem]()

if parameter is not None:
    parameter.IsFilteredOn = not parameter.IsFilteredOn

for selectedItem in item.Source:
	if selectedItem.IsFilteredOn:
		item.FilteredSource.Add(selectedItem)

if item.FilteredSource.Count < 1:
	for selectedItem in item.Source:
		item.FilteredSource.Add(selectedItem)

item.ExecuteFilter()
";
			// The defaults are assigned first, so if this load sets the FilterSetting script
			// properties, the loaded values replace them.
			LoadBackendInstanceFilterSettings();
		}

		/// <summary>
		/// Clears the flag on the item and, depth first, on every descendant in ReportDataItems; a
		/// null child list ends that branch.
		/// </summary>
		public void ResetIsFilteredOn(ReportDataItem dataItem)
		{
			dataItem.IsFilteredOn = false;
			if (dataItem.ReportDataItems != null)
			{
				dataItem.ReportDataItems.ForEach(a => ResetIsFilteredOn(a));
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
				// The reset runs before the base setter, so the base already sees every item
				// unmarked; a null value skips the reset and is still passed on.
				if (value != null) foreach (ReportDataItem dataItem in value)
					{
						ResetIsFilteredOn(dataItem);
					}

				base.Source = value;
			}
		}

		#region PythonCommand
		RSPythonString _pythonCommandScript = new RSPythonString();
		[FilterSetting]
		[Category("Data")]
		public RSPythonString PythonCommandScript
		{
			get
			{
				return _pythonCommandScript;
			}
			set
			{
				if (_pythonCommandScript != value)
				{
					_pythonCommandScript = value;
					ExecuteFilter();
					NotifyPropertyChangedGUI(() => PythonCommandScript);
				}
			}
		}

		private void PythonCommandAction(object param)
		{
			// A null or empty script makes the command do nothing.
			if (!string.IsNullOrEmpty(_pythonCommandScript.Value))
			{
				try
				{
					IScriptScope scope = python.CreateEmptyScopeWithEnvironment();
					scope.SetVariable("item", this);
					scope.SetVariable("parameter", param);
					scope.SetVariable("_container", container);
					python.ExecuteExpression(_pythonCommandScript.Value, scope);
				}
				catch (Exception e)
				{
					// Only the message is logged; the code that invoked the command sees no
					// failure.
					env.Log.Error(e.Message, "PythonCommandAction");
				}
			}
		}

		[Browsable(false)]
		public RelayCommand<object> PythonCommand { get; set; }
		#endregion

		#region OpenCommand
		[Browsable(false)]
		public RelayCommand<object> OpenCommand { get; set; }

		RSPythonString _openScript = new RSPythonString();
		[FilterSetting]
		[Category("Data")]
		public RSPythonString OpenCommandScript
		{
			get
			{
				return _openScript;
			}
			set
			{
				if (_openScript != value)
				{
					_openScript = value;
					ExecuteFilter();
					NotifyPropertyChangedGUI(() => OpenCommandScript);
				}
			}
		}

		private void OpenCommandAction(object param)
		{
			if (!string.IsNullOrEmpty(_openScript.Value))
			{
				try
				{
					IScriptScope scope = python.CreateEmptyScopeWithEnvironment();
					scope.SetVariable("item", this);
					scope.SetVariable("parameter", param);
					scope.SetVariable("_container", container);
					python.ExecuteExpression(_openScript.Value, scope);
				}
				catch (Exception e)
				{
					env.Log.Error(e.Message, "OpenCommandAction");
				}
			}
		}
		#endregion

		#region FilterCommand
		[Browsable(false)]
		public RelayCommand<object> FilterCommand { get; set; }


		RSPythonString _filterScript = new RSPythonString();
		[FilterSetting]
		[Category("Data")]
		public RSPythonString FilterCommandScript
		{
			get
			{
				return _filterScript;
			}
			set
			{
				if (_filterScript != value)
				{
					_filterScript = value;
					ExecuteFilter();
					NotifyPropertyChangedGUI(() => FilterCommandScript);
				}
			}
		}

		private void FilterCommandAction(object param)
		{
			// With no child filters, this command does nothing even when a filter script is set.
			if (ChildFilters != null && ChildFilters.Count > 0)
			{
				if (!string.IsNullOrEmpty(_filterScript.Value))
				{
					try
					{
						IScriptScope scope = python.CreateEmptyScopeWithEnvironment();
						scope.SetVariable("item", this);
						scope.SetVariable("parameter", param);
						scope.SetVariable("_container", container);
						python.ExecuteExpression(_filterScript.Value, scope);
					}
					catch (Exception e)
					{
						env.Log.Error(e.Message, "FilterCommandAction");
					}
				}
			}
		}


		#endregion
	}
}
