/*
 * A check box with no caption. Tapping the image toggles IsChecked, and the IsChecked change
 * callback swaps the exposed Color brush: white for checked and black for unchecked. Color is a
 * dependency property so the XAML can bind a fill to it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ALNEVIO.RSProduction.Framework.UI.Controls.Touch
{
    public partial class RSCheckboxNoCaption : UserControl
    {
        /// <summary>
        /// The two brushes are created once per control and reused on every toggle, rather than
        /// allocated each time.
        /// </summary>
        private SolidColorBrush _unChecked = new SolidColorBrush(Colors.Black);
        private SolidColorBrush _checked = new SolidColorBrush(Colors.White);
        
        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool), typeof(RSCheckboxNoCaption), new PropertyMetadata(OnIsCheckedChanged));

        private static void OnIsCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RSCheckboxNoCaption)d).SetColor();
        }



        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof(SolidColorBrush), typeof(RSCheckboxNoCaption), new PropertyMetadata(null));
        public SolidColorBrush Color
        {
            get { return (SolidColorBrush)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public RSCheckboxNoCaption()
        {
            InitializeComponent();
            // Starts with the checked brush. The IsChecked default of false does not fire the
            // change callback, so the color stays white until IsChecked first changes.
            Color = _checked;
        }

        private void SetColor()
        {
            if (IsChecked)
                Color = _checked;
            else
                Color = _unChecked;
        }

        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A tap flips IsChecked; the IsChecked change callback repaints the rectangle.
            IsChecked = !IsChecked;
        }
    }
}
