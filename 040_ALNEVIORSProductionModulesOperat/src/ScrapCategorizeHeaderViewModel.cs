using System.Windows;

using ALNEVIO.RSProduction.Framework.Core;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Library.DataProxy.RepositoryContext.ProductionDataRepositoryContext.Model;
using ALNEVIO.RSProduction.Library.DataProxy.RepositoryContext.ProductionDataRepositoryContext.Repository;
using ALNEVIO.RSProduction.Library.Specific.WPF.Implementation;
using ALNEVIO.RSProduction.Library.Utils.UtilsType;
using ALNEVIO.RSProduction.Modules.OperatorTools.View;
using ALNEVIO.RSProduction.Modules.WorkInstructionRepresentation.ActivityImplementation;
using ALNEVIO.RSProduction.Modules.WorkInstructionRepresentation.Controls;
using ALNEVIO.RSProduction.Modules.WorkInstructionRepresentation.WindowsAndDialog;
using Microsoft.Practices.Unity;
using Prism.Commands;

namespace ALNEVIO.RSProduction.Modules.OperatorTools.ViewModel
{
    /// <summary>
    /// ScrapCategorize事務視圖模型
    /// </summary>
    public class ScrapCategorizeHeaderViewModel : BaseHeaderViewModel
    {
        /// <summary>
        /// Only the Unity container is handed to BaseHeaderViewModel, so any setup this header gets
        /// at construction happens in the base. The environment and view arguments still have to be
        /// resolvable from the container for Unity to build this class.
        /// </summary>
        public ScrapCategorizeHeaderViewModel(IUnityContainer container, IEnvironment environment,
            IScrapCategorizeHeaderView view)
            : base(container)
        {

        }
    }
}
