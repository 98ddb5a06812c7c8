/*
 * Contract for a node in a nested component view-model tree: each node wraps an IComponent, knows
 * its Parent, exposes child Items and Links typed for Telerik diagrams, and carries size and
 * Position.
 */
using System;
using System.Collections.Generic;
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;
using System.Windows;
using Telerik.Windows.Diagrams.Core;


namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Workflow.Activities
{
    public interface IComponentViewModel
    {
        string Name { get; }

        IComponent Component { get; set; }

        IComponentViewModel Parent { get; set; }

        double Height { get; set; }

        double Width { get; set; }

        Point Position { get; set; }

        /// <summary>
        /// Takes a model component, while RemoveComponent takes the view model and RemoveLink a
        /// link view model.
        /// </summary>
        void AddComponent(IComponent comp);

        void AddLink(IProperty source, IProperty dest);

        void RemoveComponent(IComponentViewModel component);

        void RemoveLink(PropertyLinkViewModel link);

        bool IsProperty { get; set; }

        bool IsContainer { get; }

        IEnumerable<IComponentViewModel> Items { get; }

        IEnumerable<ILink<IComponentViewModel>> Links { get; }

        event EventHandler<PropertyEventArgs> PropertyChanged;
    }
}
