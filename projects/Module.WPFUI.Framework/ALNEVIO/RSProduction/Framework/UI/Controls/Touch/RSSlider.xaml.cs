/*
 * Draws a fill whose pixel width follows Percentage as a fraction of LayoutRoot's set width. A
 * click moves the fill to the pointer and writes the matching fraction back to Percentage.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace ALNEVIO.RSProduction.Framework.UI.Controls.Touch
{
    public partial class RSSlider : UserControl
    {
        public static readonly DependencyProperty PercentageProperty =
            DependencyProperty.Register("Percentage", typeof(double), typeof(RSSlider), new PropertyMetadata(PercentageChangedProp));

        public RSSlider()
        {
            InitializeComponent();
        }

        #region properties

        public double Percentage
        {
            get { return (double)GetValue(PercentageProperty); }
            set { SetValue(PercentageProperty, value); }
        }
        #endregion
        private void PercentageChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Uses LayoutRoot.Width, the explicitly set width, not the rendered one. For example,
            // a width of 200 and a Percentage of 0.25 give 50 pixels, and Convert.ToInt32 rounds
            // fractional results to a whole pixel.
            int fourFree = Convert.ToInt32(LayoutRoot.Width * Percentage);
            Selected.Width = new GridLength(fourFree,GridUnitType.Pixel);
        }
        private static void PercentageChangedProp(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as RSSlider).PercentageChanged(d, e);
        }
        private void LayoutRoot_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A click at x = 50 on a width of 200 sets Percentage to 0.25. That fires
            // PercentageChanged, which sets the fill width again to about the same value.
            double x = e.GetPosition(LayoutRoot).X;
            Selected.Width = new GridLength(x, GridUnitType.Pixel);
            Percentage = Selected.Width.Value / LayoutRoot.Width;
        }

    }
}
