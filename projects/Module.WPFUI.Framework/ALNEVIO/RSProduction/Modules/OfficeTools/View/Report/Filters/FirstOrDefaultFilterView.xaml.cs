/*
 * Loads its XAML layout and forwards a left click on a text block to the bound view model,
 * switching custom amount off.
 */
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using ALNEVIO.RSProduction.Framework.UI.View;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters
{
    public partial class FirstOrDefaultFilterView : UserControl, IFirstOrDefaultFilterView
    {
        public FirstOrDefaultFilterView()
        {
            InitializeComponent();            
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Does nothing unless a FirstOrDefaultFilterViewModel is bound, such as before the
            // data context is set.
            if (DataContext is FirstOrDefaultFilterViewModel)
            {
                (DataContext as FirstOrDefaultFilterViewModel).SetCustomAmount(false);                    
            }
        }
    }
}
