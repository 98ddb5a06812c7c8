/*
 * Declares how view models are obtained from a page menu item or from a navigate message.
 */
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Framework.Infrastructure.Messages;

namespace Module.WPFUI.Framework.Services
{
    public interface IViewModelService
    {
        /// <summary>
        /// Only the page is required. Item and parameters default to null; the toolbar and view
        /// model cloning default to on.
        /// </summary>
        IViewModelBase GetViewModelFromPage(PageMenuItem page, object item = null, bool useToolBar = true, bool cloneVM = true,
            object parameters = null);

        IViewModelBase GetViewModelFromNavigateMessage(NavigateMessage msg);
    }
}
