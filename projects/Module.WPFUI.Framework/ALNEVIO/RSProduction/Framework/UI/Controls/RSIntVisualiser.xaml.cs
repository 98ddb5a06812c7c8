/*
 * Shows an integer from 1 to 4 as four rectangles. Each change to Value runs a callback that
 * resets all four to transparent. It then fills the first Value of them with the Fill brush, in
 * the order top-left, top-right, bottom-left, bottom-right.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
    public partial class RSIntVisualiser : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(String propertyName)
        {

            if (null != PropertyChanged)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));

            }
        }

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Value property
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
           DependencyProperty.Register(
               "Value",
               typeof(int),
               typeof(RSIntVisualiser),
               new PropertyMetadata(new PropertyChangedCallback(valuePropChangedCallback)));

        #region Public Dependency Property Wrappers

        /// <summary>
        /// WPF does not call this for the default value 0, so the rectangles keep their XAML fills
        /// until Value first changes.
        /// </summary>
        private static void valuePropChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d != null) (d as RSIntVisualiser).SetRectangles();
        }
        public int Value
        {
            get { return (int) this.GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }


        #endregion
        #endregion


        public RSIntVisualiser()
        {
            InitializeComponent();
        }
        private void SetRectangles()
        {
            // Despite its name, this brush is fully transparent white, because its alpha is 0.
            SolidColorBrush gray = new SolidColorBrush( System.Windows.Media.Color.FromArgb(0,255,255,255));
            this.topLeft.Fill = gray;
            this.topRight.Fill = gray;
            this.bottomLeft.Fill = gray;
            this.bottomRight.Fill = gray;
            // For example, Value 3 fills top-left, top-right and bottom-left and leaves
            // bottom-right transparent. A value of 0, any negative number and anything above 4
            // leave all four transparent.
            switch (this.Value)
            {
                case 1:
                    this.topLeft.Fill = this.Fill;
                    break;
                case 2:
                    this.topLeft.Fill = this.Fill;
                    this.topRight.Fill = this.Fill;
                    break;
                case 3:
                    this.topLeft.Fill = this.Fill;
                    this.topRight.Fill = this.Fill;
                    this.bottomLeft.Fill = this.Fill;
                    break;
                case 4:
                    this.topLeft.Fill = this.Fill;
                    this.topRight.Fill = this.Fill;
                    this.bottomLeft.Fill = this.Fill;
                    this.bottomRight.Fill = this.Fill;
                    break;
                default:
                    this.topLeft.Fill = gray;
                    this.topRight.Fill = gray;
                    this.bottomLeft.Fill = gray;
                    this.bottomRight.Fill = gray;
                    break;
            }
        }
        /// <summary>
        /// A read-only property rather than a dependency property, so the colour cannot be set from
        /// XAML; each read creates a new green brush.
        /// </summary>
        public Brush Fill
        {
            get {
                return new SolidColorBrush(Colors.Green);
            }
        }
    }
}
