/*
 * The operator panel's view, built from its markup, with its IView data context mapped onto the
 * control's own.
 */
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OperatorTools.View
{
    public partial class OperatorToolsMainView : UserControl, IOperatorToolsMainView
    {
        public OperatorToolsMainView()
        {
            InitializeComponent();
        }

        #region IView Members

        /// <summary>
        /// Implemented explicitly so IView callers reach the WPF DataContext that the view's
        /// bindings read.
        /// </summary>
        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }

        #endregion
    }
}
