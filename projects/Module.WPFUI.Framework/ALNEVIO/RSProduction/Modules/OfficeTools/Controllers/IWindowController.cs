/*
 * Declares the office tools window controller, which shows view models in popups, opens edit and
 * delete dialogs, and builds page view models.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ALNEVIO.RSProduction.Framework.Collections;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using Telerik.Windows.Controls;
using ICommand = System.Windows.Input.ICommand;
using System.Windows.Controls;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.Controllers {
    public interface IWindowController {
        /// <summary>
        /// The defaults differ from IWindowService.ShowViewPopup: the size is 798 by 598, and
        /// disposeOnClose comes after the size. Fullscreen, resizable, modal and new-tab options
        /// all default to false, so named arguments are needed when moving calls between the two
        /// interfaces.
        /// </summary>
        void ShowViewPopup(IViewModelBase viewModel, Boolean isModal = false, String title = "",
            Action afterCloseCallback = null, ContentControl owner = null,
            Object icon = null, Int32 width = 798, Int32 height = 598,
            Boolean disposeOnClose = true, IRSProxyItem documentationItem = null, Boolean openInNewTab = false, Boolean fullScreen = false, Boolean resizable = false);
        void ShowEditViewPopup(IRSProxyItem item, Action<Object> windowClosed = null);
        /// <summary>
        /// Item, page and extra parameters are untyped. The dictionary defaults to null.
        /// </summary>
        IViewModelBase LoadPageViewModel(Object item, Object viewPage, Dictionary<String, Object> extraParameters = null);
        /// <summary>
        /// onClosed receives Telerik's WindowClosedEventArgs. The plural overload takes a sequence
        /// of items.
        /// </summary>
        void ShowDeleteEntityPopup(IRSProxyItem deleteItem, EventHandler<WindowClosedEventArgs> onClosed);
        void ShowDeleteEntitiesPopup(IEnumerable<IRSProxyItem> deleteItems, EventHandler<WindowClosedEventArgs> onClosed);
    }
}
