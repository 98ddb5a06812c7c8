/*
 * Builds the page from its XAML; the IView region forwards IView.DataContext to the control's own
 * DataContext, making a view model set via IOPCInformationView the bindings' source.
 */
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Wizard.IO
{
    public partial class OPCInformationView : UserControl, IOPCInformationView
    {
        public OPCInformationView()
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
