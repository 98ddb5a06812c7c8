/*
 * Code-behind of the installation selection screen, registered as IInstallationSelectionView for
 * InstallationSelectionViewModel.
 */
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.ClientStartup.View
{
    public partial class InstallationSelectionView : UserControl, IInstallationSelectionView
    {
        public InstallationSelectionView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Forwards IView to the control's DataContext, so the markup's bindings read the view
        /// model.
        /// </summary>
        object IView.DataContext { get { return DataContext; } set { DataContext = value; } }
    }
}
