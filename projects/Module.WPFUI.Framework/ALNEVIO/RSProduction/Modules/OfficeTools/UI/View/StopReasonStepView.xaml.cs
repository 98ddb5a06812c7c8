/*
 * Code-behind of the IStopReasonStepView control; its layout is XAML loaded by the constructor.
 */
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.View
{
    public partial class StopReasonStepView : UserControl, IStopReasonStepView
    {
        public StopReasonStepView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Forwards to the inherited DataContext, which every binding in the markup uses as its
        /// source.
        /// </summary>
        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }
    }
}
