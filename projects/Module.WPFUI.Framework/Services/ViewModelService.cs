/*
 * Turns navigation requests and page descriptions into view models for the WPF shell.
 * GetViewModelFromNavigateMessage sorts a NavigateMessage's destination into one of four kinds: a
 * proxy item, a ready view model, a typed URL, or a Guid. It records page and menu proxies in the
 * environment history, builds a PageMenuItem and hands it to GetViewModelFromPage.
 * GetViewModelFromPage first checks whether the page ID names a custom page with its own scripted
 * view model. Otherwise it branches on the page's view type and resolves the matching view model
 * from the Unity container, often with constructor parameter overrides, and the Thumbnail branch
 * calls itself for each child menu. Exceptions raised inside GetViewModelFromPage are logged and
 * turned into a null result.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Messages;
using ALNEVIO.RSProduction.Framework.UI.Controls;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.View;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.EntityModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters;
using DataRepositoryShared;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;

namespace Module.WPFUI.Framework.Services
{
    /// <summary>
    /// Builds view models on demand and keeps no state of its own beyond the three injected
    /// services.
    /// </summary>
    public class ViewModelService : IViewModelService
    {
        /// <summary>
        /// Used both as a service locator and to build view models with ParameterOverride, which
        /// Unity matches by constructor parameter name, so the override names below must match the
        /// registered constructors.
        /// </summary>
        private readonly IUnityContainer container;
        /// <summary>
        /// Supplies the data model used for item lookups and the navigation history.
        /// </summary>
        private readonly IEnvironment environment;
        private readonly ILog log;

        public ViewModelService(IUnityContainer container, IEnvironment environment, ILog log)
        {
            this.container = container;
            this.environment = environment;
            this.log = log;
        }

        /// <summary>
        /// The loaded root is cast to RSPage, so XAML with any other root type throws
        /// InvalidCastException, which the catch in GetViewModelFromPage turns into null; source is
        /// a descriptive label passed through to the loader.
        /// </summary>
        private RSPage LoadXaml(string xaml, string source = "")
        {
            return (RSPage)ALNEVIO.RSProduction.Framework.UI.Services.XamlService.Load(xaml, true, source);
        }

        /// <summary>
        /// Branch order matters: a proxy item is handled first even if URLType is set, and a proxy
        /// that is neither a page nor a menu item gets null.
        /// </summary>
        public IViewModelBase GetViewModelFromNavigateMessage(NavigateMessage msg)
        {
            if (msg.Destination is IRSProxyItem)
            {
                // only pages and menu items can be loaded into a viewmodel
                if (msg.Destination.BaseTypeID == RSEntityTypes.RSPage || msg.Destination.BaseTypeID == RSEntityTypes.RSMenuItem)
                {
                    // History is written before the page is resolved, so a menu item without a
                    // page is still recorded even though null is returned.
                    environment.AddToHistory(msg.Destination);

                    // a page is used directly, a menu item points to its page
                    var p = msg.Destination.EntityTypeID == RSEntityTypes.RSPage
                        || msg.Destination.EntityTypeID == RSEntityTypes.RSLocalizedPage
                        || msg.Destination.EntityTypeID == RSEntityTypes.RSCustomPage
                        ? msg.Destination
                        : msg.Destination.Page;

                    if (p == null)
                        return null;

                    var page = new PageMenuItem();
                    page.URL = p.URL;
                    page.ViewType = (PageType)p.PageType;
                    page.ViewContent = p.ViewContent;
                    page.ID = p.ID;
                    // MenuID keeps the destination's own ID, which for a menu item differs from
                    // page.ID; the Thumbnail branch uses it to find child menus and the Module
                    // branch to set MenuItem.
                    page.MenuID = msg.Destination.ID;
                    page.Parameters = null;
                    
                    // Message parameters win; otherwise stored page parameters are keyed by Name
                    // with the parameter proxy itself as the value, which is why
                    // SelectedViewSetting is unwrapped later, and a repeated name makes
                    // Dictionary.Add throw ArgumentException here.
                    if (msg.Parameters != null)
                    {
                        page.Parameters = msg.Parameters;
                    }
                    else if (p.Parameters != null)
                    {
                        page.Parameters = new Dictionary<string, object>();
                        foreach (var param in p.Parameters)
                            page.Parameters.Add(param.Name, param);
                    }
                    else
                    {
                        page.Parameters = new Dictionary<string, object>();
                    }
                    // The dictionary is also passed as the explicit parameters argument, which
                    // only the ReportView branch reads.
                    return GetViewModelFromPage(page, null, true, true, page.Parameters);
                }
            }
            else if (msg.Destination is IViewModelBase)
                return (IViewModelBase)msg.Destination;
            else if (msg.URLType >= 0)
            {
                // A typed URL is not added to history, and its ID is not set here.
                var page = new PageMenuItem();
                page.Title = msg.PopupName;
                // A null destination yields an empty URL; with a Module view type that falls to
                // the NotImplementedException branch and ends as null.
                page.URL = msg.Destination?.ToString() ?? "";
                page.ViewType = (PageType)msg.URLType;
                page.Parameters = msg.Parameters;
                return GetViewModelFromPage(page, null, true, true);
            }
            else if (msg.Destination is Guid)
            {
                // The looked-up item replaces the destination before the second call; if it is
                // null, that call matches no branch, because URLType was already found negative,
                // and returns null.
                var destination = environment.Model.GetItem(Guid.Empty, msg.Destination); //try to find a item with that guid
                msg.Destination = destination;
                return GetViewModelFromNavigateMessage(msg); //call recursive to get the item loaded
            }
            return null;
        }

        /// <summary>
        /// item is a caller payload used only by the ReportView and CustomDialogView branches;
        /// useToolBar and parameters are read only by ReportView, and cloneVM only by custom pages.
        /// </summary>
        public IViewModelBase GetViewModelFromPage(PageMenuItem page, dynamic item, bool useToolBar, bool cloneVM, dynamic parameters = null)
        {
            try
            {
                if (page.ID != Guid.Empty)
                {
                    // A missing item makes the dynamic member access below throw, so an unknown ID
                    // ends in the catch with null; a non-custom page falls through to the view
                    // type branches.
                    dynamic proxy = container.Resolve<IDataModel>().GetItem(Guid.Empty, page.ID);
                    if (proxy.EntityTypeID == RSEntityTypes.RSCustomPage) // page is a custom page
                    {
                        dynamic vm = (IRSViewModelProxyItem)proxy.ViewModel; //found a custom page, load viewmodel (using rs connected types in scripting view

                        if (vm == null)
                        {
                            log.Warning("Cannot switch view, the selected page (RSCustomPage) has no connected ViewModel.", "GetViewModelFromPage");
                            return null;
                        }

                        dynamic viewmodel = null;
                        // With cloneVM false the stored view model instance itself is initialized
                        // and returned, as the Thumbnail branch requests.
                        if (cloneVM)
                            viewmodel = vm.Clone(); //clone viewmodel to avoid issues with shard properties etc.
                        else
                            viewmodel = vm;

                        // Initialize runs before ChildView and View are assigned, so the view
                        // model is set up before its views are attached.
                        viewmodel.Initialize(container); //initialize viewmodel

                        viewmodel.ChildView = (UserControl)ALNEVIO.RSProduction.Framework.UI.Services.XamlService.Load
                            (proxy.ViewContent.Value, true, "Page = " + proxy.Name + ", ID = " + proxy.ID);

                        viewmodel.View = container.Resolve<ICustomPageView>(); //the view use as wrapper is fixed
                        // load parameters into viewmodel
                        try
                        {
                            // Parameters are only assigned when non-empty, and a failing setter is
                            // logged while the view model is still returned.
                            if (page.Parameters != null && page.Parameters.Count > 0)
                                viewmodel.Parameters = page.Parameters;
                        }
                        catch (Exception e)
                        {
                            log.Error("Malformed parameters...", e, "GetViewModelFromPage");
                        }

                        return viewmodel;
                    }
                }
                if (page.ViewType == PageType.View) //report
                {
                    // The URL must be a Guid naming the data type; otherwise Guid.Parse throws
                    // FormatException and the result is null.
                    Guid reportDataType = Guid.Parse(page.URL);
                    var vmr = container.Resolve<IGridViewModel>(new ParameterOverride("dataType", reportDataType));
                    // Load a setting if the parameter "SelectedViewSetting" is defined
                    if (page.Parameters != null && page.Parameters.ContainsKey("SelectedViewSetting"))
                    {
                        // A stored page parameter is read through its value, as
                        // GetParameterValue does. The value must be a boxed Guid; any other type
                        // throws an invalid cast and no view model is returned.
                        object selectedView = page.Parameters["SelectedViewSetting"];
                        if (selectedView is IRSProxyItem && ((IRSProxyItem)selectedView).BaseTypeID == RSEntityTypes.RSPageParameter)
                            selectedView = ((dynamic)selectedView).GetValue();
                        vmr.SelectedView = (Guid)selectedView;
                    }
                    return vmr;
                }
                else if (page.ViewType == PageType.ExternalView) //external page
                {
                    // The URL is given both to the constructor override and to the property after
                    // resolution.
                    var exViewmodel = container.Resolve<IExternalPageViewModel>(new ParameterOverride("externalPageURL", page.URL));
                    exViewmodel.ExternalPageURL = page.URL;
                    return exViewmodel;
                }
                else if (page.ViewType == PageType.Edit) //entity editor
                {
                    Guid reportDataType = Guid.Parse(page.URL);
                    var vme = container.Resolve<IEditViewModel>(new ParameterOverride("dataType", reportDataType));
                    // LoadXaml requires an RSPage root, and the label combines the page text with
                    // its ID for the loader.
                    vme.ChildView = LoadXaml(page.ViewContent.Value, page.ToString() + " PageID = " + page.ID);
                    return vme;
                }
                else if (page.ViewType == PageType.SimpleXaml)
                {
                    ISimpleXamlReportViewModel simpleXamlReportViewModel;
                    // An empty URL resolves the view model without items; otherwise the URL is a
                    // Guid whose items from GetItems(id, true) are passed under the name items.
                    if (string.IsNullOrWhiteSpace(page.URL))
                    {
                        simpleXamlReportViewModel = container.Resolve<ISimpleXamlReportViewModel>();
                    }
                    else
                    {
                        Guid id = Guid.Parse(page.URL);

                        List<IRSProxyItem> items;

                        items = environment.Model.GetItems(id, true).ToList();

                        simpleXamlReportViewModel = container.Resolve<ISimpleXamlReportViewModel>(new ParameterOverride("items", items));
                    }

                    simpleXamlReportViewModel.ChildView = LoadXaml(page.ViewContent.Value, page.ToString() + " PageID = " + page.ID);
                    return simpleXamlReportViewModel;
                }
                else if (page.ViewType == PageType.ReportView)
                {
                    Guid id;
                    IRSProxyItem reportViewItem;

                    // A URL that is not a Guid is matched against report view names, ignoring case
                    // and surrounding spaces, so " Sales " matches "SALES".
                    if (Guid.TryParse(page.URL, out id))
                    {
                        reportViewItem = environment.Model.GetItem(Guid.Empty, id);
                    }
                    else
                    {
                        reportViewItem = environment.Model.GetItems(RSEntityTypes.RSReportView, true)
                            .FirstOrDefault(x => (((dynamic)x).Name as string).Trim().ToUpper() == page.URL.Trim().ToUpper());
                    }

                    // When no report view is found the branch ends without a result or a log
                    // entry, and the method returns null at its end.
                    if (reportViewItem != null)
                    {
                        // Precedence for parameters: the explicit argument, then page.Parameters,
                        // then a new plain object, so the parameters override is never null.
                        if (page.Parameters != null && parameters == null) 
                        { 
                            parameters = page.Parameters;
                        }
                        else if(parameters==null)
                        {
                            parameters = new object();
                        }

                        IGridReportViewModel gridReportViewModel = container.Resolve<IGridReportViewModel>(
                            new ParameterOverride("reportViewItem", reportViewItem),
                            new ParameterOverride("useToolBar", useToolBar),
                            new ParameterOverride("overrideInitialSettingsString", ""),
                            new ParameterOverride("parameters", parameters),
                            new ParameterOverride("page", page));

                        log.Information("GetViewModelFromPage","ReportRenderService");
                    
                        // A caller item is only used when the report has an external-source
                        // filter, whose Source is replaced by a one-element list holding the item
                        // as payload.
                        if (item != null)
                        {
                            var eServiceFilter = gridReportViewModel.GetFilters().FirstOrDefault(x => x is IExternalSourceViewModel);
                            if (eServiceFilter != null)
                            {
                                ((IExternalSourceViewModel)eServiceFilter).Source = new List<ReportDataItem> {
                                    new ReportDataItem{ Payload = item }
                                };
                            }
                        }

                        log.Information("GetViewModelFromPage Done", "ReportRenderService");

                        return gridReportViewModel;
                    }
                }
                else if (page.ViewType == PageType.MessageView) //messages
                {
                    return container.Resolve<IMessageViewModel>();
                }
                else if (page.ViewType == PageType.WorkflowEditorView) //workflow
                {
                    return container.Resolve<IWorkflowEditorViewModel>();
                }
                else if (page.ViewType == PageType.EntityModelView) //entity editor
                {
                    return container.Resolve<IEntityModelViewModel>();
                }
                else if (page.ViewType == PageType.DiagnosticsView) //Diagonstics 
                {
                    return container.Resolve<ICommunicationDiagnosticsViewModel>();
                }
                else if (page.ViewType == PageType.InteractiveScriptingView) //interactive scripting console
                {
                    return container.Resolve<InteractiveConsoleViewModel>();
                }
                else if (page.ViewType == PageType.Thumbnail) //thumbnail view
                {
                    // Children are found through page.MenuID, so the page must come from a menu
                    // item navigation.
                    dynamic menu = environment.Model.GetItem(RSEntityTypes.RSMenuItem, page.MenuID);

                    var items = new ObservableCollection<IViewModelBase>();

                    foreach (var sub in menu.ChildMenus)
                    {
                        IViewModelBase subViewModel;
                        // Only ViewType, URL and ID are copied to each child page, and the
                        // recursive call turns off the toolbar and cloning.
                        var pageMenuItem = new PageMenuItem();
                        pageMenuItem.ViewType = (PageType)sub.Page.PageType;
                        pageMenuItem.URL = sub.Page.URL;
                        pageMenuItem.ID = sub.Page.ID;

                        subViewModel = GetViewModelFromPage(pageMenuItem, null, false, false);

                        // Children that fail, return null or have no View are skipped; the rest
                        // take the child menu's name as their thumbnail title.
                        if (subViewModel != null && subViewModel.View != null)
                        {
                            var tvm = (subViewModel.View as IViewWithThumbnail);
                            tvm.ThumbnailTitle = sub.Name;
                            items.Add(subViewModel);
                        }
                    }
                    // The collected view models are cast to ViewModelBase and passed under the
                    // name viewItems.
                    return container.Resolve<IThumbnailViewModel>(
                        new ParameterOverride("viewItems", new ObservableCollection<ViewModelBase>(items.Cast<ViewModelBase>())));
                }
                else if (page.ViewType == PageType.SimpleXamlDocumentView) //simple xaml document view
                {
                    Guid id = Guid.Parse(page.URL);

                    IRSProxyItem documentItem = environment.Model.GetItem(Guid.Empty, id);
                    return container.Resolve<IXamlDocumentViewModel>(new ParameterOverride("item", documentItem));
                }
                else if (page.ViewType == PageType.Module && !string.IsNullOrEmpty(page.URL))//custom viewmodel
                {
                    // A URL such as ".MyViewModel" keeps its leading dot and becomes
                    // "ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel.MyViewModel".
                    string typeURL = page.URL;
                    //if type starts with a '.', find the module name automatically
                    if (typeURL.TrimStart().StartsWith("."))
                    {
                        typeURL = "ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel" + typeURL.TrimStart();
                    }

                    var type = container.Resolve<ITypeResolver>().Resolve(typeURL);
                    // A resolved type not derived from ViewModelBase leaves viewmodel null, so the
                    // next assignment throws into the catch and the result is null.
                    var viewmodel = container.Resolve(type) as ViewModelBase;
                    viewmodel.Parameters = page.Parameters;
                    // MenuItem is looked up through MenuID, which is only set when navigation
                    // started from a proxy item.
                    viewmodel.MenuItem = environment.Model.GetItem(page.MenuID);
                    return viewmodel;
                }
                else if (page.ViewType == PageType.PartsManagerView)
                {
                    return container.Resolve<IPartsManagerViewModel>();
                }
                else if (page.ViewType == PageType.CustomDialogView)
                {
                    Guid id = Guid.Parse(page.URL);
                    IRSProxyItem dialogItem = environment.Model.GetItem(Guid.Empty, id);

                    // Without a caller item the dialog item itself picks the details view model by
                    // its entity type, and the view model is given the same item that picked it.
                    if(item == null)
                    {
                        item = dialogItem;
                    }                    

                    // The details view model is chosen by the entity type ID as a string and built
                    // from the item, marked as not new.
                    return container.Resolve<IViewModelLocator>().Locate<IDetailsViewModel>(
                        item.EntityTypeID.ToString(),
                        new ParameterOverride("item", item),
                        new ParameterOverride("newItem", false));
                }
                else if (page.ViewType == PageType.PdfAttachementView)
                {
                    string url = page.URL;

                    // The URL is passed to the PDF view model unchanged.
                    return container.Resolve<PdfViewModel>(new ParameterOverride("url",url));
                }
                else
                {
                    // Reached for unknown view types and for Module pages with an empty URL; the
                    // catch below logs it at once and the method returns null.
                    throw new NotImplementedException("The Page type is not supported or all parameter are not set. If PageType == 10 then URL can not be null or empty.");
                }                
            }
            catch (Exception e)
            {
                // Every exception in this method, including parse and cast failures, ends here and
                // the caller receives null.
                log.UnhandledException(e, "GetViewModelFromPage");
            }
            return null;
        }

    }
}
