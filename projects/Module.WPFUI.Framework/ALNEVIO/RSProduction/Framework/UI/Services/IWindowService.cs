/*
 * Declares the window service, which shows any view model in a popup window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.View;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using Telerik.Windows.Controls;
namespace ALNEVIO.RSProduction.Framework.UI.Services {
    public interface IWindowService {
        /// <summary>
        /// With no optional arguments, the popup is non-modal, 1366 by 768, closable, not
        /// maximized, and disposed when closed. Its title is empty and no owner is given. It opens
        /// in the same tab, because openInNewTab defaults to false.
        /// </summary>
        void ShowViewPopup(IViewModelBase viewModel, bool isModal = false, string title = "",
            Action afterCloseWindowCallback = null, bool maximized = false, ContentControl owner = null,
            bool disposeOnClose = true, bool canClose = true, object icon = null,
            int width = 1366, int height = 768, IRSProxyItem documentationItem = null, Boolean openInNewTab = false);
    }
}
