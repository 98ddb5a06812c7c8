// Views the office tools module registers and opens: code-only controls (no XAML) bound to
// their view models through the DataContext, and the view interfaces they are registered under.
using System;
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace Library.Reports.View.Report
{
    public interface IEditReportView : IView
    {
    }
}
