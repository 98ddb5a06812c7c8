/*
 * User control for IPopupView; the constructor loads its XAML.
 */
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.View
{
    public partial class PopupView : UserControl, IPopupView
    {
        public PopupView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A view model set through IView becomes the DataContext the popup's bindings read.
        /// </summary>
        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }
    }
}
