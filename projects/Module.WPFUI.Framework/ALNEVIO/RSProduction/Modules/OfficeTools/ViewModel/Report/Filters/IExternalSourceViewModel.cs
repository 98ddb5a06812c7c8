/*
 * Declares a named external source view model that supplies report data items.
 */
using System;
using System.Collections.Generic;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Framework.Data.Model;
namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public interface IExternalSourceViewModel : IViewModelBase
    {
        String Name { get; }

        IEnumerable<ReportDataItem> Source { get; set; }
        
    }
}
