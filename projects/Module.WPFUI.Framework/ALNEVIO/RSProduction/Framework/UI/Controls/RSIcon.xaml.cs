/*
 * Declares the bindable IconPath and Fill properties of an icon user control and loads its markup
 * in the constructor.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls;
using ALNEVIO.RSProduction.Utils;
using System.Windows.Threading;

namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
    /// <summary>
    /// Interaction logic for RSIcon.xaml
    /// </summary>
    public partial class RSIcon : UserControl
    {
        public RSIcon()
        {
            // InitializeComponent loads the compiled markup; named elements are null until it
            // runs.
            InitializeComponent();
        }

        /// <summary>
        /// The default is a bare file name, not a qualified resource path.
        /// </summary>
        public static readonly DependencyProperty IconPathProperty =
      DependencyProperty.Register("IconPath",
      typeof(string),
      typeof(RSIcon), new PropertyMetadata("RSP-1color-32.png"));

        public string IconPath
        {
            get { return GetValue(IconPathProperty) as string; }
            set { SetValue(IconPathProperty, value); }
        }

        /// <summary>
        /// The default brush is a single grey (106, 106, 106) instance, shared by every RSIcon that
        /// does not set Fill.
        /// </summary>
        public static readonly DependencyProperty FillProperty =
  DependencyProperty.Register("Fill",
  typeof(System.Windows.Media.Brush),
  typeof(RSIcon), new PropertyMetadata(new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(106, 106, 106))));

        public Brush Fill
        {
            get { return (Brush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }
    }
}
