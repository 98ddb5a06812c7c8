/*
 * A popup window model built on TabbedWindowModel that exposes an icon, an upper-cased title, a
 * context title, a documentation item and a hosted user control for binding. The constructor
 * forwards all services to the base class, keeps its own references and resolves the logger from
 * the container. The Icon, DocumentationItem, Title and ContextTitle setters notify only when the
 * value differs, while ContentView notifies on every set. PopupService reaches the popup API by
 * casting the base View.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.Services;
using ALNEVIO.RSProduction.Framework.UI;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel;
using Microsoft.Practices.Unity;
using Module.WPFUI.Framework.Services;
using System;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UX2020.ViewModel
{
    public class TabbedPopupViewModel : TabbedWindowModel
    {
        private ILog log;
        private readonly IViewModelService viewModelService;
        private readonly IDispatcherHelper dispatcher;
        private readonly ISecurityService securityService;
        private readonly IUnityContainer container;
        private readonly IMessenger messenger;
        private readonly IEnvironment environment;
        private string icon = "/RSPResource;component/Images/Icons/preferences.png";
        private string title = "";
        private string contextTitle = "";
        private IRSProxyItem documentationItem;
        private System.Windows.Controls.UserControl contentView;
        
        /// <summary>
        /// The logger is resolved here, so ILog must be registered in the container before this
        /// view model is built.
        /// </summary>
        public TabbedPopupViewModel(IUnityContainer container, IMessenger messenger, IEnvironment environment, IViewModelService viewModelService, IDispatcherHelper dispatcher, ISecurityService securityService) : base(container, messenger, environment, viewModelService, dispatcher, securityService)
        {
            this.container = container;
            this.log = container.Resolve<ILog>();
            this.viewModelService = viewModelService;
            this.container = container;
            this.messenger = messenger;
            this.environment = environment;
            this.dispatcher = dispatcher;
            this.securityService = securityService;
        }

        public string Icon
        {
            get { return icon; }
            set
            {
                if (icon != value)
                {
                    icon = value;
                    NotifyPropertyChanged(() => Icon);
                }
            }
        }
        public IRSProxyItem DocumentationItem
        {
            get { return documentationItem; }
            set
            {
                if (documentationItem != value)
                {
                    documentationItem = value;
                    NotifyPropertyChangedGUI(() => DocumentationItem);
                }
            }
        }
        public System.Windows.Controls.UserControl ContentView
        {
            get { return contentView; }
            // There is no equality check here, so assigning the same control again still raises
            // the notification.
            set
            {
                contentView = value;
                NotifyPropertyChanged(() => ContentView);
            }
        }

        /// <summary>
        /// The field is cleared directly, so no ContentView change notification is raised during
        /// disposal, and the reference is dropped before the base class disposes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            contentView = null;
            base.Dispose(disposing);
        }

        public IPopupService PopupService
        {
            // Throws InvalidCastException when View holds something that does not implement
            // IPopupService; a null View gives null.
            get { return (IPopupService)View; }
        }
        public string Title
        {
            get
            {
                // Upper-cased with the current culture on each read, while the setter compares the
                // raw value, so a change in letter case alone still notifies.
                return title.ToUpper();
            }
            set
            {
                if (title != value)
                {
                    title = value;
                    NotifyPropertyChanged(() => Title);
                    
                }

            }
        }
        public string ContextTitle
        {
            get
            {
                // Compares with the raw title, not the upper-cased one: title "Orders" with
                // context "Orders" gives an empty string, but context "ORDERS" is returned.
                // Setting Title raises no ContextTitle notification.
                if (contextTitle == title)
                {
                    return "";
                }
                return contextTitle;
            }
            set
            {
                if (contextTitle != value)
                {
                    contextTitle = value;
                    NotifyPropertyChanged(() => ContextTitle);
                }
            }
        }
    }
}
