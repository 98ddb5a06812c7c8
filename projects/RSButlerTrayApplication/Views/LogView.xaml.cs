/*
 * A WPF window whose constructor only builds its XAML-defined content.
 */
using System.Windows;

namespace RSButlerTrayApplication.Views
{
    public partial class LogView : Window
    {
        public LogView()
        {
            InitializeComponent();
        }
    }
}
