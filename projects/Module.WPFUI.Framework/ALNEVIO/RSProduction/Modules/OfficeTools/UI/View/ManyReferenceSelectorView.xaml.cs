/*
 * XAML control registered as IManyReferenceSelectorView; the constructor loads the markup.
 */
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.View
{
    public partial class ManyReferenceSelectorView : UserControl, IManyReferenceSelectorView
    {
        public ManyReferenceSelectorView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A view model assigned through IView becomes the control's DataContext and thus the
        /// source for its bindings.
        /// </summary>
        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }
    }
}
