/*
 * Code-behind of the terminal type screen, registered as ISelectTerminalTypeView for
 * SelectTerminalTypeViewModel.
 */
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.ClientStartup.View
{
    public partial class SelectTerminalTypeView : UserControl, ISelectTerminalTypeView
    {
        public SelectTerminalTypeView()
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
