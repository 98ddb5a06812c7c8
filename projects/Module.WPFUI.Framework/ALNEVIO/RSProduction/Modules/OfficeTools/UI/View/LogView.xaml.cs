/*
 * Code-behind for a log view whose constructor only loads the XAML markup.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.View {
    public partial class LogView : UserControl, ILogView {
        #region constructor

        public LogView() {
            // Markup load errors are swallowed.
            try {
                InitializeComponent();
            }
            catch (Exception) {
            }
        }

        #endregion
    }
}
