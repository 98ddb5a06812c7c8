/*
 * Code-behind for a toolbar user control whose constructor loads the XAML-defined layout through
 * InitializeComponent and which declares two button click handlers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report
{
    public partial class ReportEditorToolbar : UserControl
    {
        public ReportEditorToolbar()
        {
            InitializeComponent();
        }

        private void RadButton_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void RadButton_Click_1(object sender, RoutedEventArgs e)
        {
            
        }
    }
}
