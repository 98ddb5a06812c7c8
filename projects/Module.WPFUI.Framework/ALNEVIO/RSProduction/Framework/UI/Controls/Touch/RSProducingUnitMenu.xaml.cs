/*
 * Menu control that declares one string dependency property, registered as
 * ProducingUnitMenuModels, for its markup to bind to, and otherwise only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace ALNEVIO.RSProduction.Framework.UI.Controls.Touch
{
    public partial class RSProducingUnitMenu : UserControl
    {
        /// <summary>
        /// The registered name matches the CLR wrapper ProducingUnitMenuModels rather than the
        /// field name.
        /// </summary>
        public static readonly DependencyProperty ProducingUnitModelsProperty =
            DependencyProperty.Register("ProducingUnitMenuModels", typeof(string), typeof(RSProducingUnitMenu), new PropertyMetadata(null));

        public string ProducingUnitMenuModels
        {
            get { return (string)GetValue(ProducingUnitModelsProperty); }
            set { SetValue(ProducingUnitModelsProperty, value); }
        }

        public RSProducingUnitMenu()
        {
            InitializeComponent();
        }

    }
}
