/*
 * Restricts report data items to a time window chosen through a nested TimeFilterViewModel,
 * clipping each item's dimension intervals to the selected start and end. When the time filter
 * raises a change, the filter runs again and the UI is notified of TimeFilterSelection. The
 * selection, the visible relative interval types and the other options are stored as FilterSetting
 * properties and restored in the constructor by passing the item's DefaultSettings to
 * ParseSettings. ApplyFilter remembers the last bounds, so an unchanged window over an unchanged
 * source cancels execution instead of rebuilding the output.
 */
using DataRepositoryShared;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BrowsableAttribute = SLPropertyGrid.BrowsableAttribute;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
  public class IntervalTimeFilterViewModel : FilterViewModelBase
  {
    #region Fields

    /// <summary>
    /// The time filter
    /// </summary>
    TimeFilterViewModel _timeFilter;

    /// <summary>
    /// The include time in future
    /// </summary>
    private bool _includeTimeInFuture;

    /// <summary>
    /// Time of first setup
    /// </summary>
    private DateTime firstSetupTime = RSDateTime.Now;
    #endregion Fields   

    private bool _showRelativeIntervals = true;
    private string _visibleRelativeIntervalsSetting = "";

    private readonly object locker = new object();
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="IntervalTimeFilterViewModel" /> class.
    /// </summary>
    /// <param name="container">The container.</param>
    /// <param name="dispatcherHelper">The dispatcher helper.</param>
    /// <param name="item">The item.</param>
    /// <param name="context">The context.</param>
    public IntervalTimeFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
      : base(container, dispatcherHelper, item, context, loadFilterSettings: false)
    {
      // The time filter is resolved and subscribed before ParseSettings runs, because the
      // TimeFilterSelection and VisibleRelativeIntervalsSetting setters write straight into it.
      _timeFilter = container.Resolve<TimeFilterViewModel>();
      _timeFilter.TimeFilterChanged += _timeFilter_TimeFilterChanged;

      if (HasBackend)
      {
        // Only a new backend instance gets the default size of 800 by 150.
        if (BackendInstance.IsNew)
        {
          Width = 800;
          Height = 150;
        }
      }
      // Settings are parsed only for a saved item with a non-empty entity type ID; the dynamic
      // cast resolves DefaultSettings at runtime.
      if (item != null && !item.IsNew && item.EntityTypeID != Guid.Empty)
        ParseSettings(((dynamic)item).DefaultSettings);

      // Reset after parsing, so a freshly loaded filter starts out unmodified.
      IsDirty = false;
    }
    #endregion Constructors   

    private void _timeFilter_TimeFilterChanged(object sender, EventArgs e)
    {
      ExecuteFilter();
      NotifyPropertyChangedGUI(() => TimeFilterSelection);
    }

    #region Properties  

    public override string Name
    {
      get { return "Time interval filter"; }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Unsubscribing keeps the resolved time filter from calling into this instance after
        // disposal.
        _timeFilter.TimeFilterChanged -= _timeFilter_TimeFilterChanged;
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Gets or sets a value indicating whether the relative intervals are shown.
    /// </summary>
    [FilterSetting(true)]
    [Category("Visuals")]
    public bool ShowRelativeIntervals
    {
      get { return _showRelativeIntervals; }
      set
      {
        if (_showRelativeIntervals != value)
        {
          _showRelativeIntervals = value;
          if (_timeFilter != null)
            _timeFilter.ShowRelativeTypes = value;
        }
      }
    }

    /// <summary>
    /// Returns "*" when no subset is selected, and otherwise a list of IDs each followed by a
    /// semicolon: with two of five types selected it gives "id1;id2;".
    /// </summary>
    [FilterSetting]
    [Browsable(false)]
    public string VisibleRelativeIntervalsSetting
    {
      get
      {
        var onlyVisibleTypes = "*";
        if (_timeFilter != null)
        {
          var timetypes = model.GetItems(RSEntityTypes.RSTimeFilters).OrderBy(x => x.Caption);
          // Only the counts are compared, so any selection with fewer entries than the existing
          // time filter types counts as a subset.
          if (_timeFilter.SelectedTypes != null && _timeFilter.SelectedTypes.Count < timetypes.Count())
          {
            onlyVisibleTypes = "";
            foreach (var type in _timeFilter.SelectedTypes)
              onlyVisibleTypes += type.ID + ";";
          }
        }
        return onlyVisibleTypes;
      }
      set
      {
        // When the time filter has no selected types, the stored value is ignored.
        if (_timeFilter.SelectedTypes != null)
        {
          // An empty value or "*" selects every time filter type again.
          if (string.IsNullOrEmpty(value) || value == "*")
          {
            _timeFilter.SelectedTypes = model.GetItems(RSEntityTypes.RSTimeFilters).ToList();
            return;
          }
          var strList = value.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
          var list = new List<IRSProxyItem>();
          foreach (var str in strList)
          {
            Guid id = Guid.Empty;
            if (Guid.TryParse(str, out id))
            {
              // Tokens that are not GUIDs and IDs with no matching item are skipped; if none
              // remain, the selection becomes null.
              var item = model.GetItem(Guid.Empty, id);
              if (item != null)
                list.Add(item);
            }
          }
          if (list.Count < 1)
          {
            _timeFilter.SelectedTypes = null;
            return;
          }
          _timeFilter.SelectedTypes = list;
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether [include time in future].
    /// </summary>
    /// <value><c>true</c> if [include time in future]; otherwise, <c>false</c>.</value>
    [FilterSetting]
    [Category("Data")]
    public bool IncludeTimeInFuture
    {
      get { return _includeTimeInFuture; }
      set { _includeTimeInFuture = value; }
    }

    /// <summary>
    /// The last start date
    /// </summary>
    private DateTime _lastStartDate;

    /// <summary>
    /// The last end date
    /// </summary>
    private DateTime _lastEndDate;

    /// <summary>
    /// Gets or sets the time filter.
    /// </summary>
    /// <value>The time filter.</value>
    [Browsable(false)]
    public TimeFilterViewModel TimeFilter
    {
      get { return _timeFilter; }
      set { _timeFilter = value; }
    }

    protected override void OnContextSet()
    {
      // The relative type selection is shown only in design-time mode.
      if (_timeFilter != null)
        _timeFilter.ShowRelativeTypeSelection = Context != null && Context.DesignTimeMode == true;

      base.OnContextSet();
    }

    /// <summary>
    /// Gets or sets the time filter selection.
    /// </summary>
    /// <value>The time filter selection.</value>
    [FilterSetting]
    [Browsable(false)]
    public object TimeFilterSelection
    {
      get
      {
        string ret = "";
        // With no relative type, the value is "start|end" written with DateTime.ToString in the
        // current culture; otherwise it is the type's ID.
        if (_timeFilter.CurrentType == null)
        {
          ret = _timeFilter.SelectionStartDate.ToString() + "|" + _timeFilter.SelectionEndDate.ToString();
        }
        else
        {
          ret = _timeFilter.CurrentType.ID.ToString();
        }

        return ret;
      }
      set
      {
        if (value is IRSProxyItem)
          _timeFilter.CurrentType = (IRSProxyItem)value;
        else if (value is string && !string.IsNullOrEmpty(value as string))
        {
          // Only a value that splits into exactly two parts is applied as a start and end date.
          string[] values = (value as string).Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
          if (values.Count() == 2)
          {
            DateTime start = _timeFilter.SelectionStartDate;
            DateTime end = _timeFilter.SelectionEndDate;
            try
            {
              // The end is applied before the start, and each part only if it parses, so a bad
              // part keeps the previous bound.
              if (DateTime.TryParse(values[1], out end))
                _timeFilter.SelectionEndDate = end;
              if (DateTime.TryParse(values[0], out start))
                _timeFilter.SelectionStartDate = start;
            }
            catch { }
          }
        }
      }
    }
    #endregion Properties

    #region Methods

    /// <summary>
    /// Filters the data source.
    /// </summary>
    protected override void ApplyFilter()
    {
      // A null source gives a null output rather than an empty list.
      if (Source == null)
      {
        FilteredSource = null;
        return;
      }
      else
        FilteredSource = new List<ReportDataItem>();

      // The early exit is tested only at the first item that has intervals; items before it are
      // copied first.
      var boundsChecked = false;
      foreach (var item in Source)
      {
        var intervals = new List<DimensionInterval>();
        if (item.DimensionIntervals != null)
        {
          // Same bounds as last time and an unchanged source set cancelExecution and stop here.
          if (!boundsChecked && _lastStartDate == _timeFilter.SelectionStartDate && _lastEndDate == _timeFilter.SelectionEndDate && !sourceChangedSinceLastFiltering)
          {
            cancelExecution = true;
            return;
          }
          boundsChecked = true;
          // Unchanged bounds on a relative time filter are refreshed so they can move with the
          // current time.
          if (_lastStartDate == _timeFilter.SelectionStartDate && _lastEndDate == _timeFilter.SelectionEndDate && !TimeFilter.IsAbsoluteTime)
          {
            TimeFilter.RefreshTimeFilter();
          }
          _lastStartDate = _timeFilter.SelectionStartDate;
          _lastEndDate = _timeFilter.SelectionEndDate;

          var endDate = _timeFilter.SelectionEndDate;

          if (_lastEndDate != _lastStartDate && _lastEndDate.Hour == 0 && _lastEndDate.Minute == 0 && _lastEndDate > _lastStartDate)
            endDate = _lastEndDate;

          // The start is clamped to now in the time filter itself: a start of tomorrow becomes
          // now, and this is also what the next run compares against.
          if (!IncludeTimeInFuture && _timeFilter.SelectionStartDate > RSDateTime.Now)
            _timeFilter.SelectionStartDate = RSDateTime.Now;

          // The end is clamped only locally and does not change the time filter.
          if (!IncludeTimeInFuture && endDate > RSDateTime.Now)
            endDate = RSDateTime.Now;

          // The overlap is strict: for a window of 09:00 to 12:00, an interval from 08:00 to 10:00
          // is cloned and clipped to 09:00 to 10:00, while one ending at 09:00 is dropped.
          foreach (var interval in item.DimensionIntervals.Where(x => x.StartTime < endDate
              && x.EndTime > _timeFilter.SelectionStartDate))
          {
            var lInterval = interval.Clone(false);
            lInterval.StartTime = lInterval.StartTime < _timeFilter.SelectionStartDate ? _timeFilter.SelectionStartDate : lInterval.StartTime;
            lInterval.EndTime = lInterval.EndTime > endDate ? endDate : lInterval.EndTime;
            intervals.Add(lInterval);
          }

          // Items with no overlapping interval are left out, and kept items lose their payload.
          if (intervals.Count > 0)
            (FilteredSource as List<ReportDataItem>).Add(
              new ReportDataItem()
              {
                Payload = null,
                DimensionIntervals = intervals
              });
        }
        else
          (FilteredSource as List<ReportDataItem>).Add(new ReportDataItem(item));
      }
    }

    #endregion Methods
  }
}
