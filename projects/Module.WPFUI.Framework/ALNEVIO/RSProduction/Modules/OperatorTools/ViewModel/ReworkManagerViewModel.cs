using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OperatorTools.View;
using Microsoft.Practices.Unity;
using System.Windows;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls;

namespace ALNEVIO.RSProduction.Modules.OperatorTools.ViewModel
{
    public partial class ReworkManagerViewModel : ALNEVIO.RSProduction.Framework.UI.ViewModel.ViewModelBase
    {
    }
}
