/*
 * A touch counter holding a long Value. The minus button decrements it but stops at zero, and the
 * plus button increments it with no upper limit.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace ALNEVIO.RSProduction.Framework.UI.Controls.Touch
{
    public partial class RSNumericSpinner : UserControl
    {
        public RSNumericSpinner()
        {
            InitializeComponent();
        }
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(long), typeof(RSNumericSpinner), new PropertyMetadata(null));
        public long Value
        {
            get { return (long)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Zero is the floor for taps: at 0, minus does nothing. A negative Value set by binding is
        /// likewise left unchanged by minus.
        /// </summary>
        private void minus_button_click(object sender, RoutedEventArgs e)
        {
            if (Value > 0)
                Value--;
        }

        private void plus_button_click(object sender, RoutedEventArgs e)
        {
            Value++;
        }
    }
}
