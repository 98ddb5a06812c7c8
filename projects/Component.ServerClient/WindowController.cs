/*
 * Supplies the report module's child container with an IWindowController that opens nothing: every
 * popup method is empty and page view model loading yields null, so report code can call window
 * operations in the server process without showing any UI.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
using System.Collections.Generic;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Component.ServerClient
{
    public class WindowController : IWindowController
    {
        /// <summary>
        /// Callers receive null for any item or page.
        /// </summary>
        public IViewModelBase LoadPageViewModel(object item, object viewPage, Dictionary<string, object> extraParameters = null)
        {
            return null;
        }

        public void ShowDeleteEntitiesPopup(IEnumerable<IRSProxyItem> deleteItems, System.EventHandler<WindowClosedEventArgs> onClosed)
        {
        }

        public void ShowDeleteEntityPopup(IRSProxyItem currentItem, System.EventHandler<WindowClosedEventArgs> onClosed)
        {
        }

        public void ShowEditViewPopup(IRSProxyItem item, System.Action<object> windowClosed = null)
        {
        }

        public void ShowViewPopup(IViewModelBase viewModel, bool isModal = false, string title = "", System.Action afterCloseCallback = null, ContentControl owner = null, object icon = null, int width = 800, int height = 600, bool disposeOnClose = true, IRSProxyItem documentationItem = null, bool openInNewTab = false, bool fullScreen = false, bool resizable = false)
        {
        }
    }
}
