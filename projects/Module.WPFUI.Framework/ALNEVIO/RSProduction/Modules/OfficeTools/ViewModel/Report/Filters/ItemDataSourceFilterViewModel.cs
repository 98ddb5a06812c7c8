/*
 * Builds report data from every item of a chosen entity type, with one grouped ReportDataItem per
 * item that carries the item as its payload. A Python expression may then run over that list.
 * Changing the type or the expression runs the filter again through ExecuteFilter, and the filter
 * also runs when the report loads if _executeOnReportLoaded is set.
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

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
  public class ItemDataSourceFilterViewModel : FilterViewModelBase
  {
    #region Fields

    private IEnumerable<ReportDataItem> _selectedItems = null;
    private IRSProxyItem _Selectedtype = null;
    private RSPythonString _filterExpression = new RSPythonString();

    #endregion Fields

    #region  Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ItemDataSourceFilterViewModel" /> class.
    /// </summary>
    /// <param name="container">The container.</param>
    /// <param name="dispatcherHelper">The dispatcher helper.</param>
    /// <param name="item">The item.</param>
    /// <param name="context">The context.</param>
    public ItemDataSourceFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
      : base(container, dispatcherHelper, item, context, loadFilterSettings: true)
    {
      if (HasBackend)
      {
        if (BackendInstance.IsNew)
        {
          // Only a new backend instance gets the default size of 200 by 50.
          Width = 200;
          Height = 50;
        }

        // Entity definitions are sorted by caption to offer the types to choose from.
        EntityTypes = model.GetItems(RSEntityTypes.RSEntityDefinition).OrderBy(x => x.Caption).ToList();

        // Runs directly so FilteredSource is filled at construction; with no type selected, it
        // gets an empty list.
        ApplyFilter();
      }
    }

    internal override void OnReportLoaded()
    {
      base.OnReportLoaded();
      if (_executeOnReportLoaded)
        ExecuteFilter();
    }

    #endregion Constructors

    #region Properties   

    public override string Name
    {
      get { return "Item DataSource"; }
    }

    [FilterSetting]
    [Category("Data")]
    public RSPythonString FilterExpression
    {
      get { return _filterExpression; }
      set
      {
        // The filter runs again only when the expression differs from the current one.
        if(_filterExpression != value)
        {
          _filterExpression = value;
          ExecuteFilter();
          NotifyPropertyChangedGUI(() => FilterExpression);
        }        
      }
    }

    public List<IRSProxyItem> EntityTypes { get; set; }

    [FilterSetting]
    [Category("Data")]
    public IRSProxyItem SelectedType
    {
      get { return _Selectedtype; }
      set
      {
        // Unlike FilterExpression, this setter runs the filter even if the same type is assigned
        // again.
        _Selectedtype = value;
        ExecuteFilter();
        NotifyPropertyChangedGUI(() => SelectedType);
      }
    }

    #endregion Properties

    #region Methods

    /// <summary>
    /// Builds the filtered source from the items of the selected type
    /// </summary>
    protected override void ApplyFilter()
    {
      List<ReportDataItem> items = new List<ReportDataItem>();

      // With no selected type, FilteredSource becomes an empty list, not null.
      if (SelectedType != null)
      {
        IEnumerable<IRSProxyItem> entities = new List<IRSProxyItem>();
        // Without a model there are no entities, so the result is empty.
        if (model != null)
          entities = model.GetItems(SelectedType.ID).ToList();

        foreach (var item in entities)
          items.Add(new ReportDataItem()
          {
            GroupCaption = item.Caption,
            IsGrouped = true,
            GroupEntity = item,
            Payload = item
          });

        if (!string.IsNullOrEmpty(_filterExpression.Value))
        {
          try
          {
            // The expression receives the item list; if it throws, the error is logged and the
            // list is still used as it stands.
            python.ExecuteExpression(_filterExpression.Value, items);
          }
          catch(Exception ex)
          {
            env?.Log?.Error("While executing python", ex, "ItemDataSourceFilterViewModel::ApplyFilter");
          }
        }
      }
      FilteredSource = items;
    }

    #endregion Methods   
  }
}
