/*
 * Loads the wizard page's XAML and maps IView.DataContext onto the WPF DataContext, so the view
 * model set through IManualView is what the markup binds to.
 */
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Wizard.IO
{
    public partial class ManualView : UserControl, IManualView
    {
        public ManualView()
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
