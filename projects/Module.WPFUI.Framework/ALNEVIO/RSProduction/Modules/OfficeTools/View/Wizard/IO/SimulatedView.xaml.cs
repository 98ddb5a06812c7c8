/*
 * Loads the wizard page's markup and, in the IView region, forwards IView.DataContext to WPF's
 * DataContext, so a view model set through ISimulatedView becomes what the XAML binds to.
 */
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Wizard.IO
{
    public partial class SimulatedView : UserControl, ISimulatedView
    {
        public SimulatedView()
        {
            InitializeComponent();
        }

        #region IView Members

        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }

        #endregion
    }
}
