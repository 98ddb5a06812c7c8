using System;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{
    public abstract partial class FilterViewModelBase
    {
        /// <summary>
        /// The ID of the filter's item in the report template: the ID that the template's links
        /// name as their source and destination, and that saved settings are matched by.
        /// </summary>
        public Guid ID
        {
            get { return HasBackend ? (Guid)BackendInstance.ID : Guid.Empty; }
        }
    }
}
