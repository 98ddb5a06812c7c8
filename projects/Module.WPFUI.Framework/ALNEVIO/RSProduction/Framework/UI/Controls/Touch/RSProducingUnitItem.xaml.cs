/*
 * Declares Text and Color dependency properties for the item's markup to bind to, and loads that
 * markup in the constructor. No code here reads either value or reacts when it changes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Automation;


namespace ALNEVIO.RSProduction.Framework.UI.Controls.Touch
{
    public partial class RSProducingUnitItem : UserControl
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(RSProducingUnitItem), new PropertyMetadata(null));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof(System.Windows.Media.Color), typeof(RSProducingUnitItem), new PropertyMetadata(null));

        public System.Windows.Media.Color Color
        {
            get { return (System.Windows.Media.Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public RSProducingUnitItem()
        {
            // InitializeComponent loads the compiled XAML and connects its named elements, so it
            // must run before any of those elements are used.
            InitializeComponent();
        }

    }
}
