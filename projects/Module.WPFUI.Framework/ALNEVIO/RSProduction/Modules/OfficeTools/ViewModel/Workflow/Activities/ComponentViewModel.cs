/*
 * Turns a workflow component into a graph source for a Telerik diagram. Its items are view models
 * for the child components and for the container's non-system-defined (exported) properties, and
 * its links wrap the model's property links. Each item is built through
 * IComponentViewModelFactory, which resolves from the Unity container the view model registered
 * for the item's type or its nearest base type. FindItem maps a property to the item that shows
 * it, which gives each diagram link its two ends. AddComponent only mirrors a component the model
 * already holds, while the other editing methods also change the model. Adding a link or exporting
 * a property raises the component-level PropertyChanged event for the affected property.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;
using Microsoft.Practices.Unity;
using Telerik.Windows.Diagrams.Core;
using ILink = ALNEVIO.RSProduction.Framework.Workflow.ComponentModel.ILink;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Workflow.Activities
{
    /// <summary>
    /// Diagram item for a workflow component. A container lists its child components and its own
    /// (exported) properties as items, and the links between their properties as links.
    /// </summary>
    public class ComponentViewModel : ViewModelBase, IComponentViewModel, IGraphSource<IComponentViewModel>
    {
        protected IUnityContainer _container;
        protected IComponentFactory _factory;
        protected IComponentViewModelFactory _vmFactory;
        private IComponent _component;
        /// <summary>
        /// ObservableCollection raises CollectionChanged, so the diagram follows additions and
        /// removals made here.
        /// </summary>
        private readonly ObservableCollection<IComponentViewModel> _items = new ObservableCollection<IComponentViewModel>();
        private readonly ObservableCollection<ILink<IComponentViewModel>> _links = new ObservableCollection<ILink<IComponentViewModel>>();
        /// <summary>
        /// Backing delegate for the explicit IComponentViewModel.PropertyChanged event, kept apart
        /// from the NotifyPropertyChanged notices of the base class.
        /// </summary>
        private EventHandler<PropertyEventArgs> _propertyChanged;

        public ComponentViewModel(IComponent component, IComponentFactory factory, ComponentViewModel parent, IUnityContainer container,
            IComponentViewModelFactory vmFactory, string xamlView)
            : base(container)
        {
            _container = container;
            _factory = factory;
            _vmFactory = vmFactory;
            _component = component;
            Parent = parent;
            XamlView = xamlView;

            // IsContainer is virtual and called from this constructor, so a derived override
            // decides whether children are built.
            if (_component != null && IsContainer)
            {
                foreach (var child in _component.Components) _items.Add(CreateItem(child));
                // System-defined properties are left out, so only exported properties appear as
                // items.
                foreach (var property in _component.Properties.Where(p => !p.Presentation.IsSystemDefined)) _items.Add(CreateItem(property));
                // Links come last because AddLinkViewModel looks up both ends among the items
                // already added; a link whose ends are not there yet would be dropped.
                foreach (var link in _component.Links) AddLinkViewModel(link);
            }
        }

        public IComponent Component
        {
            get { return _component; }
            set { _component = value; NotifyPropertyChanged(() => Component); }
        }

        /// <summary>
        /// Gives an empty string rather than null when there is no component.
        /// </summary>
        public virtual string Name { get { return _component != null ? _component.Name : ""; } }

        public IComponentViewModel Parent { get; set; }

        public string XamlView { get; set; }

        public virtual string Icon { get { return "/RSPResource;component/Images/Icons/Workflow/Composite.png"; } }

        public virtual bool IsContainer { get { return true; } }

        public virtual bool IsReadOnly { get { return false; } }

        public bool IsProperty { get; set; }

        public virtual bool IsSystemDefined
        {
            // Reads false and ignores writes while there is no component.
            get { return _component != null && _component.Presentation.IsSystemDefined; }
            internal set { if (_component != null) _component.Presentation.IsSystemDefined = value; }
        }

        public virtual double Height
        {
            // Height, Width and Position read and write the component's Presentation directly, so
            // they expect a component to be set.
            get { return _component.Presentation.Size.Height; }
            set { _component.Presentation.Size.Height = value; NotifyPropertyChanged(() => Height); }
        }

        public virtual double Width
        {
            get { return _component.Presentation.Size.Width; }
            set { _component.Presentation.Size.Width = value; NotifyPropertyChanged(() => Width); }
        }

        public virtual Point Position
        {
            // Copies X and Y into a new Point; the setter writes both coordinates back to the
            // model.
            get { return new Point(_component.Presentation.Position.X, _component.Presentation.Position.Y); }
            set
            {
                _component.Presentation.Position.X = value.X;
                _component.Presentation.Position.Y = value.Y;
                NotifyPropertyChanged(() => Position);
            }
        }

        public IEnumerable<IComponentViewModel> Items { get { return _items; } }

        public IEnumerable<ILink<IComponentViewModel>> Links { get { return _links; } }

        /// <summary>
        /// The non-generic IGraphSource members return the same collections for the Telerik
        /// diagram.
        /// </summary>
        System.Collections.IEnumerable IGraphSource.Items { get { return _items; } }

        IEnumerable<Telerik.Windows.Diagrams.Core.ILink> IGraphSource.Links { get { return _links; } }

        /// <summary>
        /// Explicit add and remove keep this event's subscribers in the separate delegate.
        /// </summary>
        event EventHandler<PropertyEventArgs> IComponentViewModel.PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>Adds a component (already held by this component) to the diagram.</summary>
        public void AddComponent(IComponent comp)
        {
            // Only adds the diagram item; the component model itself is left unchanged.
            _items.Add(CreateItem(comp));
        }

        /// <summary>Links two properties in this component and shows the link.</summary>
        public void AddLink(IProperty source, IProperty dest)
        {
            // The model creates the link first; it is shown only if both of its ends are found
            // among the items.
            AddLinkViewModel(_component.AddLink(source, dest));
            OnPropertyChanged(source);
        }

        public void RemoveComponent(IComponentViewModel component)
        {
            // Links touching the component are removed from the diagram first; ToList takes a
            // snapshot, because removing from the collection while it is enumerated would throw.
            foreach (var link in _links.Where(l => l.Source == component || l.Target == component).ToList()) _links.Remove(link);
            _component.RemoveComponent(component.Component);
            _items.Remove(component);
        }

        public void RemoveLink(PropertyLinkViewModel link)
        {
            // The model link is removed before its diagram link.
            _component.RemoveLink(link.Link);
            _links.Remove(link);
        }

        /// <summary>
        /// Adds a property of this component under the name of the inner component's property and
        /// links the two: a readable inner property feeds the new one, otherwise the new one feeds it.
        /// </summary>
        public void ExportProperty(string name, Type type, IComponent comp)
        {
            // Null when the inner component has no property of that name; the exported property is
            // then added without a link.
            var inner = comp.Properties.ByName(name);
            var exported = _component.AddProperty(name, type);
            _items.Add(CreateItem(exported));
            if (inner != null)
            {
                // A readable inner property is the source and the exported one the destination;
                // otherwise the exported property feeds the inner one.
                AddLinkViewModel(inner.CanRead ? _component.AddExportedPropertyLink(inner, exported) : _component.AddExportedPropertyLink(exported, inner));
            }
            // Raised whether or not a link was made.
            OnPropertyChanged(exported);
        }

        protected void OnPropertyChanged(IProperty property)
        {
            // A local copy of the handler keeps an unsubscribe between the check and the call from
            // turning the call into a null call.
            var handler = _propertyChanged;
            if (handler != null) handler(this, new PropertyEventArgs(property));
        }

        private IComponentViewModel CreateItem(IComponentModelItem item)
        {
            var vm = _vmFactory.CreateComponentViewModel(item, this);
            // Recorded from the model item so that FindItem can tell property items from component
            // items.
            vm.IsProperty = item is IProperty;
            return vm;
        }

        /// <summary>A link's ends are the items holding its properties: a child component or an exported property.</summary>
        private void AddLinkViewModel(ILink link)
        {
            var source = FindItem(link.Source);
            var target = FindItem(link.Destination);
            if (source != null && target != null) _links.Add(new PropertyLinkViewModel(link, source, target));
        }

        private IComponentViewModel FindItem(IProperty property)
        {
            // A property owned by this component is one of its exported properties and is shown by
            // an ExportedPropertyViewModel; any other property is shown by the item of the child
            // component that owns it.
            if (property.Parent == _component)
            {
                return _items.OfType<ExportedPropertyViewModel>().FirstOrDefault(x => x.Property == property);
            }
            return _items.FirstOrDefault(x => !x.IsProperty && x.Component == property.Parent);
        }
    }

    /// <summary>Conditional block: holds its true and false branches, so it acts as a container.</summary>
    public class ConditionalComponentViewModel : ComponentViewModel
    {
        public ConditionalComponentViewModel(IComponent component, IComponentFactory factory, ComponentViewModel parent, IUnityContainer container,
            IComponentViewModelFactory vmFactory, string xamlView)
            : base(component, factory, parent, container, vmFactory, xamlView)
        {
        }

        /// <summary>
        /// The icon is the only thing this class overrides.
        /// </summary>
        public override string Icon { get { return "/RSPResource;component/Images/Icons/Workflow/Conditional.png"; } }
    }

    /// <summary>Diagram link between two items for a link of the component model.</summary>
    public class PropertyLinkViewModel : ILink<IComponentViewModel>
    {
        public PropertyLinkViewModel(ILink link, IComponentViewModel source, IComponentViewModel target)
        {
            Link = link;
            Source = source;
            Target = target;
        }

        public ILink Link { get; private set; }

        public string Name { get { return Link.Name; } }

        public IComponentViewModel Source { get; set; }

        public IComponentViewModel Target { get; set; }

        /// <summary>
        /// The non-generic Telerik link works with object; the value must be an
        /// IComponentViewModel, or the cast throws InvalidCastException.
        /// </summary>
        object Telerik.Windows.Diagrams.Core.ILink.Source { get { return Source; } set { Source = (IComponentViewModel)value; } }

        object Telerik.Windows.Diagrams.Core.ILink.Target { get { return Target; } set { Target = (IComponentViewModel)value; } }
    }

    /// <summary>Tells which property of a component changed (a link or an export added).</summary>
    public class PropertyEventArgs : EventArgs
    {
        public PropertyEventArgs(IProperty property)
        {
            Property = property;
        }

        public IProperty Property { get; private set; }
    }

    /// <summary>The property the user chose to export from the selected component.</summary>
    public class ExportPropertyArgs
    {
        public ExportPropertyArgs(string name, Type propertyType)
        {
            // Stores the chosen name and type as one nested item.
            PropertyItem = new ExportedPropertyItem { Name = name, PropertyType = propertyType };
        }

        public ExportedPropertyItem PropertyItem { get; private set; }

        public class ExportedPropertyItem
        {
            public string Name { get; set; }
            public Type PropertyType { get; set; }
        }
    }

    /// <summary>
    /// Creates the view model registered (by name) for the component's type or its nearest base type,
    /// handing on the component, the component factory, the parent, the container and itself.
    /// </summary>
    public class ComponentViewModelFactory : IComponentViewModelFactory
    {
        private readonly IUnityContainer _container;

        public ComponentViewModelFactory(IUnityContainer container)
        {
            _container = container;
        }

        public IComponentViewModel CreateComponentViewModel(IComponentModelItem comp, IComponentViewModel parent)
        {
            // Walks up the base types until a view model is registered under a type's full name:
            // for an item of type D deriving from B, with only B registered, the loop stops at B.
            var type = comp.GetType();
            while (type != null && !_container.IsRegistered(typeof(IComponentViewModel), type.FullName)) type = type.BaseType;
            // Past System.Object, BaseType is null, so an item with no registered type anywhere in
            // its chain ends here.
            if (type == null) throw new InvalidOperationException("No view model registered for " + comp.GetType().FullName);

            // The override names must match the constructor parameters of the registered view
            // model, as in ComponentViewModel; the component factory is resolved again on each
            // call, and xamlView is passed as null.
            return _container.Resolve<IComponentViewModel>(type.FullName,
                new ParameterOverride("component", comp),
                new ParameterOverride("factory", _container.Resolve<IComponentFactory>()),
                new ParameterOverride("parent", parent),
                new ParameterOverride("container", _container),
                new ParameterOverride("vmFactory", this),
                new ParameterOverride("xamlView", null));
        }
    }
}
