/*
 * Applies filter overrides from XML, gathers everything the grid report can print, and raises an
 * event recording how long the report took to open. OverrideFilterSettings finds filters by GUID,
 * hands each one its settings and marks it dirty. Reading PrintableObjects merges local print
 * objects with those from report collections, templates and collection canvases. As a side effect,
 * that read also sets MultiPrint, SinglePrintableObject and DumbPrint, so those flags are only
 * current after the getter has run. SendReportOpenedEvent raises an opened event carrying
 * totalMillisecondLoadDuration, inline on the server and on a background task elsewhere.
 */
using System;

using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Printing;
using Telerik.Windows.Controls;
using Newtonsoft.Json;

using System.Xml.Serialization;


using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.GridView;

using System.Xml.Linq;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Data.Model;

using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.View;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Layout;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Infrastructure.Event;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters;
using Library.GUIControls.Controls;
using Microsoft.Win32;
using System.Windows.Resources;
using Telerik.Windows.Controls.DragDrop;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{
    public partial class GridReportViewModel : ALNEVIO.RSProduction.Framework.UI.ViewModel.ViewModelBase, IGridReportViewModel
    {
        /// <summary>
        /// Expects XML whose root has FilterSetting children, each with a Guid attribute and a
        /// FilterSettings child element. Entries whose Guid does not parse, or that match no
        /// filter, are skipped. If two entries carry the same GUID, both are applied in document
        /// order, so the later one is parsed last.
        /// </summary>
        public void OverrideFilterSettings(string _overrideSettings)
        {
            foreach (XElement overrideFilter in XElement.Parse(_overrideSettings).Elements("FilterSetting"))
            {
                Guid filterGuid;
                // Find filter with them guid.

                if (Guid.TryParse(overrideFilter.Attribute("Guid").Value.ToString(), out filterGuid))
                {
                    // Only the first filter whose backend ID equals the GUID receives the
                    // override.
                    FilterViewModelBase filterToFind = _filters.Where(x => x.BackendInstance.ID == filterGuid).FirstOrDefault();

                    if (filterToFind != null)
                    {
                        // Passes the whole FilterSettings element, including its own tag, as the
                        // settings string.
                        filterToFind.ParseSettings(overrideFilter.Element("FilterSettings").ToString(), true, false);

                        // Marks the filter as changed after its settings are replaced.
                        filterToFind.IsDirty = true;
                    }



                }


            }




        }


        /// <summary>
        /// True when the report has no printable objects and printing falls back to the grid
        /// itself; it is recomputed on each read of PrintableObjects.
        /// </summary>
        public bool DumbPrint { get; set; }

        
        /// <summary>
        /// Set by the PrintableObjects getter to GridView when there is nothing else to print.
        /// </summary>
        public Object SinglePrintableObject { get; set; }

        /// <summary>
        /// Builds a fresh list on every read, in a fixed order: local objects, then report
        /// collections, then templates, then collection canvases.
        /// </summary>
        public List<PrintObject> PrintableObjects
        {
            get
            {

                List<PrintObject> printableObjects = new List<PrintObject>();
                printableObjects.AddRange(localPrintObjects);

                // dynamically load print outs for report collections
                foreach (ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.ReportCollectionFilterViewModel reportCollection in this.reportCollections)
                {
                    printableObjects.AddRange(reportCollection.PrintableObjects);
                }


                // dynamically load print outs for report templates
                foreach (dynamic reportTemplate in this.reportTemplates)
                {
                    
                    // Templates and canvases are bound dynamically, so each is only expected at
                    // runtime to expose a PrintableObjects sequence.
                    printableObjects.AddRange(reportTemplate.PrintableObjects);
                }

                // dynamically load print outs for report collection canvases
                foreach (dynamic reportCollectionCanvas in this.reportCollectionCanvases)
                {
                    printableObjects.AddRange(reportCollectionCanvas.PrintableObjects);
                }



                   bool newDumpValue = false;

                   // Any printable object switches to multi-print; with none, the grid view
                   // becomes the single printable object.
                   MultiPrint = printableObjects.Count > 0;
                   if (!MultiPrint)
                   {
                       if (printableObjects.Count > 0)
                       {
                           SinglePrintableObject = printableObjects.FirstOrDefault();
                       }
                       else
                       {
                           SinglePrintableObject = GridView;
                           newDumpValue = true;

                       }
                   }

                
                   // DumbPrint therefore ends up true exactly when the list is empty.
                   newDumpValue = !MultiPrint;

                   // Print property notifications fire only when DumbPrint actually changes, not
                   // on every read.
                   if (newDumpValue != this.DumbPrint)
                   {
                       DumbPrint = newDumpValue;
                       NotifyPrintProperties();
                   }

                return printableObjects;
                
            }


            
        }

        /// <summary>
        /// Events are raised only for plain template reports: if any filter is a collection, canvas
        /// or template filter, or ReportTemplateItem is null, nothing is sent.
        /// </summary>
        public void SendReportOpenedEvent()
        {
            if (_environment.IsServer)
            {
                // Any failure while creating or raising the event is logged, not rethrown.
                try
                {
                    // Step 1 Send off event
                    if (!Filters.Any(x => x is ReportCollectionCanvasViewModel || x is ReportCollectionFilterViewModel || x is ReportTemplateFilterViewModel)
                        && _environment != null && _eventDispatcher != null && this.ReportTemplateItem != null)
                    {
                        dynamic reportEvent = _environment.Model.CreateNew(RSEntityTypes.RSReportOpenedEvent);
                        reportEvent.MillisecondsToOpen = totalMillisecondLoadDuration;
                        reportEvent.ReportTemplate = this.ReportTemplateItem;
                        
                        _eventDispatcher.RaiseEvent(reportEvent);
                    }
                }
                catch (Exception ex)
                {
                    _log.Error("Error casting RSReportOpenedEvent", ex, "SendReportOpenedEvent");
                }
            }
            else
            {
                // Off the server the same work runs on the thread pool, so the caller returns
                // before the event is raised and errors are only logged there.
                Task.Run(() =>
                    {
                        try
                        {
                            // Step 1 Send off event
                            if (!Filters.Any(x => x is ReportCollectionCanvasViewModel || x is ReportCollectionFilterViewModel || x is ReportTemplateFilterViewModel)
                                && _environment != null && _eventDispatcher != null && this.ReportTemplateItem != null)
                            {
                                dynamic reportEvent = _environment.Model.CreateNew(RSEntityTypes.RSReportOpenedEvent);
                                reportEvent.MillisecondsToOpen = totalMillisecondLoadDuration;
                                reportEvent.ReportTemplate = this.ReportTemplateItem;

                                _eventDispatcher.RaiseEvent(reportEvent);
                            }
                        }
                        catch (Exception ex)
                        {
                            _log.Error("Error casting RSReportOpenedEvent", ex, "SendReportOpenedEvent");
                        }
                    });
                
            }
        }

        /// <summary>
        /// Set by the PrintableObjects getter when at least one printable object exists.
        /// </summary>
        public bool MultiPrint { get; set; }

        /// <summary>
        /// If report has a layout.
        /// </summary>
        public bool HasLayout { get; set; }

    
        public bool CurrentReportIsNew
        {
            get
            {
                // Returns true when there is no report item or when its Parts collection has
                // entries; it is false only for an existing item with no parts.
                if (_reportItem == null || _reportItem.Parts.Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
                              
            }
        }



        
    }

}
