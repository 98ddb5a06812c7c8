/*
 * Turns user actions on the application's link, editor and page controls into popup windows and
 * navigation requests, and builds the confirmation dialogs shown before deleting entities. The
 * constructor registers WPF class handlers for routed events on those control types, plus one
 * messenger subscription. Most handlers follow the same path: cast the event args, mark them
 * handled, resolve a view model from the Unity container using constructor-parameter overrides,
 * and pass it to ShowViewPopup. ShowViewPopup forwards to the injected window service.
 * ShowEditViewPopup and LoadPageViewModel decide between a configured edit or create page and the
 * generic details view. The delete popups turn each item's outgoing references into counted list
 * entries that a XAML view loaded from the model can bind to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ALNEVIO.RSProduction.Framework.UI.Controls;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.UI.Model;
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using System.Windows;
using ALNEVIO.RSProduction.Framework.Services;
using ALNEVIO.RSProduction.Framework.UI.Services;
using Telerik.Windows.Controls;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Utils;
using System.Collections;
using ALNEVIO.RSProduction.Framework.Infrastructure.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Messages;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel;
using Module.WPFUI.Framework.Services;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.Controllers
{
    /// <summary>
    /// Holds no mutable state of its own, only the services injected at construction. Every routed
    /// event handled here reaches it through the class handlers the constructor registers.
    /// </summary>
    public class WindowController : IWindowController
    {
        /// <summary>
        /// Injected dependencies, assigned once in the constructor and read by the handlers and
        /// popup builders below.
        /// </summary>
        readonly IUnityContainer container;
        readonly IEnvironment environment;
        readonly IWindowService windowService;
        readonly IMessenger messenger;
        readonly IViewModelService viewModelService;
        readonly ILocalizationService localizationService;

        /// <summary>
        /// Win32 shell call, used in this class only by OnOpenExternalPage to hand a URL to the
        /// shell's default handler.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("shell32.dll")]
        private static extern IntPtr ShellExecute(IntPtr hwnd, string lpOperation, string lpFile, string lpParameters, string lpDirectory, int nShowCmd);

        /// <summary>
        /// WPF keeps class handlers per control type for the whole application, so once this
        /// constructor runs, every instance of these control types anywhere in the UI routes its
        /// events to this object. This happens without any per-control wiring.
        /// </summary>
        public WindowController(IUnityContainer container, IEnvironment environment, IWindowService windowService, IMessenger messenger, ILocalizationService localizationService, IViewModelService viewModelService)
        {
            this.container = container;
            this.environment = environment;
            this.windowService = windowService;
            this.localizationService = localizationService;
            this.messenger = messenger;
            this.viewModelService = viewModelService;

            // navigation
            EventManager.RegisterClassHandler(typeof(RSLink), RSLink.NavigateEvent, new RoutedEventHandler(OnNavigate));
            // Browse and create-new on an RSLink are handled separately from plain navigation, but
            // all three read the same reference and property data from their args.
            EventManager.RegisterClassHandler(typeof(RSLink), RSLink.BrowseEvent, new RoutedEventHandler(OnBrowse));
            EventManager.RegisterClassHandler(typeof(RSLink), RSLink.CreateNewEvent, new RoutedEventHandler(OnCreateNew));
            // Edit string
            EventManager.RegisterClassHandler(typeof(RSLocalizedString), RSLocalizedString.BrowseEvent, new RoutedEventHandler(OnEditString));
            // Shows details for an entity link, which may carry the item itself or only its Guid;
            // see OnOpenDetails.
            EventManager.RegisterClassHandler(typeof(RSEntityLink), RSEntityLink.ShowDetailsEvent, new RoutedEventHandler(OnOpenDetails));
            // HTML
            EventManager.RegisterClassHandler(typeof(RSHtmlLink), RSHtmlLink.OpenEditorEvent, new RoutedEventHandler(OnOpenHtmlEditor));
            //Expression
            EventManager.RegisterClassHandler(typeof(RSExpressionLink), RSExpressionLink.OpenEditorEvent, new RoutedEventHandler(OnOpenExpressionEditor));
            // XAML
            EventManager.RegisterClassHandler(typeof(RSXamlLink), RSXamlLink.OpenEditorEvent, new RoutedEventHandler(OnOpenXamlEditor));
            // Path
            EventManager.RegisterClassHandler(typeof(RSPathLink), RSPathLink.OpenEditorEvent, new RoutedEventHandler(OnOpenPathEditor));
            EventManager.RegisterClassHandler(typeof(RSPathLink), RSPathLink.NavigateEvent, new RoutedEventHandler(OnNavigateToPath));
            // Workflow
            EventManager.RegisterClassHandler(typeof(RSWorkflowLink), RSWorkflowLink.OpenEditorEvent, new RoutedEventHandler(OnOpenWorkflowEditor));
            // Python
            EventManager.RegisterClassHandler(typeof(RSPythonLink), RSPythonLink.OpenEditorEvent, new RoutedEventHandler(OnOpenPythonEditor));
            //Open External Page
            EventManager.RegisterClassHandler(typeof(RSWebLinkButton), RSWebLinkButton.OpenExternalPageEvent, new RoutedEventHandler(OnOpenExternalPage));
            // Two different control types share one handler, so both must raise
            // OpenExternalPageEventArgs.
            EventManager.RegisterClassHandler(typeof(RSHtmlWebLink), RSHtmlWebLink.OpenExternalPageEvent, new RoutedEventHandler(OnOpenExternalPage));
            //Open page
            EventManager.RegisterClassHandler(typeof(RSPageLink), RSPageLink.OpenPageEvent, new RoutedEventHandler(OpenPage));
            // Lets non-UI code open a details popup by sending a message with an entity address
            // instead of raising a routed event.
            messenger.Register<ShowDetailsViewMessage>(this, ShowDetailsViewMessageAction);

        }

        /// <summary>
        /// Converts an OpenPageArgs event into a NavigateMessage carrying the page, popup flag and
        /// popup name. Unlike the other handlers, it leaves Handled unset, so the event keeps
        /// routing after the message is sent.
        /// </summary>
        private void OpenPage(object sender, RoutedEventArgs e)
        {
            var e2 = e as OpenPageArgs;
            messenger.Send(new NavigateMessage
            {
                Destination = e2.Page,
                Popup = e2.Popup,
                PopupName = e2.PopupName
            });
        }

        #region Navigation

        /// <summary>
        /// Creates a new entity for a reference property and opens it in a details popup wired back
        /// to the parent item. If no column matches the property name, nothing opens, but the event
        /// still counts as handled.
        /// </summary>
        void OnCreateNew(object sender, RoutedEventArgs e)
        {
            var args = e as CreateNewEventArgs;
            args.Handled = true;

            // The column is found by comparing its caption, after RemoveIllegalChars, to the
            // property name with case-sensitive string equality. The first match wins.
            var field = args.Item.MetaEntity.Columns.Values.FirstOrDefault(x => x.Caption.RemoveIllegalChars() == args.PropertyName);

            if(field != null)
            {
                // The new item's type comes from the matched column's data type. The view model is
                // then located by that type's string form.
                var newItem = environment.Model.CreateNew(field.DataType);
                // The override names must match constructor parameter names of the located details
                // view model. The parent item and its reference info let the new item be attached
                // to the property it was created from.
                var viewModel = container.Resolve<IViewModelLocator>().Locate<IDetailsViewModel>(field.DataType.ToString(), new ParameterOverride("item", newItem), new ParameterOverride("newItem", true),
                    new ParameterOverride("parentItem", args.Item), 
                    new ParameterOverride("parentReference", args.Item.GetReferenceInfo(args.PropertyName)), new ParameterOverride("parent", args.Item), new ParameterOverride("senderUserControl", args.Source));
        
                // The window controller is resolved from the container rather than using this
                // instance, so whatever IWindowController the container returns shows the popup.
                container.Resolve<IWindowController>().ShowViewPopup(viewModel, title: newItem.Caption, documentationItem: newItem);
            }
        }

        /// <summary>
        /// Opens a localized-string editor for one property of the item with an empty title.
        /// </summary>
        private void OnEditString(object sender, RoutedEventArgs eventArgs)
        {
            var args = eventArgs as EditEventArgs;
            args.Handled = true;

            var viewModel = container.Resolve<EditLocalizedStringViewModel>(new ParameterOverride("item", args.Item), new ParameterOverride("propertyName", args.PropertyName));
            container.Resolve<IWindowController>().ShowViewPopup(viewModel, title: "", documentationItem: args.Item);
        }

        /// <summary>
        /// Builds a DataTemplate from a XAML string for a ManyReferenceComboBox. The caption falls
        /// back to the property name when none is given. For example, itemProperty "Tags" with no
        /// caption produces PropertyCaption='Tags' PropertyName='Tags'. Both values are inserted
        /// into single-quoted attributes without escaping, so they must not contain quotes or other
        /// XAML-special characters.
        /// </summary>
        public static DataTemplate CreateManyReferenceComboBox(string itemProperty, string popertyCaption = null)
        {
            var inner = new StringBuilder();
            inner.Append("<local:ManyReferenceComboBox ");
            inner.Append("ParentItem='{Binding}' PropertyCaption='" + (popertyCaption ?? itemProperty) + "' PropertyName='" + itemProperty + "' ");
            inner.Append(" />");
            return CreateDataTemplate(inner.ToString());
        }

        /// <summary>
        /// Same as CreateManyReferenceComboBox but for a single reference and without a caption
        /// attribute. The same unescaped-attribute rule applies.
        /// </summary>
        public static DataTemplate CreateSingleReferenceComboBox(string itemProperty)
        {
            var inner = new StringBuilder();
            inner.Append("<local:SingleReferenceComboBox ");
            inner.Append("ParentItem='{Binding}' PropertyName='" + itemProperty + "' ");
            inner.Append(" />");
            return CreateDataTemplate(inner.ToString());
        }

        /// <summary>
        /// Wraps the inner XAML in a DataTemplate root that declares the default WPF, x, local, gs
        /// and telerik prefixes, so inner markup may use any of them. The local prefix maps to the
        /// OfficeTools namespace in the RSPOfficeTools assembly. The parsed result is cast to
        /// DataTemplate.
        /// </summary>
        private static DataTemplate CreateDataTemplate(string innerXAML, string source = "")
        {
            var template = new StringBuilder();
            template.Append("<DataTemplate ");
            template.Append("xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' ");
            template.Append("xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' ");
            template.Append("xmlns:local='clr-namespace:ALNEVIO.RSProduction.Modules.OfficeTools;assembly=RSPOfficeTools' ");
            template.Append("xmlns:gs='http://schemas.vendor.example/2011/xaml/presentation' ");
            template.Append("xmlns:telerik='http://schemas.telerik.com/2008/xaml/presentation'>");
            template.Append(innerXAML);
            template.Append("</DataTemplate>");
            return (DataTemplate)XamlService.Load(template.ToString(), true, source);

        }

        /// <summary>
        /// Looks the item up by entity type and ID from the message address. The details view model
        /// gets newItem set from the item's own IsNew flag. The popup opens without the new-tab
        /// option.
        /// </summary>
        private void ShowDetailsViewMessageAction(ShowDetailsViewMessage msg)
        {
          
            var newItem = environment.Model.GetItem(msg.Address.EntityType, msg.Address.ID);
            var viewModel = container.Resolve<DetailsViewModel>(new ParameterOverride("item", newItem), new ParameterOverride("newItem", newItem.IsNew));
            container.Resolve<IWindowController>().ShowViewPopup(viewModel, title: newItem.Caption, documentationItem: newItem);

            
        }

        /// <summary>
        /// A link with no reference is still marked handled but opens nothing. Otherwise the
        /// referenced item opens as an existing item in a new tab, titled with its caption.
        /// </summary>
        private void OnNavigate(object sender, RoutedEventArgs eventArgs)
        {
            var args = eventArgs as BrowseEventArgs;
            args.Handled = true;
            if (args.Reference == null)
                return;

            var viewModel = container.Resolve<DetailsViewModel>(new ParameterOverride("item", args.Reference), new ParameterOverride("newItem", false));
            container.Resolve<IWindowController>().ShowViewPopup(viewModel, title: args.Reference.Caption, documentationItem: args.Reference, openInNewTab: true);

        }

        /// <summary>
        /// Opens a reference selector for the item's property. The currentReference override is
        /// passed only when the link already points to something, so the selector's own default
        /// applies when it is empty.
        /// </summary>
        private void OnBrowse(object sender, RoutedEventArgs eventArgs)
        {
            var args = eventArgs as BrowseEventArgs;
            args.Handled = true;

            IViewModelBase viewModel;
            if (args.Reference == null)
                viewModel = container.Resolve<ReferenceSelectorViewModel>(new ParameterOverride("item", args.Item), new ParameterOverride("propertyName", args.PropertyName));
            else
                viewModel = container.Resolve<ReferenceSelectorViewModel>(new ParameterOverride("item", args.Item), new ParameterOverride("currentReference", args.Reference), new ParameterOverride("propertyName", args.PropertyName));
            container.Resolve<IWindowController>().ShowViewPopup(viewModel, documentationItem: args.Item);
        }

        /// <summary>
        /// Opens the details of an entity link, preferring the item object carried by the event.
        /// </summary>
        private void OnOpenDetails(object sender, RoutedEventArgs eventArgs)
        {
            var args = eventArgs as EntityLinkEventArgs;
            args.Handled = true;

            // If Item is set it is used. If Item is null and the Guid is empty, item stays null
            // and nothing opens. Otherwise the model is queried with Guid.Empty as entity type and
            // the link's Guid as ID.
            var item = args.Item != null || args.ItemGuid == Guid.Empty ? args.Item : environment.Model.GetItem(Guid.Empty, args.ItemGuid);
            if (item != null)
            {
                var viewModel = container.Resolve<DetailsViewModel>(new ParameterOverride("item", item), new ParameterOverride("newItem", false));
                container.Resolve<IWindowController>().ShowViewPopup(viewModel, title: item.Caption, documentationItem: item, openInNewTab: true);
            }
        }

        #endregion

        #region Editors

        /// <summary>
        /// Opens a plain string editor for a path property. Content that is not a string reaches
        /// the view model as null.
        /// </summary>
        private void OnOpenPathEditor(object sender, RoutedEventArgs eventArgs)
        {
            var args = eventArgs as OpenEditorEventArgs;
            args.Handled = true;

            var viewModel = container.Resolve<StringEditorViewModel>(new ParameterOverride("item", args.Item), new ParameterOverride("propertyName", args.PropertyName), new ParameterOverride("value", args.Content as String));
            // The documentation item is passed only when the edited object is an IRSProxyItem;
            // otherwise the popup gets null.
            IRSProxyItem open = null;
            if (args.Item is IRSProxyItem)
            {
                open = args.Item as IRSProxyItem;
            }

            container.Resolve<IWindowController>().ShowViewPopup(viewModel, title: "", documentationItem: open);
        }

        private void OnNavigateToPath(object sender, RoutedEventArgs eventArgs)
        {
            throw new NotImplementedException("Not supported in WPF");
        }

        /// <summary>
        /// The title is built as "HTML: " plus the item's caption with a trailing space. The item
        /// is cast to IRSProxyItem both for the title and for the documentation item.
        /// </summary>
        private void OnOpenHtmlEditor(object sender, RoutedEventArgs eventArgs)
        {
            var args = eventArgs as OpenEditorEventArgs;
            args.Handled = true;

            var viewModel = container.Resolve<HTMLEditorViewModel>(new ParameterOverride("item", args.Item), new ParameterOverride("propertyName", args.PropertyName), new ParameterOverride("html", args.Content as String));
            container.Resolve<IWindowController>().ShowViewPopup(viewModel, title: String.Format("HTML: {0} ", (args.Item as IRSProxyItem).Caption), icon: @"/RSPResource;component/Images/EntityIcons/9219B791-2775-4E82-AE07-F1FCEE462EA3.png", documentationItem: args.Item as IRSProxyItem);
        }
        

        /// <summary>
        /// The whole body sits in a try block, so any failure is logged through ILog and swallowed
        /// instead of reaching the event route. That includes a non-proxy item, a missing
        /// EntityType member or a container resolution error.
        /// </summary>
        private void OnOpenExpressionEditor(object sender, RoutedEventArgs eventArgs)
        {
            try {

                var args = eventArgs as OpenEditorEventArgs;

                // This check runs before Handled is set, so for a non-proxy item the event is left
                // unhandled when the exception is caught.
                if(!(args.Item is IRSProxyItem)) {
                    throw new ArgumentException("The item must be of type IRSProxyItem");
                }

                var item = (IRSProxyItem)args.Item;

                args.Handled = true;


                // The entity type ID is read through dynamic binding. A missing EntityType or ID
                // member fails at runtime and ends up in the catch block.
                var entityType = (Guid)((dynamic)args.Item).EntityType.ID;


                // The first item the model returns for that entity type becomes the editor's Item.
                // It is null when the model has none.
                var field = environment.Model.GetItems(entityType).FirstOrDefault();

                // The expression text comes from a CalculationQuery property read by name. When it
                // is null, no editor is shown.
                var expressionQuery = TypeHelper.GetProperty<string>(args.Item, "CalculationQuery");
                if(expressionQuery != null) {
                    var viewModel = container.Resolve<ExpressionEditorViewModel>();
                    viewModel.ExpressionText = expressionQuery;
                    viewModel.Item = field;
                    // The expression property name is the field's caption passed through
                    // RemoveIllegalChars, the same transformation OnCreateNew uses to match
                    // captions to property names.
                    viewModel.ExpressionPropertyName = item.Caption.RemoveIllegalChars();
                    viewModel.Field = item;
                    container.Resolve<IWindowController>().ShowViewPopup(viewModel, title: String.Format("Python: {0} ", item.Caption), documentationItem: item);
                }
            }catch(Exception e) {
                container.Resolve<ILog>().UnhandledException(e,"OnOpenExpressionEditor");
            }
        }

        

        /// <summary>
        /// A null Content is replaced by an empty string, so the XAML editor view model never
        /// receives null.
        /// </summary>
        private void OnOpenXamlEditor(object sender, RoutedEventArgs eventArgs)
        {
            var args = eventArgs as OpenEditorEventArgs;
            args.Handled = true;

            var viewModel = container.Resolve<XamlEditorViewModel>(new ParameterOverride("item", args.Item), new ParameterOverride("propertyName", args.PropertyName), new ParameterOverride("xaml", args.Content ?? ""));
            container.Resolve<IWindowController>().ShowViewPopup(viewModel, title: "XAML", icon: @"/RSPResource;component/Images/EntityIcons/9219B791-2775-4E82-AE07-F1FCEE462EA3.png", documentationItem: args.Item as IRSProxyItem);
        }

        /// <summary>
        /// Same pattern as the XAML editor, with a null script replaced by an empty string. The
        /// title is taken from the item's ToString.
        /// </summary>
        private void OnOpenPythonEditor(object sender, RoutedEventArgs eventArgs)
        {
            var args = eventArgs as OpenEditorEventArgs;
            args.Handled = true;
            var viewModel = container.Resolve<PythonEditorViewModel>(new ParameterOverride("item", args.Item), new ParameterOverride("propertyName", args.PropertyName), new ParameterOverride("python", args.Content ?? ""));
            container.Resolve<IWindowController>().ShowViewPopup(viewModel, title: args.Item.ToString(), icon: @"/RSPResource;component/Images/EntityIcons/1C87C65F-BAC4-4F0F-A873-90FD3513CCE6.png", documentationItem: args.Item as IRSProxyItem);
        }

        /// <summary>
        /// The workflow editor receives only the item, as workflowItem; property name and content
        /// are not passed. The title uses the item's caption after an IRSProxyItem cast.
        /// </summary>
        private void OnOpenWorkflowEditor(object sender, RoutedEventArgs eventArgs)
        {
            var args = eventArgs as OpenEditorEventArgs;
            args.Handled = true;
            var viewModel = container.Resolve<WorkflowEditorViewModel>(new ParameterOverride("workflowItem", args.Item));
            container.Resolve<IWindowController>().ShowViewPopup(viewModel, title: String.Format("Workflow: {0} ", (args.Item as IRSProxyItem).Caption), documentationItem: args.Item as IRSProxyItem);
        }
        
        #endregion

        #region Helper functions

        private void OnOpenExternalPage(object sender, RoutedEventArgs eventArgs)
        {
            var args = eventArgs as OpenExternalPageEventArgs;
            args.Handled = true;

            string openPage;

            if (args.URL.StartsWith(@"http://", StringComparison.OrdinalIgnoreCase) || args.URL.StartsWith(@"https://", StringComparison.OrdinalIgnoreCase))
            {
                openPage = args.URL;
            }
            else
            {
                openPage = @"http://" + args.URL;
            }

            // Called with no owner window, no parameters and no working directory. The returned
            // handle is not checked.
            ShellExecute(IntPtr.Zero, "open", openPage, string.Empty, string.Empty, 10);
        }

        #endregion

        #region IWindowController Members

        /// <summary>
        /// Forwards every argument to the window service. afterCloseCallback is passed as
        /// afterCloseWindowCallback and fullScreen as maximized.
        /// </summary>
        public void ShowViewPopup(IViewModelBase viewModel, bool isModal = false, string title = "", Action afterCloseCallback = null, ContentControl owner = null, object icon = null, int width = 800, int height = 600, bool disposeOnClose = true, IRSProxyItem documentationItem = null, bool openInNewTab = false, bool fullScreen = false, bool resizable = false)
        {
            windowService.ShowViewPopup(viewModel, isModal: isModal, title: title, afterCloseWindowCallback: afterCloseCallback, maximized: fullScreen, owner: owner, disposeOnClose: disposeOnClose, icon: icon, width: width, height: height, documentationItem: documentationItem, openInNewTab: openInNewTab);
        }

        /// <summary>
        /// A null item does nothing. Otherwise the item is added to history before any view is
        /// chosen. An existing item uses its entity definition's EditPage, a new item uses
        /// CreateNewPage, and the generic details view is the fallback when no page applies.
        /// </summary>
        public void ShowEditViewPopup(IRSProxyItem item, Action<Object> windowClosed = null)
        {
            if (item != null)
            {
                environment.AddToHistory(item);

                // The entity definition is looked up by the item's EntityTypeID. Without a
                // definition, the details view is used.
                var entityDefinition = item.Model.GetItem(RSEntityTypes.RSEntityDefinition, item.EntityTypeID);
                if(entityDefinition != null)
                {
                    // The property-existence check comes first, so the dynamic EditPage read is
                    // only attempted on definitions that have that member.
                    if (!item.IsNew && TypeHelper.PropertyExists(entityDefinition, "EditPage") && ((dynamic)entityDefinition).EditPage != null)
                    {
                        var pageViewModel = LoadPageViewModel(item, ((dynamic)entityDefinition).EditPage);
                        // On close, the page view model is disposed before windowClosed is called
                        // with the item. The lambda captures both.
                        Action action = () =>
                                {
                                    DisposeWindowModel(pageViewModel);

                                    if (windowClosed != null)
                                        windowClosed(item);
                                };
                        ShowViewPopup(pageViewModel, isModal: false, title: item.Caption, afterCloseCallback: action, documentationItem: item);
                        return;
                    }
                    else if (item.IsNew && TypeHelper.PropertyExists(entityDefinition, "CreateNewPage") && ((dynamic)entityDefinition).CreateNewPage != null)
                    {
                        // Mirror of the edit-page branch for new items, using CreateNewPage with
                        // the same dispose-then-notify close action.
                        var pageViewModel = LoadPageViewModel(item, ((dynamic)entityDefinition).CreateNewPage);
                        Action action = () =>
                        {
                            DisposeWindowModel(pageViewModel);

                            if (windowClosed != null)
                                windowClosed(item);
                        };
                        ShowViewPopup(pageViewModel, isModal: false, title: item.Caption, afterCloseCallback: action, documentationItem: item);
                        return;
                    }
                }

                // In this fallback no close action is passed, so windowClosed is not invoked.
                var viewModel = container.Resolve<DetailsViewModel>(new ParameterOverride("item", item), new ParameterOverride("newItem", item.IsNew));

                ShowViewPopup(viewModel, title: item.Caption, documentationItem: item);
            }
        }

        /// <summary>
        /// Dispose is resolved at runtime through dynamic binding. A model without a Dispose method
        /// throws here.
        /// </summary>
        void DisposeWindowModel(dynamic model)
        {
            model.Dispose();
        }

        /// <summary>
        /// Builds a view model for a menu page with no item attached. The parameters are passed
        /// straight through.
        /// </summary>
        public IViewModelBase GetViewModel(PageMenuItem page, dynamic parameters = null)
        {
            return viewModelService.GetViewModelFromPage(page, null, true, true, parameters);
        }

        /// <summary>
        /// Copies URL, page type, view content and ID from a dynamic page definition into a fresh
        /// PageMenuItem, merges parameters, and asks the view model service for the view model.
        /// </summary>
        public IViewModelBase LoadPageViewModel(dynamic item, dynamic viewPage, Dictionary<String, Object> extraParameters = null)
        {
            var item2 = new PageMenuItem();
            item2.URL = viewPage.URL;
            item2.ViewType = (PageType)viewPage.PageType;
            item2.ViewContent = viewPage.ViewContent;
            item2.ID = viewPage.ID;

            item2.Parameters = new Dictionary<String, Object>();

            var page = item2;

            // Extra parameters are added before the page's own, so on a name clash the caller's
            // value is kept and an error is logged. For example, an extra "Mode" plus a page
            // parameter named "Mode" keeps the extra value.
            if(extraParameters != null)
            {
                foreach(var par in extraParameters)
                {
                    if (!page.Parameters.ContainsKey(par.Key))
                        page.Parameters.Add(par.Key, par.Value);
                    else
                        environment.Log.Error(String.Format("Conflicting parameters detected when opening {0}", viewPage.ID), "LoadPageViewModel");
                }
            }

            if(viewPage.Parameters != null)
            {
                // Page parameters are keyed by their Name, and the value stored is the parameter
                // object itself, not a value extracted from it.
                foreach(var i in viewPage.Parameters)
                {
                    if (!page.Parameters.ContainsKey(i.Name))
                        page.Parameters.Add(i.Name, i);
                    else
                        environment.Log.Error(String.Format("Conflicting parameters detected when opening {0}", viewPage.ID), "LoadPageViewModel");
                }
            }

            // Only pages whose entity type is RSCustomPage open in a new tab.
            bool openInNewTab = viewPage.EntityTypeID == RSEntityTypes.RSCustomPage;


            // Unlike GetViewModel, this passes the item and false for the first flag, and uses the
            // merged parameter dictionary.
            return viewModelService.GetViewModelFromPage(page, item, false, openInNewTab, page.Parameters);
 
        }

        /// <summary>
        /// Binding source for the single-entity delete confirmation view. DeleteText is the
        /// question, and EntityList holds one entry per non-empty reference.
        /// </summary>
        public class DeleteEntityPopupItem
        {
            public string DeleteText { get; set; }
            public Boolean Confirm { get; set; }
            public Boolean DisableConfirm { get; set; }
            public List<DeleteEntityPopupListItem> EntityList { get; set; }

        }

        /// <summary>
        /// Binding source for the multi-entity delete view. Items holds one DeleteEntityPopupItem
        /// per merged reference name.
        /// </summary>
        public class DeleteEntitiesItem
        {
            public string DeleteText { get; set; }
            public Boolean Confirm { get; set; }
            public Boolean DisableConfirm { get; set; }
            public List<DeleteEntityPopupItem> Items { get; set; }

        }

        public class DeleteEntityPopupListItem
        {
            public string Caption { get; set; }//human friendlyish
            public string ReferenceName { get; set; }
            public string Icon { get; set; }
            /// <summary>
            /// Number of referenced items: the list size for a many-reference, 1 for a single
            /// reference, and a sum after grouping in ShowDeleteEntitiesPopup.
            /// </summary>
            public int ReferenceCount { get; set; }
        }

        /// <summary>
        /// Builds the question text, then one list entry per uncalculated reference that actually
        /// points at something. Empty many-references and null single references are skipped.
        /// </summary>
        private DeleteEntityPopupItem GenerateDeleteEntityPopupItem(IRSProxyItem deleteItem)
        {
            // The key carries inline per-culture fallback text after the colon, so the lookup has
            // something to show when no translation is stored.
            var language = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.GetLanguageString("GRIDVIEW_DELETE_QUESTION:sv-SE|Vill du ta bort |en-EN|Delete ", false);
            
            DeleteEntityPopupItem delEntityPopupItem = new DeleteEntityPopupItem
            {
                DeleteText = language + " " + GetTranslatedCaption(deleteItem.MetaEntity.Caption) + " " + deleteItem.Caption + "?"
            };

            var references = deleteItem.GetUncalculatedReferences();
            delEntityPopupItem.EntityList = new List<DeleteEntityPopupListItem>();
            foreach (var r in references)
            {
                DeleteEntityPopupListItem item = new DeleteEntityPopupListItem();

                // A many-reference with three items gives ReferenceCount 3, the caption
                // "<translated field> x 3", and the first item's icon.
                if (r.IsManyReference && r.Items.Count > 0)
                {
                    item.ReferenceCount = r.Items.Count;
                    item.ReferenceName = GetTranslatedCaption(r,deleteItem);
                    item.Caption = GetTranslatedCaption(r, deleteItem) + " x " + r.Items.Count;
                    item.Icon = r.Items.FirstOrDefault().Icon;
                    delEntityPopupItem.EntityList.Add(item);
                }
                else if (r.IsManyReference == false && r.Item != null)
                {
                    item.ReferenceCount = 1;
                    item.ReferenceName = GetTranslatedCaption(r, deleteItem);
                    item.Caption = GetTranslatedCaption(r, deleteItem) + " - " + r.Item.Caption;
                    item.Icon = r.Item.Icon;
                    delEntityPopupItem.EntityList.Add(item);
                }
            }

            // When nothing references the item, both Confirm and DisableConfirm are set to true.
            if (delEntityPopupItem.EntityList.Count == 0)
            {
                delEntityPopupItem.Confirm = true;
                delEntityPopupItem.DisableConfirm = true;
            }
            return delEntityPopupItem;
        }

        /// <summary>
        /// The confirmation view's XAML comes from a model item with a fixed Guid. If that item is
        /// missing, no dialog is shown and onClosed is never called. The Yes/No captions are
        /// localized, and onClosed receives the dialog's closed event.
        /// </summary>
        public void ShowDeleteEntityPopup(IRSProxyItem deleteItem, EventHandler<Telerik.Windows.Controls.WindowClosedEventArgs> onClosed)
        {
            dynamic view = environment.Model.GetItem(new Guid("f104f0c2-0565-492a-bdd3-3a0da3b94c7d"));
            if (view != null)
            { 
                UserControl popupDelEntity = XamlService.CreateUserControl(view.XAMLSource.Value);

                popupDelEntity.DataContext = GenerateDeleteEntityPopupItem(deleteItem);
                RadWindow.Confirm(new DialogParameters() { OkButtonContent = environment.GetLanguageString("YES", true), CancelButtonContent = environment.GetLanguageString("NO", true), Content = popupDelEntity, Closed = onClosed });
            }
        }

        /// <summary>
        /// Translates the reference's meta field in the context of the deleted item's entity type.
        /// </summary>
        string GetTranslatedCaption(RSReferenceInfo referenceInfo, IRSProxyItem deleteItem)
        {                               
            return localizationService.GetFieldTranslation(referenceInfo.MetaField, deleteItem.EntityTypeID);
        }

        /// <summary>
        /// Builds the key "ENTITY_" plus the upper-cased caption, for example "Order" becomes
        /// "ENTITY_ORDER".
        /// </summary>
        string GetTranslatedCaption(string entityCaption)
        {
            return environment.GetLanguageString("ENTITY_" + entityCaption.ToUpper(), false);
        }

        /// <summary>
        /// Same flow as ShowDeleteEntityPopup, but for many items whose references are merged by
        /// name. deleteItems is enumerated twice, once in the loop and once by Count, so a lazy
        /// sequence must yield the same items both times.
        /// </summary>
        public void ShowDeleteEntitiesPopup(IEnumerable<IRSProxyItem> deleteItems, EventHandler<Telerik.Windows.Controls.WindowClosedEventArgs> onClosed)
        {
            dynamic view = environment.Model.GetItem(new Guid("ca4b0e79-e697-4b59-8edf-9f9769479d6b"));
            if (view != null)
            {
                DeleteEntitiesItem delEntities = new DeleteEntitiesItem
                {
                    Confirm = false,
                    Items = new List<DeleteEntityPopupItem>()
                };

                var nrOfItems = 0;

                
                foreach (var deleteItem in deleteItems)
                {
                    var viewItem = GenerateDeleteEntityPopupItem(deleteItem);
                    // Sums the reference counts of every item. Two items each with two "Rows"
                    // references and one "Customer" reference give 6.
                    nrOfItems += viewItem.EntityList.Sum(x=> x.ReferenceCount);
                    
                    delEntities.Items.Add(viewItem);
                }


                var fewerItems = new List<DeleteEntityPopupItem>();


                // Slå ihop items med lika referensnamn
                foreach(var item in from x in delEntities.Items.SelectMany(x=> x.EntityList) group x by x.ReferenceName) {
                    var delEntityPopupItem = new DeleteEntityPopupItem {
                        EntityList = new List<DeleteEntityPopupListItem> {
                            new DeleteEntityPopupListItem { Icon = item.First().Icon, ReferenceCount = item.Sum(x => x.ReferenceCount), Caption = item.Key }
                        }
                    };
                    fewerItems.Add(delEntityPopupItem);
                }

                
                // The per-item entries and their question texts are replaced by the grouped list,
                // so the view sees only the merged totals.
                delEntities.Items = fewerItems;
                // This summary text is built in fixed English rather than through the language
                // service. With the example above it reads "Delete 2 items which will affect 6
                // other items".
                delEntities.DeleteText = String.Format("Delete {0} items which will affect {1} other items", deleteItems.Count(), nrOfItems);             

                UserControl popupDelEntity = XamlService.CreateUserControl(view.XAMLSource.Value);
                popupDelEntity.DataContext = delEntities;
                RadWindow.Confirm(new DialogParameters()
                {
                    OkButtonContent = environment.GetLanguageString("YES", true),
                    CancelButtonContent = environment.GetLanguageString("NO", true),
                    Content = popupDelEntity,
                    Closed = onClosed
                });
            }
        }

        #endregion
    }
}
