/*
 * WPF user control code-behind with no logic beyond loading its XAML and mapping IView's data
 * context onto the control's own.
 */
using ALNEVIO.RSProduction.Framework.UI.View;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.ChartView;

namespace Module.WPFUI.Framework.UI.View
{
    /// <summary>
    /// Interaction logic for PowerAnalyzerView.xaml
    /// </summary>
    public partial class PowerAnalyzerView : UserControl, IPowerAnalyzerView, IView
    {
        public PowerAnalyzerView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Explicit implementation, so callers reach it only through IView; it forwards to the
        /// inherited DataContext that bindings use.
        /// </summary>
        object IView.DataContext { get { return DataContext; } set { DataContext = value; } }
    }
}
