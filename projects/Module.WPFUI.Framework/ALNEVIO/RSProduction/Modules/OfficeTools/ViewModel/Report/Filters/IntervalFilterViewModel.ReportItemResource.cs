namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    using ALNEVIO.RSProduction.Framework.Data.Model;
    using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
    using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
    using Microsoft.Practices.Unity;
    using System.Windows.Media;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.ScheduleView;

    /// <summary>
    /// Filter ressources by interval filter
    /// </summary>
    public partial class IntervalFilterViewModel : FilterViewModelBase
    {
        /// <summary>
        /// Appointment for display of IntervalItem
        /// </summary>
        public partial class RSIntervalAppointment : AppointmentBase
        {
        }

        /// <summary>
        /// Ressource for display of IntervalItem
        /// </summary>
        public class RSReportItemResource : Resource
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="RSReportItemResource"/> class.
            /// </summary>
            public RSReportItemResource()
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="RSReportItemResource"/> class.
            /// </summary>
            /// <param name="reportitem">Reporting item</param>
            public RSReportItemResource(ReportDataItem reportitem, string name)
                : base(name)
            {
                // reportitem must not be null, because its Color is read on the next line.
                this.Item = reportitem;
                // A missing colour becomes transparent so the resource still has a colour to draw
                // with. This is written onto the passed item itself, so every holder of that item
                // sees it. An item that already has a colour keeps it.
                if (this.Item.Color == null)
                    this.Item.Color = Colors.Transparent;
            }

            /// <summary>
            /// The item of the resource
            /// </summary>
            public ReportDataItem Item { get; set; }
        }
    }
}
