/*
 * Code-behind for a user control that builds its visual tree from its XAML markup. It exposes the
 * WPF data context through the IView interface, so code holding only an IView can attach the view
 * model that the markup binds to.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using ALNEVIO.RSProduction.Framework.UI.View;
using Telerik.Windows.Controls;
using ALNEVIO.RSProduction.Framework.Data;
using Newtonsoft.Json;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters
{
    public interface IApplicationStateToPayloadFilterView : IView { }

    public partial class ApplicationStateToPayloadFilterView : UserControl, IApplicationStateToPayloadFilterView
    {
        public ApplicationStateToPayloadFilterView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Explicit implementation of IView, so the member is visible only through an IView
        /// reference; reads and writes go straight to the control's WPF DataContext.
        /// </summary>
        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }
    }
}
