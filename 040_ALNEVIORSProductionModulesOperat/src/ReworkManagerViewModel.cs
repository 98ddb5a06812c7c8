using ALNEVIO.RSProduction.Framework.Core;
using ALNEVIO.RSProduction.Framework.UI.Command;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Library.DataProxy.RepositoryContext.ProductionDataRepositoryContext.Exceptions;
using ALNEVIO.RSProduction.Library.DataProxy.RepositoryContext.ProductionDataRepositoryContext.Model;
using ALNEVIO.RSProduction.Library.DataProxy.RepositoryContext.ProductionDataRepositoryContext.Repository;
using ALNEVIO.RSProduction.Library.Zalmedex.WPF.Utils;
using ALNEVIO.RSProduction.Library.WPF.Utils;
using ALNEVIO.RSProduction.Library.Specific.WPF.Implementation;
using ALNEVIO.RSProduction.Library.Utils.UtilsType;
using ALNEVIO.RSProduction.Modules.WorkInstructionRepresentation.ActivityImplementation;
using ALNEVIO.RSProduction.Modules.WorkInstructionRepresentation.Controls;
using ALNEVIO.RSProduction.Modules.OperatorTools.View;
using Microsoft.Practices.Unity;
using Prism.Commands;
using System.Windows;
using Telerik.Windows.Controls.GridView;
using ALNEVIO.RSProduction.Library.Zalmedex.WPF.Utils.Helper;
using ALNEVIO.RSProduction.Modules.WorkInstructionRepresentation.WindowsAndDialog;
using Telerik.Windows.Controls;

namespace ALNEVIO.RSProduction.Modules.OperatorTools.ViewModel
{
    public partial class ReworkManagerViewModel : ALNEVIO.RSProduction.Framework.UI.ViewModel.ViewModelBase
    {
    }
}
