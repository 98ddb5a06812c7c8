/*
 * Code-behind of the start view: it loads its XAML and passes IView's DataContext straight through
 * to the control's own, for the interface it is registered under.
 */
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Generic
{
    public partial class RSStartView : UserControl, IRSStartView
    {
        public RSStartView()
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
