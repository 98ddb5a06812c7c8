// Views the office tools module registers and opens: code-only controls (no XAML) bound to
// their view models through the DataContext, and the view interfaces they are registered under.
using System;
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UX2020.View
{
    public interface IReportsDashboardView : IView
    {
    }

    public interface ITabPopupView : IView
    {
    }

    public interface IUserNewsContentView : IView
    {
    }

    public class ReportsDashboardView : UserControl, IReportsDashboardView
    {
    }

    public class UserNewsContentView : UserControl, IUserNewsContentView
    {
    }
}
