using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Windows;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public class OEEDataFilterViewModel : FilterViewModelBase
    {
        private IReportModel _reportModel;
        private IEnumerable<ReportDataItem> _selectedItems;
        private string _displayValueExpression = "";
        private string _colorExpression = "";
        /// <summary>
        /// This starts as a non-null instance because CalculateReportData reads _extraScript.Value
        /// without a null check.
        /// </summary>
        private RSPythonString _extraScript = new RSPythonString { Value = "" };
        private bool _includeEmptyIntervals;
        private string _dataValueExpression = "";

        /// <summary>
        /// Constructor
        /// </summary>
        public OEEDataFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
            : base(container, dispatcherHelper, item, context, true)
        {
            _reportModel = container.Resolve<IReportModel>();

            // if this is a new back end then give this filter its default size and border
            if (HasBackend)
            {
                // Default size and border apply only to a new back end, so saved layouts keep
                // their own values.
                if (BackendInstance.IsNew)
                {
                    Width = 150;
                    Height = 50;
                    BorderThickness = new Thickness(1);
                    CornerRadius = new CornerRadius(2);
                }
            }
        }

        /// <summary>
        /// Gets the name
        /// </summary>
        public override string Name
        {
            get { return "OEE Data Calculator"; }
        }

        /// <summary>
        /// Gets or sets the expression to use to generate the display name
        /// </summary>
        [FilterSetting]
        [Category("Data")]
        public string DisplayValueExpression
        {
            get { return _displayValueExpression; }
            set
            {
                if (_displayValueExpression != value)
                {
                    _displayValueExpression = value;
                    // Every real change re-runs the whole filter. The equality guard avoids
                    // recalculating when the same value is set again.
                    ExecuteFilter();
                    NotifyPropertyChangedGUI(() => DisplayValueExpression);
                }
            }
        }

        /// <summary>
        /// Gets or sets the IncludeEmptyIntervals flag
        /// </summary>
        [FilterSetting]
        [Category("Data")]
        public bool IncludeEmptyIntervals
        {
            get { return _includeEmptyIntervals; }
            set
            {
                if (_includeEmptyIntervals != value)
                {
                    _includeEmptyIntervals = value;
                    ExecuteFilter();
                    NotifyPropertyChangedGUI(() => IncludeEmptyIntervals);
                }
            }
        }

        /// <summary>
        /// Gets or sets the expression to use to get the value field (replacing the standard OEE value) of the data item
        /// </summary>
        [FilterSetting]
        [Category("Data")]
        public string DataValueExpression
        {
            get { return _dataValueExpression; }
            set
            {
                if (_dataValueExpression != value)
                {
                    _dataValueExpression = value;
                    ExecuteFilter();
                    NotifyPropertyChangedGUI(() => DataValueExpression);
                }
            }
        }

        /// <summary>
        /// Gets or sets the expression to use to calculate the color of the rectangle element
        /// </summary>
        [FilterSetting]
        [Category("Data")]
        public string ColorExpression
        {
            get { return _colorExpression; }
            set
            {
                if (_colorExpression != value)
                {
                    _colorExpression = value;
                    ExecuteFilter();
                    NotifyPropertyChangedGUI(() => ColorExpression);
                }
            }
        }

        /// <summary>
        /// Gets or sets the extra script
        /// </summary>
        [FilterSetting]
        [Category("Data")]
        public RSPythonString ExtraScript
        {
            get { return _extraScript; }
            set
            {
                if (_extraScript != value)
                {
                    _extraScript = value;
                    ExecuteFilter();
                    NotifyPropertyChangedGUI(()=>ExtraScript);
                }
            }
        }

        /// <summary>
        /// Applies any transformation to the source data.
        /// This method is called when any public properties on the filter are changed.
        /// </summary>
        protected override void ApplyFilter()
        {
            var newList = new List<ReportDataItem>();

            if (Source != null)
            {
                foreach (var item in Source)
                {
                    // Results are written to this new item, which is the one added to the filtered
                    // list.
                    ReportDataItem temp = new ReportDataItem(item);
                    CalculateReportData(temp);
                    
                    // apply filter here if you want
                    if ((temp.Payload != null && (!temp.Payload.NoData || IncludeEmptyIntervals)) ||
                        ((temp.ReportDataItems != null) && (temp.ReportDataItems.Count > 0)))
                    {
                        // Only top-level items are filtered here. Parents get no payload of their
                        // own, so they stay only while they have children. Empty child intervals
                        // are never removed from a parent's list.
                        newList.Add(temp);
                    }
                }
            }

            // set the filtered set
            FilteredSource = newList;
        }

        /// <summary>
        /// Calculates the report data
        /// </summary>
        private void CalculateReportData(ReportDataItem dataItem)
        {
            // always calculate to the lowest level OEE interval
            if ((dataItem.ReportDataItems != null) && (dataItem.ReportDataItems.Count > 0))
            {
                // Only leaf intervals get a payload, colour, data point and display point. Parent
                // items are left as they were.
                foreach (ReportDataItem item in dataItem.ReportDataItems)
                {
                    CalculateReportData(item);
                }
            }
            else
            {
                // default to OEE
                dataItem.Payload = _reportModel.GetOEE(dataItem);

                // set the default color
                if (!string.IsNullOrEmpty(_colorExpression))
                {
                    try
                    {
                        // The colour is reset to the default before the expression runs because
                        // the current colour is passed into the expression. If the expression
                        // throws, the default is restored and no error is recorded.
                        dataItem.Color = System.Windows.Media.Color.FromArgb(255, 31, 163, 235);
                        dataItem.Color = python.ExecuteExpression(_colorExpression, dataItem.Payload, dataItem.Color);
                    }
                    catch
                    {
                        dataItem.Color = System.Windows.Media.Color.FromArgb(255, 31, 163, 235);
                    }
                }
                else
                {
                    dataItem.Color = System.Windows.Media.Color.FromArgb(255, 31, 163, 235);
                }

                // apply data filter here if you want
                if (!string.IsNullOrEmpty(_dataValueExpression))
                {
                    try
                    {
                        // The data point changes only when an expression is set. With no
                        // expression, the item keeps whatever data point it already had. A failed
                        // expression clears the data point and records the error.
                        dataItem.DataPoint = python.ExecuteExpression(_dataValueExpression, dataItem.Payload);
                    }
                    catch (Exception ex)
                    {
                        dataItem.DataPoint = null;
                        AddError(ex);
                    }
                }

                // apply display filter here if you want
                if (!string.IsNullOrEmpty(_displayValueExpression))
                {
                    try
                    {
                        dataItem.DisplayPoint = python.ExecuteExpression(_displayValueExpression, dataItem.Payload);
                    }
                    catch (Exception ex)
                    {
                        dataItem.DisplayPoint = null;
                        AddError(ex);
                    }
                }
                else
                {
                    // Unlike the data point, the display point is cleared whenever there is no
                    // display expression.
                    dataItem.DisplayPoint = null;
                }

                // execute the script if it is there
                if (!string.IsNullOrEmpty(_extraScript.Value))
                {
                    try
                    {
                        // The extra script receives the whole data item, not just the payload, so
                        // it can change any field. It runs last, so it sees the results of the
                        // colour, data and display expressions and can override them.
                        python.ExecuteExpression(_extraScript.Value, dataItem);
                    }
                    catch (Exception ex)
                    {
                        AddError(ex);
                    }
                }
            }
        }
    }
}
