/*
 * Code-behind of the IIOStepView control, whose whole layout lives in XAML loaded at construction.
 */
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.View
{
    public partial class IOStepView : UserControl, IIOStepView
    {
        public IOStepView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// IView's DataContext is the control's own, inherited by the elements declared in XAML.
        /// </summary>
        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }
    }
}
