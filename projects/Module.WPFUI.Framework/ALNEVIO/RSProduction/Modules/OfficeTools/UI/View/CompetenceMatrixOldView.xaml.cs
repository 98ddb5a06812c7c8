/*
 * Code-behind for a competence matrix view. Its constructor only loads the XAML markup.
 */
using System;
using System.Windows.Controls;
using Telerik.Windows.Controls.GridView;

using System.Windows;
using System.Windows.Media.Animation;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.View {
    public partial class CompetenceMatrixOldView : UserControl, ICompetenceMatrixViewOld {

        #region constructor

        public CompetenceMatrixOldView() {
            // Any failure in InitializeComponent is swallowed, so the control can exist without
            // its markup content.
            try {
                InitializeComponent();
            }
            catch (Exception) {
            }
        }

        #endregion
    }
}
