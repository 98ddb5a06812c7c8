/*
 * Code-behind of the IMeasurePointsStepView control; its layout is all XAML, loaded on
 * construction.
 */
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.View
{
    public partial class MeasurePointsStepView : UserControl, IMeasurePointsStepView
    {
        public MeasurePointsStepView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Forwards to FrameworkElement.DataContext, which the child elements inherit for binding.
        /// </summary>
        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }
    }
}
