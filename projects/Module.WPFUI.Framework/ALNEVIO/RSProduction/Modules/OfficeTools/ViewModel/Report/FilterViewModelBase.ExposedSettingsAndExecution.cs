namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{
  using System;
  using System.Collections.Concurrent;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Linq;
  using System.Threading;
  using System.Windows;

  using ALNEVIO.RSProduction.Framework.Data.Model;
  using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
  using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters;
  using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Layout;
  using Newtonsoft.Json.Linq;
  using ALNEVIO.RSProduction.Utils.JSON;
  using Framework.UI.Model;
  using ALNEVIO.RSProduction.Utils;
  

  /// <summary>
  /// Base view model for report filters. Inherits from the ReportItemViewModelBase and implements the IFilterViewModel interface
  /// </summary>
  public abstract partial class FilterViewModelBase : ReportItemViewModelBase, IFilterViewModel
  {
    #region OfficeTools

    /// <summary>
    /// Toggles if the filter is exposed.
    /// </summary>
    [FilterSetting( soft: true )]
    [System.ComponentModel.Category( "Behind the scenes" )]
    public bool IsExposed
    {
      get { return isExposed; }
      set
      {
        if( isExposed != value )
        {
          isExposed = value;
          NotifyPropertyChangedGUI( () => IsExposed );
        }
      }
    }

    /// <summary>
    /// The order in which the filter is exposed.
    /// </summary>
    [FilterSetting( soft: true )]
    [System.ComponentModel.Category( "Behind the scenes" )]
    public int ExposeOrder
    {
      get { return exposeOrder; }
      set
      {
        if( exposeOrder != value )
        {
          exposeOrder = value;
          NotifyPropertyChangedGUI( () => ExposeOrder );
        }
      }
    }

    /// <summary>
    /// Toggles if filter is disabled.
    /// </summary>
    [FilterSetting( soft: true )]
    [System.ComponentModel.Category( "Behind the scenes" )]
    public bool DisableFilterExecution
    {
      get { return disableFilterExecution; }
      set
      {
        if( disableFilterExecution != value )
        {
          disableFilterExecution = value;
          NotifyPropertyChangedGUI( () => DisableFilterExecution );
        }
      }
    }

    /// <summary>
    /// If this property is set to true the filter will be executed when the report is loaded
    /// </summary>
    [FilterSetting( soft: true )]
    [System.ComponentModel.Category( "Behind the scenes" )]
    [System.ComponentModel.Description( "If true the filter will be executed explicitly when the report has been opened" )]
    public bool ExecuteOnReportLoaded
    {
      get
        {
        return _executeOnReportLoaded;
        }
      set
        {
        // Unlike the other settings, this setter raises no change notification.
        _executeOnReportLoaded = value;
        }
    }

    /// <summary>
    /// Dynamically saved JSON object settings.
    /// </summary>
    [FilterSetting( soft: false )]
    [System.ComponentModel.Category( "Behind the scenes" )]
    [System.ComponentModel.Description( "Dynamically saved JSON object settings" )]
    public string JsonSettings
    {
      get { return _jsonSettings; }
      set
      {
        if( _jsonSettings != value )
        {
          _jsonSettings = value;
          JsonObject = null;
        }
      }
    }

    private void JsonObject_PropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
    {
      if( jsonObject != null )
      {
        // Keeps JsonSettings in step with edits made inside the JObject and writes the field
        // directly, so the setter's equality check is bypassed.
        _jsonSettings = JsonService.SerializeToJSON( jsonObject );
        NotifyPropertyChangedGUI( () => JsonSettings );
      }
    }

    private void LoadJObjectFromSettings()
    {
      try
      {
        JsonObject = JsonService.ParseJSON( _jsonSettings );
      }
      catch( Exception ex )
      {
        env.Log.Error( $"Unable to parse Json from: {_jsonSettings}", ex );
      }
    }

    public JObject JsonObject
    {
      get
      {
        // The JObject is parsed on first access. If parsing fails, jsonObject stays null and every
        // later get parses and logs again.
        if( jsonObject == null ) LoadJObjectFromSettings();
        return jsonObject;
      }
      set
      {
        if( jsonObject != value )
        {
          // The old object is unhooked first, so its later edits can no longer rewrite
          // JsonSettings.
          if( jsonObject != null )
          {
            jsonObject.PropertyChanged -= JsonObject_PropertyChanged;
          }
          jsonObject = value;
          NotifyPropertyChangedGUI( () => JsonObject );
          if( jsonObject != null )
          {
            jsonObject.PropertyChanged += JsonObject_PropertyChanged;
          }
        }
      }
    }

    /// <summary>
    /// Executes the filter.
    /// </summary>
    /// <param name="sendSourceChanged">A value indicating whether the source changed message should be sent.</param>
    public void Execute( bool sendSourceChanged = true )
    {
      // Prevent possibility of multiple executions when
      // multiple user made changes are being handled
      lock( isExecutingLock ) // Don't want to run multiple instances at the same time
      {
        // Filter is only applied when it isn't disabled
        if( !DisableFilterExecution )
        {
          // Counts every run that is not disabled, while executions counts only runs recorded with
          // ShowDebug on.
          numberOfExecutions++;
          isExecuting = true;
          IsBusy = true;
          try
          {
            // Reset before ApplyFilter so that ApplyFilter can cancel this run; a cancelled run
            // skips tagging, sets no HasExecuted and sends no event.
            cancelExecution = false;

            //1. Apply filter which results in changed FilteredSource property
            DateTime start = DateTime.Now;

            ApplyFilter();

            if( ShowDebug )
            {
              // Converts milliseconds to seconds, e.g. 2500 ms gives 2.5.
              RecordExecution( ( DateTime.Now - start ).TotalMilliseconds / 1000 );

              NotifyPropertyChangedGUI( () => FilterDebug );
            }

            // NOTA BENE: Implementation of the ApplyFilter may set sourceChangedSinceLastFiltering to true again
            sourceChangedSinceLastFiltering = false;

            if( !cancelExecution )
            {
              //2. Make sure all items are tagged as having been filtered
              if( FilteredSource != null && Source != null )
              {
                // The first source item's AppliedFilters stand for the filters already applied
                // upstream; they are copied onto output items that lack them.
                var oldDataItem = Source.FirstOrDefault(); // Need this to get applied filters

                // ToList takes a snapshot, so tagging works on a fixed set even if FilteredSource
                // is a lazy sequence.
                FilteredSource.ToList()
                              .ForEach( newDataItem =>
                                        {
                                          // add IFilter to the filter property of the ReportDataItem if it isn't already there
                                          if( !newDataItem.AppliedFilters.Contains( this ) )
                                          {
                                            if( oldDataItem != null )
                                            {
                                              // The difference is taken into a list before any
                                              // Add, so the adds do not change the sequence being
                                              // read.
                                              foreach( var af in oldDataItem.AppliedFilters.Except( newDataItem.AppliedFilters ).ToList() )
                                              {
                                                newDataItem.AppliedFilters.Add( af );
                                              }
                                            }

                                            // This filter is added after the inherited ones, only
                                            // once per item, because the Contains check above
                                            // skips items already tagged.
                                            newDataItem.AppliedFilters.Add( this );
                                          }
                                        } );
              }

              HasExecuted = true;

              //3. Send event saying source was changed
              if( sendSourceChanged )
              {
                SendFilteredSourceChangedEvent();
              }
            }
          }
          catch( Exception ex )
          {
            env.Log.UnhandledException( ex );
          }
          finally
          {
            isExecuting = false;
            IsBusy = false;
            // BusyIndicatorActive is raised in finally so the indicator clears even when
            // ApplyFilter throws.
            NotifyPropertyChangedGUI( () => BusyIndicatorActive );
          }
        }
        else
        {
          // A disabled filter passes Source through unchanged but still counts as executed and
          // notifies, so dependent filters keep receiving data.
          FilteredSource = Source;
          HasExecuted = true;

          if( sendSourceChanged )
          {
            SendFilteredSourceChangedEvent();
          }
        }
      }
    }

    private void AddExecutionToChildren( FilterViewModelBase child, FilterExecution execution )
    {
      child.FilterDebug.AddParentExecution( execution );
      foreach( FilterViewModelBase grandChild in child.ChildFilters )
      {
        AddExecutionToChildren( grandChild, execution );
      }
    }

    private void RecordExecution( double seconds )
    {
      executions++;

      var execution = new FilterExecution
                      {
                        ExecutionTimeSeconds = seconds,
                        Name = "(" + Name + ") " + Signature,
                        Executions = executions,
                        Filter = this,
                        Error = lastError
                      };

      // An error is attached to exactly one recorded execution and then cleared.
      lastError = null;

      // Invoke blocks until the debug entry is added on the dispatcher, so the execution record is
      // in place before Execute continues.
      dispatcherHelper.Invoke( () =>
                               {
                                 FilterDebug.AddExecution( execution );

                                 foreach( FilterViewModelBase child in ChildFilters )
                                 {
                                   // Every descendant, not only direct children, gets the parent's
                                   // execution in its debug list.
                                   AddExecutionToChildren( child, execution );
                                 }
                               } );
    }

    public void AddError( Exception ex )
    {
      if( ShowDebug )
      {
        AddError( new FilterError
                  {
                    Description = ex.Message,
                    Filter = this,
                    Name = "(" + Name + ") " + Signature,
                    Timestamp = DateTime.Now
                  } );
      }
    }

    public void AddError( FilterError error )
    {
      if( ShowDebug )
      {
        // Only the filter that raised the error keeps it as lastError; children receive it for
        // display only.
        if( error.Filter == this )
        {
          lastError = error;
        }

        // We use invoke instead of posting because if an exception occurs, and we 
        // add debug info asynchronously, the debug info will be lost and we won't
        // know what filter caused the exception.
        dispatcherHelper.Invoke( () =>
                                 {
                                   FilterDebug.AddError( error );

                                   foreach( FilterViewModelBase child in ChildFilters )
                                   {
                                     // Recurses through the child's own AddError, so the whole
                                     // subtree gets the error, but only those filters with
                                     // ShowDebug on.
                                     child.AddError( error );
                                   }
                                 } );
      }
    }

    /// <summary>
    /// Returns the settingsString after the necessary replacements.
    /// </summary>
    /// <returns>The settingsString.</returns>
    public virtual string GetSettingsString()
    {
      // FilterSettings is the name passed to the shared settings serializer.
      return this.GetSettingsString( this, "FilterSettings" );
    }

    public void ExecuteFilter()
    {
      if( Context != null && Context.DesignTimeMode )
      {
        // At design time the filter runs synchronously on this call.
        if( IsLoading || isExecuting || !allowExecution ) return; // allow only for design time

        Execute();
      }
      else if( !ToBeExecuted && !IsLoading && !isExecuting && allowExecution && RequestFilterExecution != null )
      {
        // At run time the owner is only asked to schedule execution, and not if a run is already
        // queued, loading or in progress.
        RequestFilterExecution( this, new RequestExecutionEventArgs() );
      }
    }

    public void HandleConnectedFilterChangeEvent( object source,
                                                  FilteredSourceChangedArgs args )
    {
      // DiffSource must be built before Source is overwritten below, because it compares the old
      // Source with the new data.
      if( useDiffSource && Context != null && !Context.DesignTimeMode )  // Generates DiffSource in GuiContext only if the parent has generated a new Source
      {
        DiffSource = GenerateDiffSource( Source as List<ReportDataItem>,
                                         args.FilteredSource as List<ReportDataItem> );
      }
      Source = args.FilteredSource;
      if( !IsLoading && Context != null && Context.DesignTimeMode )// only in this case filters are updated by UI-Thread-independent Design time Execute calls instead of triggers from event FilteredSourceChanged from DataSource Filter
      {
        ExecuteFilter();
      }
    }

    public virtual void ParseSettings( string settingsString,
                                       bool keepDirty = false,
                                       bool loadBaseSettings = true )
    {
      this.ParseSettings( this, settingsString, loadBaseSettings );

      if( !keepDirty )
      {
        // The parsed string becomes the baseline that later dirty checks compare against.
        settingsCompareString = settingsString;
        IsDirty = false;
      }
      else
      {
        if( BackendInstance != null )
        {
          settingsCompareString = "abcdef"; // will receive IsDirty = true when parse is ready
        }
        IsDirty = true;
      }
    }

    public virtual void SaveDefaultSettings()
    {
      if( BackendInstance != null )
      {
        BackendInstance.DefaultSettings = GetSettingsString();
        // After saving, the saved defaults become the baseline, so the filter is clean.
        settingsCompareString = BackendInstance.DefaultSettings;
      }
      IsDirty = false;
    }

    public void SendFilteredSourceChangedEvent()
    {
      if( FilteredSourceChanged != null )
      {
        FilteredSourceChanged( this, new FilteredSourceChangedArgs { Source = this, FilteredSource = FilteredSource } );
      }
    }

    /// <see cref="https://msdn.microsoft.com/en-us/library/b1yfkh5e(v=vs.100).aspx"/>
    protected override void Dispose( bool disposing )
    {
      disposing = true;

      if( jsonObject != null )
      {
        jsonObject.PropertyChanged -= JsonObject_PropertyChanged;
      }
      if( FilterDebug != null )
      {
        FilterDebug.Dispose();
      }
      FilterDebug = null;
      DisposeReportDataItems();
      diffSource = null;
      // Each child's Dispose disposes its own children in turn, so the whole tree is released.
      childFilters.ForEach( x => x.Dispose() );
      LayoutInstance = null;
      PropertyChanged -= propertyChangedEventHandler;
      SetRequestExecutionAction( null );

      base.Dispose( disposing );
    }

    protected void DisposeReportDataItems( bool resetSource = false )
    {
      if( resetSource )
      {
        foreach( var dataItem in source )
        {
          dataItem.Dispose();
        }
        try
        {
          ( (List<ReportDataItem>)source ).Clear();
        }
        catch { }
      }
      // FilteredSource is skipped when it is the same object as Source, as after a disabled run,
      // so the items it shares with Source are not disposed here.
      if( filteredSource != null && filteredSource != source )
      {
        foreach( var dataItem in filteredSource )
        {
          dataItem.Dispose();
        }
        try
        {
          // Only a List can be cleared in place; any other sequence is dropped by reference
          // instead.
          if( filteredSource is List<ReportDataItem> )
          {
            ( (List<ReportDataItem>)filteredSource ).Clear();
          }
          else
          {
            filteredSource = null;
          }
        }
        catch { }
      }
    }

    protected void FilterViewModelBase_PropertyChanged( object sender, PropertyChangedEventArgs e )
    {
      if( e != null )
      {
        if( e.PropertyName == "IsBusy" )
        {
          NotifyPropertyChangedGUI( () => BusyIndicatorActive );
        }

        // Only properties marked with FilterSetting, including inherited ones, can make the filter
        // dirty.
        if( this.GetPropertiesWithAttribute( typeof( FilterSetting ), true )
                .FirstOrDefault( x => x.Name == e.PropertyName )
                != null )
        {
          if( Layout != Guid.Empty )
          { // It is not the active Layout-Editor spec so "on the fly changes" need to be applied
            // Size, position and stacking order changes are layout geometry and leave the settings
            // clean.
            if( e.PropertyName != "Width"      // changing of this property should not make filter dirty
            &&  e.PropertyName != "Height"
            &&  e.PropertyName != "Position"
            &&  e.PropertyName != "ZOrder" )
            {
              IsDirty = true;
            }
          }
          else if( e.PropertyName != "ZOrder" )
          {
            // Without a layout, only a layout editor becomes dirty.
            if( this is LayoutEditorViewModel )
            {
              IsDirty = true;
            }
          }
        }
      }
    }

    protected override void PopupServiceAttached()
    {
    }

    #endregion
  }
}
