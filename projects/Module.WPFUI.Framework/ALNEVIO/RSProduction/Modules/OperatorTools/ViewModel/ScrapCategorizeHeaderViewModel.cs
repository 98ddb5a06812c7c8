/*
 * Scrap categorization header view model; it derives from BaseHeaderViewModel and adds nothing, so
 * its behavior is whatever the base class provides.
 */
using System.Windows;

using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OperatorTools.View;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Modules.OperatorTools.ViewModel
{
    /// <summary>
    /// ScrapCategorize事務視圖模型
    /// </summary>
    public class ScrapCategorizeHeaderViewModel : BaseHeaderViewModel
    {
        /// <summary>
        /// Of the three arguments, only the container reaches the base class.
        /// </summary>
        public ScrapCategorizeHeaderViewModel(IUnityContainer container, IEnvironment environment,
            IScrapCategorizeHeaderView view)
            : base(container)
        {

        }
    }
}
