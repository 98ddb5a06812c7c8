using ALNEVIO.RSProduction.Utils;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Library.GUIControls.Model;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.ObjectBuilder2;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Data.Core;
using Library.GUIControls;
using Library.DataProxy;
using Library.WPF.Utils.Data;
using Newtonsoft.Json;

namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
    /// <summary>
    /// Interaction logic for RSPulseIndicator.xaml.
    /// </summary>
    public partial class RSPulseIndicator : UserControl
    {
        /// <summary>
        /// Only loads the XAML, a grid holding one rectangle. This class defines no properties or
        /// behaviour in code.
        /// </summary>
        public RSPulseIndicator()
        {
            this.InitializeComponent();
                    }
    }
}
