/*
 * Code-behind for a user control that only loads its XAML layout through InitializeComponent; it
 * declares no properties, events or handlers of its own.
 */
using ALNEVIO.RSProduction.Utils;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Library.GUIControls.Model;
using System.Windows;
using System.Windows.Controls;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Library.GUIControls;
using Library.DataProxy;
using Newtonsoft.Json;

namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
    /// <summary>
    /// Interaction logic for RSPulseIndicator.xaml.
    /// </summary>
    public partial class RSPulseIndicator : UserControl
    {
        public RSPulseIndicator()
        {
            this.InitializeComponent();
                    }
    }
}
