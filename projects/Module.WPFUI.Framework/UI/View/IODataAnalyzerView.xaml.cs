/*
 * WPF user control code-behind that loads its XAML and exposes its data context through IView.
 */
using ALNEVIO.RSProduction.Framework.UI.View;
using System.Windows;
using System.Windows.Controls;

namespace Module.WPFUI.Framework.UI.View
{
    /// <summary>
    /// Interaction logic for IODataAnalyzerView.xaml
    /// </summary>
    public partial class IODataAnalyzerView : UserControl, IIODataAnalyzerView, IView
    {
        public IODataAnalyzerView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Reads and writes the control's own DataContext, so XAML bindings see values set through
        /// IView.
        /// </summary>
        object IView.DataContext { get { return DataContext; } set { DataContext = value; } }
    }
}
