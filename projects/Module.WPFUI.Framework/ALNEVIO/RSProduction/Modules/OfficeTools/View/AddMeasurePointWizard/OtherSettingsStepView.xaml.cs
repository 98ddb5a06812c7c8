/*
 * Code-behind for an other-settings wizard step view that implements both IOtherSettingsStepView
 * and IView; construction only builds the XAML-defined content.
 */
using System.Windows;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.AddMeasurePointWizard
{
    /// <summary>
    /// Interaction logic for OtherSettingsStepView.xaml
    /// </summary>
    public partial class OtherSettingsStepView : IOtherSettingsStepView, IView
    {
        #region Constructors

        public OtherSettingsStepView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
