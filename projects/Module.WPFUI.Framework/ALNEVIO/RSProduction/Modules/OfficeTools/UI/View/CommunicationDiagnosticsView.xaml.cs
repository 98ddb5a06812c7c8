/*
 * Code-behind for a diagnostics view, and it only loads its XAML markup.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.View {
    public partial class CommunicationDiagnosticsView : UserControl, ICommunicationDiagnosticsView {
        #region constructor

        public CommunicationDiagnosticsView() {
            // An exception while loading the markup is swallowed, and the control is still
            // returned.
            try {
                InitializeComponent();
            }
            catch (Exception) {
            }
        }

        #endregion
    }
}
