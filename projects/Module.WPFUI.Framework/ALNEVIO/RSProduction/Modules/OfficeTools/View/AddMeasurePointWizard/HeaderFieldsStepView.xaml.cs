/*
 * Code-behind for a header-fields wizard step view; its constructor only builds the XAML-defined
 * content via InitializeComponent.
 */
using System.Windows;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.AddMeasurePointWizard
{
    /// <summary>
    /// Interaction logic for HeaderFieldsStepView.xaml
    /// </summary>
    public partial class HeaderFieldsStepView : IHeaderFieldsStepView
    {
        #region Constructors

        public HeaderFieldsStepView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
