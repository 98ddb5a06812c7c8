/*
 * The about window, whose layout is loaded from its markup on construction.
 */
using System.Windows;

namespace RSButlerTrayApplication.Views
{
    public partial class AboutView : Window
    {
        public AboutView()
        {
            InitializeComponent();
        }
    }
}
