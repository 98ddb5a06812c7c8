/*
 * A view model for a workflow component's diagram editor. It keeps the edited ComponentViewModel
 * and its underlying component container, and tracks the selected item. It adds and removes
 * components and links and exports properties of the selected component. It connects two
 * components by choosing a source and destination property. The ComponentGraph setter must run
 * first, because AddComponent, RemoveComponent, RemovePropertyLink and ExportPropertyAction all go
 * through the graph and container it stores.
 */
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;
using ALNEVIO.RSProduction.Framework.Workflow.Helpers;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.View;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Generic;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Workflow;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Workflow.Activities;
using Microsoft.Practices.Unity;
using System;
using System.Dynamic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class WorkflowComponentEditorViewModel : DiagramEditorViewModelBase
    {
        private PropertySelectorViewModel _propertySelector;
        /// <summary>
        /// Seeded from the container's component count whenever ComponentGraph changes, then
        /// incremented by each AddComponent.
        /// </summary>
        private long _componentCount;
        private IComponent _currentContainer;

        IDispatcherHelper _dispatcherHelper;
        IWindowController _windowController;
        IUnityContainer _container;

        ComponentViewModel _currentComponentModel;
        IComponent _currentSelectedComponent;

        public WorkflowComponentEditorViewModel(IUnityContainer container, IDispatcherHelper dispatcher, IWindowController windowController)
            : base(container)
        {
            _container = container;
            _dispatcherHelper = dispatcher;
            _windowController = windowController;

            this.ExportProperty = new RelayCommand<ExportPropertyArgs>(ExportPropertyAction);
            _propertySelector = _container.Resolve<PropertySelectorViewModel>();
        }

        /// <summary>
        /// The setter ignores null and unchanged values, so this property cannot be cleared and
        /// raises change notification only on a real change.
        /// </summary>
        public IComponent CurrentSelectedComponent
        {
            get { return _currentSelectedComponent; }
            set
            {
                if (value != null && _currentSelectedComponent != value)
                {
                    _currentSelectedComponent = value;
                    this.NotifyPropertyChanged(() => this.CurrentSelectedComponent);
                }
            }
        }

        IComponentViewModel _selectedItem;
        public IComponentViewModel SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // Null is ignored and the comparison is by reference; a new item also updates
                // CurrentSelectedComponent to its Component.
                if (value != null && !Object.ReferenceEquals(value, _selectedItem))
                {
                    _selectedItem = value;
                    if (_selectedItem != null)
                    {
                        this.CurrentSelectedComponent = _selectedItem.Component;

                    }
                }
            }
        }

        void ExportPropertyAction(ExportPropertyArgs args)
        {
            // Exports the chosen property's name and type, taken from the command argument,
            // against the current selection; ComponentGraph must already be set.
            _currentComponentModel.ExportProperty(args.PropertyItem.Name, args.PropertyItem.PropertyType, _currentSelectedComponent);

        }




        public ComponentViewModel ComponentGraph
        {
            get { return _currentComponentModel; }
            set
            {
                // Null assignments are skipped, so once a graph is set the editor always keeps
                // one.
                if (value != null && value != _currentComponentModel)
                {
                    _currentComponentModel = value;
                    _currentContainer = value.Component;
                    _componentCount = _currentContainer.Components.Count;
                    this.NotifyPropertyChanged(() => this.ComponentGraph);
                }
            }
        }

        public void AddComponent(IComponent comp)
        {
            if (comp != null)
            {
                // The component is added to the underlying container first and given a position,
                // then mirrored into the graph view model; every new component starts at (100,
                // 100).
                _currentContainer.AddComponent(comp);
                comp.Presentation.Position = new RSProduction.Framework.Workflow.Helpers.Point(100, 100);
                this.ComponentGraph.AddComponent(comp);
                _componentCount++;
            }
        }

        public event DoubleClickEventHandler ItemDoubleClicked;
        public class DoubleClickEventArgs
        {
            public IComponentViewModel Item { get; set; }
        }
        public delegate void DoubleClickEventHandler(WorkflowComponentEditorViewModel sender, DoubleClickEventArgs e);


        /// <summary>
        /// Raises ItemDoubleClicked with the clicked item; without subscribers it does nothing.
        /// </summary>
        public void DoubleClick(IComponentViewModel source)
        {
            if (ItemDoubleClicked != null)
            {
                ItemDoubleClicked(this, new DoubleClickEventArgs() { Item = source });
            }
        }

        public RelayCommand<ExportPropertyArgs> ExportProperty { get; set; }

        public void SelectParent(IComponentViewModel source)
        {

        }

        public void RemoveComponent(IComponentViewModel component)
        {
            _currentComponentModel.RemoveComponent(component);
        }
        public void RemovePropertyLink(PropertyLinkViewModel link)
        {
            _currentComponentModel.RemoveLink(link);

        }

        protected override void Dispose(bool disposing)
        {
            // The selector resolved in the constructor is disposed only on explicit disposal.
            if (disposing && _propertySelector != null)
            {
                _propertySelector.Dispose();
            }
            base.Dispose(disposing);
        }

        public void AddConnection(IComponentViewModel source, IComponentViewModel dest)
        {
            // Both endpoint components are assigned before the property lists are inspected, and
            // the selector carries them into the popup if one is shown.
            _propertySelector.Source = source.Component;
            _propertySelector.Destination = dest.Component;

            // Only readable properties that are not system-defined can serve as a link source.
            var sourceprops = source.Component.Properties.Where(x => !x.Presentation.IsSystemDefined && x.CanRead).ToList();
            if (sourceprops.Count == 0)
            {
                //Error, no properties defined;
                return;
            }
            // For example, with one eligible source property and one destination property, the
            // link is made at once with no popup. Two source properties, or one source and three
            // destinations, fall through to the popup.
            if (sourceprops.Count == 1)
            {
                _propertySelector.SourceProperty = sourceprops.FirstOrDefault();
                if (_propertySelector.DestinationProperties.Count == 0)
                {
                    //Error, no properties defined;
                    return;
                }
                if (_propertySelector.DestinationProperties.Count == 1)
                {
                    _propertySelector.DestinationProperty = _propertySelector.DestinationProperties.FirstOrDefault();
                    AfterPropertiesSelectedAction();
                    return;
                }
            }

            // The popup service's window, when one exists, becomes the popup's owner; otherwise
            // the owner stays null.
            ContentControl ownerWindow = null;
            if (base.PopupService != null)
            {
                ownerWindow = (ContentControl)base.PopupService.Window;
            }

            // AfterPropertiesSelectedAction is handed over as the callback, so the link is created
            // from whatever the selector holds when it runs.
            _windowController.ShowViewPopup(_propertySelector, true, "Choose properties to connect", AfterPropertiesSelectedAction,  ownerWindow);

        }

        private void AfterPropertiesSelectedAction()
        {
            // If either property is still null, no link is added and the graph is left unchanged.
            if (_propertySelector.SourceProperty != null && _propertySelector.DestinationProperty != null)
            {
                this.ComponentGraph.AddLink(_propertySelector.SourceProperty, _propertySelector.DestinationProperty);
            }
        }
    }
}
