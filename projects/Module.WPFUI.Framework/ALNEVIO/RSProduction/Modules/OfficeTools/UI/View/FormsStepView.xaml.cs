/*
 * XAML control registered under IFormsStepView; construction only loads the markup.
 */
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.View
{
    public partial class FormsStepView : UserControl, IFormsStepView
    {
        public FormsStepView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Explicit IView member passing straight through to the control's own DataContext
        /// property.
        /// </summary>
        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }
    }
}
