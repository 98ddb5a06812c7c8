using System.Windows;
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.View;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters
{
    public partial class TextInputFilterView : UserControl, ITextInputFilterView
    {
        public TextInputFilterView()
        {
            InitializeComponent();
        }

        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }

        /// <summary>
        /// Leaving the text box runs the filter's focus-lost command (which runs the filter when
        /// its setting says so).
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (DataContext is TextInputFilterViewModel)
            {
                (DataContext as TextInputFilterViewModel).ExecuteOnFocusLost.Execute(null);
            }
        }
    }
}
