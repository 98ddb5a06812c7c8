/*
 * Internal contract that loads and renders a report collection, then passes the render containers
 * to a callback, with extraRenderTime defaulting to 15000.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;
using System.Windows.Threading;
using Microsoft.Win32;

namespace Library.Reports.Service
{
    internal interface IReportRenderService
    {
        void LoadAndRenderReports(object reportCollection, Action<List<ReportRenderContainer>> reportsLoadedAndRendered, int extraRenderTime = 15000);
    }
}
