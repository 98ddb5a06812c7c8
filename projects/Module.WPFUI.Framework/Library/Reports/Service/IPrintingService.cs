/*
 * Printing contract that registers system printers and prints one or many reports, an already
 * loaded print object or element, or a print job collection. Each call takes optional callbacks, a
 * printer choice and a page media size.
 */
using System;
using System.Collections.Generic;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using PageOrientation = Library.Reports.Service.PageOrientation;

namespace Library.Reports.Service
{
    public interface IPrintingService
    {
        void AddSystemPrinters();
        /// <summary>
        /// Takes a page orientation, an optional hosting grid and parameters, a loaded callback
        /// receiving an int and a printed callback. The print name defaults to "RS Production".
        /// </summary>
        void PrintReports(List<object> reports, PageOrientation pageOrientation, Grid containingGrid = null, List<object> parameters = null, Action<int> reportLoaded = null, Action reportPrinted = null, object printer = null, bool defaultPrinter = false, string printName = "RS Production", int? pageMediaSize = null);
        void PrintReport(object report, PageOrientation pageOrientation, Grid containingGrid = null, object parameters = null, Action<int> reportLoaded = null, Action reportPrinted = null, object printer = null, bool defaultPrinter = false, string printName = "RS Production", int? pageMediaSize = null);
        void PrintLoadedReport(PrintObject printObject, Action reportPrinted = null, object printer = null, bool defaultPrinter = false, string printName = "RS Production", int? pageMediaSize = null);
        void PrintLoadedReport(FrameworkElement frameworkElement, Action reportPrinted = null, object printer = null, bool defaultPrinter = false, string printName = "RS Production", int? pageMediaSize = null);
        /// <summary>
        /// Uses the collection's own printer unless usePrintJobCollectionPrinter is passed as
        /// false.
        /// </summary>
        void PrintPrintJobCollection(object printJobCollection, Grid containingGrid = null, Action<int> reportLoaded = null, Action reportPrinted = null, bool usePrintJobCollectionPrinter = true, string printName = "RS Production", int? pageMediaSize = null);
    }

    public enum PageOrientation
    {
        Landscape,
        Portrait,
        Printer
    }
}
