/*
 * Code-behind of the search control: it loads its XAML and maps IView.DataContext onto the
 * control's DataContext, under the same IRSStartView interface as the start view.
 */
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Generic
{
    public partial class RSSearch : UserControl, IRSStartView
    {
        public RSSearch()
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
