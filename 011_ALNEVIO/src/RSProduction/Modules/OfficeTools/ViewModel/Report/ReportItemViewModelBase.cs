using System;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{
    /// <summary>
    /// Base of the items placed on a report (filters and layouts): the backend record it was built
    /// from and the render context it runs in.
    /// </summary>
    public abstract class ReportItemViewModelBase : ViewModelBase
    {
        protected ReportItemViewModelBase(IUnityContainer container, IRSProxyItem item, RenderContext context)
            : base(container)
        {
            BackendInstance = item as dynamic;
            Context = context;
        }
    }
}
