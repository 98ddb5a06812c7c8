/*
 * A WPF window whose constructor only builds its XAML-defined content.
 */
using System.Windows;

namespace RSButlerTrayApplication.Views
{
    public partial class SettingsView : Window
    {
        public SettingsView()
        {
            InitializeComponent();
        }
    }
}
