/*
 * A view model for a graphical workflow editor: it loads or creates a root component from a
 * workflow item, builds a namespace tree of components that can be added, and opens one docked
 * editor pane per container component. The constructor starts a background wait until a view is
 * attached; InitializeGUI then runs on the dispatcher, resolving the reference editor, creating
 * the root component, building the full type tree into _allTypes and opening the root's pane.
 * Selecting a pane sets CurrentComponentEditor, which re-filters the visible Types tree against
 * that component's references, and components added from the tree go into that editor. Saving
 * serializes the root component back into the workflow item as XML.
 */
using DataRepositoryShared;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Event;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Framework.Workflow;
using ALNEVIO.RSProduction.Framework.Workflow.Actions;
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.View;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Workflow;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Workflow.Activities;
using ALNEVIO.RSProduction.Utils;
using Microsoft.Practices.Unity;
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using System.Threading.Tasks;

using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Controls.Diagrams.Extensions;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Windows.Controls;
using Library.GUIControls;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    /// <summary>
    /// _rootComponent is assigned only in InitializeGUI and is read by saving, executing and
    /// TraceEnabled, so those act on the whole workflow rather than on the pane being edited.
    /// </summary>
    public class WorkflowEditorViewModel : ALNEVIO.RSProduction.Framework.UI.ViewModel.ViewModelBase, IWorkflowEditorViewModel
    {
        ReferenceEditorViewModel _referenceEditorViewModel;
        public ReferenceEditorViewModel ReferenceEditorViewModel
        {
            get
            {
                return _referenceEditorViewModel;
            }
            set
            {
                _referenceEditorViewModel = value;
            }
        }

        private IUnityContainer _container;
        private IComponent _rootComponent;
        private IWindowController _windowController;
        private IRSProxyItem _workFlowItem;
        private int componentCount;
        private IComponentFactory _factory;
        private List<GalleryItem> _shapes = new List<GalleryItem>();
        private ComponentViewModel _currentComponentModel;
        private ComponentViewModel _rootComponentModel;
        /// <summary>
        /// Filtered view of _allTypes that is bound to the UI; UpdateComponentTree clears and
        /// refills it.
        /// </summary>
        public ObservableCollection<NamespaceViewModel> Types { get; set; } = new ObservableCollection<NamespaceViewModel>();
        /// <summary>
        /// Complete tree of addable components, replaced by BuildAvailableComponentsTree and
        /// extended by ItemAdded.
        /// </summary>
        private ObservableCollection<NamespaceViewModel> _allTypes = new ObservableCollection<NamespaceViewModel>();
        private IComponentViewModelFactory _vmFactory;
        private IDispatcherHelper _dispatcherHelper;
        private ILog _log;

        public Action OnSaveAction { get; set; }

        /// <summary>
        /// Maps each opened container view model to its pane, so opening the same container again
        /// reuses the pane; pane_Unloaded removes entries.
        /// </summary>
        private Dictionary<IComponentViewModel, Telerik.Windows.Controls.RadPane> _editors = new Dictionary<IComponentViewModel, RadPane>();



        public WorkflowEditorViewModel(IUnityContainer container,
            IWindowController windowController,
            IComponentFactory factory,
            IRSProxyItem workflowItem,
            IComponentViewModelFactory vmFactory,
            IDispatcherHelper dispatcherHelper,
            ILog log,
            IMessenger messenger) : base(container)
        {
            _windowController = windowController;
            _vmFactory = vmFactory;
            _container = container;
            _workFlowItem = workflowItem;
            _factory = factory;
            _dispatcherHelper = dispatcherHelper;
            _log = log;
            _messenger = messenger;

            // Commands bound by the view; each one only forwards to a private action method.
            this.Execute = new RelayCommand(this.ExecuteWorkflowAction);
            this.Save = new RelayCommand(this.SaveComponent);
            this.CreatePythonScript = new RelayCommand(this.CreateNewPythonScript);

            this.AddComponentFromTree = new RelayCommand(this.AddComponentAction);
            this.AddEmptyComponent = new RelayCommand(this.AddEmptyComponentAction);

            // New Python scripts reach the tree through this handler; Dispose removes the binding
            // again.
            container.Resolve<IEventDispatcher>().RegisterBinding(typeof(ItemAddedEvent), ItemAdded);

            _messenger.Register<ReferenceEditorViewModel.ReferencesUpdatedMessage>(this, ReferencesUpdated);

            // Used by BuildAvailableComponentsTree to filter Python scripts through the product
            // feature handler.
            environment = container.Resolve<IEnvironment>();

            // InitializeGUI needs the view, because Panes reads it from WorkflowEditorView, so it
            // is deferred until View is set; polling on a worker thread keeps the constructor from
            // blocking.
            Task.Run(() =>
            {
                WaitForView();
            });
        }

        private void WaitForView()
        {
            while (View == null) System.Threading.Thread.Sleep(25);

            // The GUI work creates RadPane controls and changes bound collections, so it is
            // marshalled to the dispatcher thread.
            _dispatcherHelper.Invoke(() => { InitializeGUI(); });
        }

        private WorkflowComponentEditorViewModel _currentComponentEditor;
        private bool _showNameTextBox;
        private IMessenger _messenger;
        private RadPaneGroup _panes;

        /// <summary>
        /// Set only through SetCurrentWindow; a real change raises the notification and rebuilds
        /// Types for the newly active component.
        /// </summary>
        public WorkflowComponentEditorViewModel CurrentComponentEditor
        {
            get
            {
                return _currentComponentEditor;
            }
            private set
            {
                if (_currentComponentEditor != value)
                {
                    _currentComponentEditor = value;
                    NotifyPropertyChanged(() => this.CurrentComponentEditor);

                    UpdateComponentTree();
                }
            }
        }
        /// <summary>
        /// Adds an empty container to the active editor, so an editor pane must already be current.
        /// </summary>
        private void AddEmptyComponentAction()
        {
            var c = _factory.CreateComponent("Empty container");

            _currentComponentEditor.AddComponent(c);
        }

        private void ReferencesUpdated(ReferenceEditorViewModel.ReferencesUpdatedMessage obj)
        {
            UpdateComponentTree();
        }

        /// <summary>
        /// Releases the event dispatcher binding, messenger registrations and the pane selection
        /// handler, which would otherwise keep this view model referenced, then disposes the
        /// reference editor.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _container.Resolve<IEventDispatcher>().UnRegisterBinding(typeof(ItemAddedEvent), ItemAdded);
            _messenger.Unregister(this);
            _panes.SelectionChanged -= _panes_SelectionChanged;

            _referenceEditorViewModel.Dispose();
        }

        /// <summary>
        /// The item is dynamic, so optional members are probed with TypeHelper.PropertyExists; an
        /// item lacking them gets an empty XAML view and the default Python icon. ComponentData
        /// carries the item ID as text, which LoadComponent parses back into a Guid.
        /// </summary>
        private NamespaceViewModel CreatePythonScriptTreeItem(dynamic ps)
        {
            string xaml = "";
            dynamic iconSource
                = "/RSPResource;component/Images/Icons/Workflow/Python.png";

            if (TypeHelper.PropertyExists(ps, "WorkflowTemplateGraphContent") && ps.WorkflowTemplateGraphContent != null)
            {
                xaml = ps.WorkflowTemplateGraphContent.XAMLSource.Value;
            }

            if (TypeHelper.PropertyExists(ps, "CustomImage") && ps.CustomImage != null && !string.IsNullOrWhiteSpace(ps.CustomImage.Base64))
            {
                // The Base64 custom image is decoded into a BitmapImage; its stream must be
                // assigned between BeginInit and EndInit for the image to load from it.
                byte[] binaryData = Convert.FromBase64String(ps.CustomImage.Base64);

                var bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = new MemoryStream(binaryData);
                bitmapImage.EndInit();

                iconSource = bitmapImage;
            }

            NamespaceViewModel tmpPs = new NamespaceViewModel
            {
                Path = (string)ps.Namespace,
                Name = (string)ps.Name,
                ComponentType = "PythonScript",
                ComponentData = (string)ps.ID.ToString(),
                Icon = iconSource,
                XamlView = xaml
            };

            return tmpPs;
        }

        /// <summary>
        /// Creates an unsaved Python script item and shows its details view as a popup with this
        /// view model as parent.
        /// </summary>
        private void CreateNewPythonScript()
        {
            IRSProxyItem item = _container.Resolve<IDataModel>().CreateNew(RSEntityTypes.RSPythonScript);
            IDetailsViewModel vm = _container.Resolve<IViewModelLocator>().Locate<IDetailsViewModel>(RSEntityTypes.RSPythonScript.ToString(), new ParameterOverride("item", item), new ParameterOverride("newItem", true), new ParameterOverride("parent", this));
            _windowController.ShowViewPopup(vm, false, item.Caption);
        }

        /// <summary>
        /// Only Python script items are handled: each is inserted into _allTypes under its
        /// namespace path, and Types is refiltered so the entry can appear at once.
        /// </summary>
        public void ItemAdded(object evtObj)
        {
            var evt = evtObj as ItemAddedEvent;

            if (evt.Item.EntityTypeID == RSEntityTypes.RSPythonScript)
            {
                var tmp = CreatePythonScriptTreeItem(evt.Item);

                var refNameDictionary = _rootComponent.References.Select(x => x.Name).Distinct().ToDictionary(x => x, x => x);

                AddItemToTree(tmp.Path, tmp, _allTypes);

                UpdateComponentTree();
            }
        }

        public bool ShowNameTextBox
        {
            get { return _showNameTextBox; }
            set
            {
                if (_showNameTextBox != value)
                {
                    _showNameTextBox = value;
                    NotifyPropertyChanged(() => this.ShowNameTextBox);
                }
            }
        }

        /// <summary>
        /// Reads false and ignores assignments until the root component exists; InitializeGUI
        /// raises the notification once it has been created.
        /// </summary>
        public bool TraceEnabled 
        { 
            get
            {
                return _rootComponent != null && _rootComponent.TraceExecutionEnabled;
            }
            set
            {
                if (_rootComponent != null)
                {
                    _rootComponent.TraceExecutionEnabled = value;
                    NotifyPropertyChanged(() => this.TraceEnabled);
                }
            }
        }

        /// <summary>
        /// The name is held by whoever supplies GetName and SetName; without SetName an assignment
        /// is dropped and no change is raised.
        /// </summary>
        public string Name
        {
            get
            {
                if (GetName != null)
                {
                    return GetName();
                }
                return "";
            }
            set
            {
                if (SetName != null)
                {
                    SetName(value);
                    NotifyPropertyChanged(() => this.Name);
                }
            }
        }
        public Func<string> GetName { get; set; }
        public Action<string> SetName { get; set; }

        public RelayCommand AddComponentFromTree { get; set; }
        public RelayCommand Execute { get; set; }

        public RelayCommand CreatePythonScript { get; set; }

        public RelayCommand<DiagramItemsChangedEventArgs> ItemsChanged { get; set; }

        public RelayCommand Save { get; set; }

        public RelayCommand AddEmptyComponent { get; set; }

        public ComponentViewModel RootComponentModel
        {
            get
            {
                return _rootComponentModel;
            }
            set
            {
                _rootComponentModel = value;
                NotifyPropertyChanged(() => this.RootComponentModel);
            }
        }

        public NamespaceViewModel SelectedActivity { get; set; }

        /// <summary>
        /// Folder nodes built by AddItemToTree have no ComponentData, so selecting a folder and
        /// running the command adds nothing.
        /// </summary>
        public void AddComponentAction()
        {
            if (SelectedActivity != null)
            {
                if (SelectedActivity != null && !string.IsNullOrEmpty(SelectedActivity.ComponentData))
                {
                    string componentType = SelectedActivity.ComponentType;
                    string data = SelectedActivity.ComponentData;
                    string name = SelectedActivity.Name;

                    IComponent comp = LoadComponent(name, componentType, data);

                    _currentComponentEditor.AddComponent(comp);
                }
            }
        }

        /// <summary>
        /// Maps the ComponentType strings set in BuildAvailableComponentsTree and
        /// CreatePythonScriptTreeItem to factory calls; any other type yields null. Conditional and
        /// ExecuteOnTrue ignore the given name and use fixed names.
        /// </summary>
        private IComponent LoadComponent(string name, string type, string data)
        {
            if (type == "Primitive")
            {
                return _factory.CreatePrimitiveComponent(name, data);
            }
            else if (type == "Type")
            {
                // Type entries store the type's full name, which the resolver turns back into a
                // Type for the factory.
                var type2 = _container.Resolve<ITypeResolver>().Resolve(data);
                return _factory.CreatePrimitiveComponent(name, type2);
            }
            else if (type == "Composite")
            {
                return _factory.CreateComponent(name, data);
            }
            else if (type == "PythonScript")
            {
                // The data is the script ID written by CreatePythonScriptTreeItem; a string that
                // is not a Guid makes the Guid constructor throw.
                var pyScript = _container.Resolve<IDataModel>().GetItem(Guid.Empty, new Guid(data));

                return _factory.CreatePythonComponent(name, pyScript);
            }
            else if (type == "Conditional")
            {
                return _factory.CreateConditionalComponent("Conditional");
            }
            else if (type == "ExecuteOnTrue")
            {
                return _factory.CreateExecuteOnTrueComponent("ExecuteOnTrue");
            }

            return null;
        }

        /// <summary>
        /// Runs the root component, so the whole workflow executes whichever pane is active.
        /// </summary>
        private void ExecuteWorkflowAction()
        {
            // Executor
            var exe = _container.Resolve<IExecutor>();
            exe.Execute(_rootComponent);
        }

        private void InitializeGUI()
        {
            try
            {
                // A failure here is logged and initialization continues, leaving the reference
                // editor field unset.
                _referenceEditorViewModel = _container.Resolve<ReferenceEditorViewModel>();
                NotifyPropertyChanged(() => this.ReferenceEditorViewModel);
            }
            catch (Exception ex)
            {
                _log.UnhandledException(ex, "InitializeGUI");
            }

            // An empty BaseTypeID marks a new workflow item; an existing one is rebuilt from its
            // stored Activity XML, and if that fails the error is logged and an empty root is used
            // so the editor still opens.
            if (_workFlowItem.BaseTypeID != Guid.Empty)//open existing
            {
                dynamic temp = _workFlowItem;
                try
                {
                    _rootComponent = _factory.CreateComponent(temp.Name, temp.Activity.Value);
                }
                catch (Exception ex)
                {
                    _container.Resolve<ILog>().UnhandledException(ex, "InitializeGUI");

                    _rootComponent = _factory.CreateComponent("root");
                }
            }
            else//create new
            {
                _rootComponent = _factory.CreateComponent("root");
            }

            // The order matters: the root view model must exist before its pane is opened, and the
            // tree is built first because opening the pane can set CurrentComponentEditor, which
            // filters _allTypes.
            RootComponentModel = _vmFactory.CreateComponentViewModel(_rootComponent, null) as ComponentViewModel;
            BuildAvailableComponentsTree(_container);
            SetCurrentContainer(RootComponentModel);

            // TraceEnabled depends on the root component created above, so bindings are refreshed
            // only now.
            NotifyPropertyChanged(() => this.TraceEnabled);
        }



        /// <summary>
        /// Builds a fresh tree by inserting each entry at its dotted Path.
        /// </summary>
        private ObservableCollection<NamespaceViewModel> CreateTree(List<NamespaceViewModel> list)
        {
            ObservableCollection<NamespaceViewModel> rootTreeItem = new ObservableCollection<NamespaceViewModel>();
            foreach (var item in list)
            {
                AddItemToTree(item.Path, item, rootTreeItem);
            }
            return rootTreeItem;
        }

        /// <summary>
        /// Rebuilds the collection with the new item included, putting nodes that have children
        /// first, then leaves, each group ordered by name. A folder created just before has no
        /// children at this point, so it sorts among the leaves until the same level is sorted
        /// again.
        /// </summary>
        private void AddSorted(NamespaceViewModel item, ObservableCollection<NamespaceViewModel> tree)
        {
            var tmp = new List<NamespaceViewModel>();
            tmp.Add(item);
            tmp.AddRange(tree);
            tree.Clear();
            tree.AddRange(tmp.OrderBy(x => x.Children.Count == 0).ThenBy(x => x.Name));
        }

        /// <summary>
        /// The first dot segment, trimmed and lower-cased, is matched against existing nodes; a
        /// missing folder is created with the original segment as Name. For path "A.B" and item X,
        /// folder A is found or made, the call repeats with "B" on A's children, and X ends up
        /// under A then B. An empty first segment places the item at the current level.
        /// </summary>
        private void AddItemToTree(string name, NamespaceViewModel item, ObservableCollection<NamespaceViewModel> tree)
        {
            var split = name.Split(".".ToCharArray());
            string currentPath = split[0].Trim().ToLower();
            if (String.IsNullOrEmpty(currentPath))
            {
                this.AddSorted(item, tree);
            }
            else
            {
                NamespaceViewModel ns = tree.FirstOrDefault(x => x.Name.Trim().ToLower() == currentPath);
                if (ns == null)
                {
                    ns = new NamespaceViewModel()
                    {
                        Name = split[0],
                        Path = name,
                        Icon = "/RSPResource;component/Images/Icons/Metro/FolderWOBackground.png"
                    };
                    this.AddSorted(ns, tree);
                }

                if (split.Length > 1)
                {
                    AddItemToTree(string.Join(".", split.Skip(1)), item, ns.Children);
                }
                else
                {
                    AddSorted(item, ns.Children);
                }
            }
        }

        /// <summary>
        /// Gathers every addable component into one list: two fixed program-flow entries plus
        /// entries from five sources, then turns it into the namespace tree.
        /// </summary>
        private void BuildAvailableComponentsTree(IUnityContainer container)
        {
            List<NamespaceViewModel> al = new List<NamespaceViewModel>();

            al.Add(new NamespaceViewModel
            {
                Path = "Program flow",
                Name = "Conditional",
                ComponentType = "Conditional",
                ComponentData = "Conditional",
                Icon = "/RSPResource;component/Images/Icons/Workflow/Conditional.png"
            });

            al.Add(new NamespaceViewModel
            {
                Path = "Program flow",
                Name = "Execute on true",
                ComponentType = "ExecuteOnTrue",
                ComponentData = "ExecuteOnTrue",
                Icon = "/RSPResource;component/Images/Icons/Workflow/ExecuteOnTrue.png"
            });

            // Registered actions are grouped by their concrete type's namespace; the full type
            // name is the data later passed to CreatePrimitiveComponent.
            container.ResolveAll<IAction>().ToList().ForEach((IAction a) =>
            {
                al.Add(new NamespaceViewModel
                {
                    Path = a.GetType().Namespace,
                    Name = a.GetType().Name,
                    ComponentType = "Primitive",
                    ComponentData = a.GetType().FullName,
                    Icon = "/RSPResource;component/Images/Icons/Workflow/Primitive.png"
                });
            });

            // The loaded assembly is found by exact full name, and each of its types is listed
            // under its DisplayAttribute name.
            AppDomain.CurrentDomain.GetAssemblies()
                .FirstOrDefault(a => a.FullName == "ALNEVIO.RSProduction.Framework.Data.ProxyTypes, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null")
                .GetTypes().ToList().ForEach(a =>
                {
                    al.Add(new NamespaceViewModel
                    {
                        Path = a.Namespace,
                        Name = a.GetCustomAttributes(typeof(DisplayAttribute), false).Cast<DisplayAttribute>().FirstOrDefault().Name, 
                        ComponentType = "Type",
                        ComponentData = a.FullName,
                        Icon = "/RSPResource;component/Images/Icons/Workflow/Type.png"
                    });
                });

            // System events are grouped under a single "Events" folder and loaded like other Type
            // entries.
            container.ResolveAll<ISystemEvent>().Select(e => e.GetType()).ToList().ForEach(a =>
            {
                al.Add(new NamespaceViewModel
                {
                    Path = "Events",
                    Name = a.Name,
                    ComponentType = "Type",
                    ComponentData = a.FullName,
                    Icon = "/RSPResource;component/Images/Icons/Workflow/Type.png"
                });
            });

            var envModel = container.Resolve<IEnvironment>().Model;
            // Stored workflows become Composite entries whose data is their activity XML, so
            // LoadComponent builds a nested copy from it.
            envModel.GetItems(RSEntityTypes.RSWorkflow, true).Cast<dynamic>().ToList().ForEach((dynamic a) =>
            {
                al.Add(new NamespaceViewModel
                {
                    Path = (string)a.Namespace,
                    Name = (string)a.Name,
                    ComponentType = "Composite",
                    ComponentData = (string)a.Activity.Value,
                    Icon = "/RSPResource;component/Images/Icons/Workflow/Composite.png"
                });
            });

            // Python scripts are passed through the product feature filter before being listed.
            environment.ProductFeatureHandler.Filter(_container.Resolve<IDataModel>().GetItems(RSEntityTypes.RSPythonScript, true)).Cast<dynamic>().ToList().ForEach((dynamic a) =>
            {
                al.Add(CreatePythonScriptTreeItem(a));
            });

            // Only _allTypes is replaced here; Types is refilled later by UpdateComponentTree.
            _allTypes = CreateTree(al);
        }

        /// <summary>
        /// Writes the root's XML into the item's Activity and, if the item has a Hash property, the
        /// root's hash, then saves through the data model. OnSaveAction runs only after a save that
        /// did not throw; errors are logged.
        /// </summary>
        private void SaveComponent()
        {
            try
            {
                dynamic temp = _workFlowItem;
                temp.Activity = new DataRepositoryShared.RSWorkflowXmlString() { Value = _rootComponent.ToXml() };

                if (TypeHelper.PropertyExists(temp, "Hash"))
                {
                    temp.Hash = _rootComponent.Hash;
                }

                _container.Resolve<IDataModel>().Save(temp);

                if (OnSaveAction != null)
                {

                    OnSaveAction();
                }
            }
            catch (Exception ex)
            {
                _container.Resolve<ILog>().UnhandledException(ex, "SaveComponent");
            }
        }

        /// <summary>
        /// Fetched lazily from the view, which must be a WorkflowEditorView, and the selection
        /// handler is attached only when the group is first obtained.
        /// </summary>
        private RadPaneGroup Panes
        {
            get
            {
                if (_panes == null)
                {
                    _panes = (View as WorkflowEditorView).Panes;

                    if (_panes != null)
                    {
                        this._panes.SelectionChanged += _panes_SelectionChanged;
                    }
                }

                return _panes;
            }
        }

        /// <summary>
        /// The first newly selected pane becomes the current editor.
        /// </summary>
        void _panes_SelectionChanged(object sender, RadSelectionChangedEventArgs e)
        {
            _log.Information(e.ToString(), "_panes_SelectionChanged");

            if (e.AddedItems.Count > 0)
            {
                SetCurrentWindow((RadPane)e.AddedItems[0]);
            }
        }

        /// <summary>
        /// Only container components get an editor pane; GetEditorWindow reuses an open one or
        /// creates it. Exceptions are logged rather than thrown.
        /// </summary>
        private void SetCurrentContainer(IComponentViewModel comp)
        {
            try
            {
                if (comp != null)
                {
                    if (comp.IsContainer)
                    {
                        RadPane p = GetEditorWindow(comp);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.UnhandledException(ex, "SetCurrentContainer");
            }
        }

        /// <summary>
        /// Expects the pane's DataContext to be the editor view model set in GetEditorWindow, and
        /// points the reference editor at that pane's component.
        /// </summary>
        private void SetCurrentWindow(RadPane pane)
        {
            WorkflowComponentEditorViewModel model = (WorkflowComponentEditorViewModel)pane.DataContext;

            this.CurrentComponentEditor = model;
            _referenceEditorViewModel.Source = model.ComponentGraph.Component;

        }

        private RadPane GetEditorWindow(IComponentViewModel comp)
        {
            RadPane pane = null;

            if (_editors.ContainsKey(comp))
            {
                pane = _editors[comp];
            }
            else
            {
                pane = new RadPane();

                var vm = _container.Resolve<WorkflowComponentEditorViewModel>();
                // Each pane gets its own editor view model and graph view model built from the
                // same component.
                vm.ComponentGraph = _vmFactory.CreateComponentViewModel(comp.Component, null) as ComponentViewModel;
                // Double-clicking a container inside this pane opens that container in its own
                // pane.
                vm.ItemDoubleClicked += _currentComponentEditor_ItemDoubleClicked;

                pane.Unloaded += pane_Unloaded;

                // The pane is registered before it is shown, so a double click on the same
                // container while it is open finds this entry.
                _editors.Add(comp, pane);
                pane.Header = comp.Name;
                pane.Tag = comp;

                pane.DataContext = vm;
                pane.Content = vm.View;

                if (View != null) // results in error in unit test
                {
                    Panes.AddItem(pane, DockPosition.Top);
                }
                else
                {
                    // Without a view there is no pane group and no selection event, so the pane is
                    // made current directly.
                    SetCurrentWindow(pane);
                }
            }

            return pane;
        }



        /// <summary>
        /// Detaches the handlers, drops the mapping so reopening the container creates a new pane,
        /// and disposes the pane's editor view model.
        /// </summary>
        void pane_Unloaded(object sender, RoutedEventArgs e)
        {
            var pane = sender as RadPane;
            pane.Unloaded -= this.pane_Unloaded;

            if (pane.DataContext != null && pane.DataContext is WorkflowComponentEditorViewModel)
            {
                var vm = pane.DataContext as WorkflowComponentEditorViewModel;
                vm.ItemDoubleClicked -= this._currentComponentEditor_ItemDoubleClicked;

                _editors.Remove((IComponentViewModel)pane.Tag);

                vm.Dispose();
            }
        }

        void _currentComponentEditor_ItemDoubleClicked(WorkflowComponentEditorViewModel sender, WorkflowComponentEditorViewModel.DoubleClickEventArgs e)
        {
            SetCurrentContainer(e.Item);
        }

        /// <summary>
        /// Shows all top-level nodes when the current component has no references; otherwise keeps
        /// nodes with an empty Path or a Path starting with some reference name, case-sensitive. A
        /// reference named "Events" keeps the Events folder, for example. With no current editor,
        /// Types stays empty.
        /// </summary>
        private void UpdateComponentTree()
        {
            Types.Clear();

            if (_currentComponentEditor != null)
            {
                if (_currentComponentEditor.ComponentGraph.Component.References.Count > 0)
                {
                    Types.AddRange(_allTypes.Where(x => string.IsNullOrEmpty(x.Path) || _currentComponentEditor.ComponentGraph.Component.References.Count(y => x.Path.StartsWith(y.Name)) > 0));
                }
                else
                {
                    Types.AddRange(_allTypes);
                }
            }
        }
        /// <summary>
        /// Resolved in the constructor and read while building the available components tree.
        /// </summary>
        private IEnvironment environment;

    }
}
