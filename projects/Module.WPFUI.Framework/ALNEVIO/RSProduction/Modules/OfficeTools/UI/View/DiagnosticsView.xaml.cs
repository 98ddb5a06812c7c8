/*
 * Code-behind for a diagnostics view that only loads its XAML markup.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.View {
    public partial class DiagnosticsView : UserControl, IDiagnosticsView {
        #region constructor

        public DiagnosticsView() {
            // Markup load errors are swallowed here.
            try {
                InitializeComponent();
            }
            catch (Exception) {
            }
        }

        #endregion
    }
}
