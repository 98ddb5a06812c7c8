using System;
using System.Collections.Generic;

namespace ALNEVIO.RSProduction.Framework.Workflow.ComponentModel
{
    /// <summary>
    /// Node of a workflow: child components, properties, and links between the properties of
    /// itself and its children.
    /// </summary>
    public interface IComponent : IComponentModelItem
    {
        IComponent Clone();
        IComponent Clone(IComponent parentClone);
        bool TraceExecutionEnabled { get; set; }
        ExecutionMode ExecutionMode { get; set; }
        string Hash { get; set; }
        Exception UnhandledException { get; }
        IList<IComponent> Components { get; }
        IList<ILink> Links { get; }
        IList<IDependency> Dependencies { get; }
        IList<IProperty> Properties { get; }
        IList<IReference> References { get; }
        IExceptionHandler ExceptionHandler { get; set; }
        void AddComponent(IComponent component);
        IProperty AddProperty(string name, Type dataType);
        IProperty AddProperty(string name, Type dataType, object value);
        IProperty AddProperty(IProperty property);
        void RemoveProperty(IProperty property);
        void RemoveComponent(IComponent component);
        ILink AddLink(IProperty source, IProperty dest);
        IExportedPropertyLink AddExportedPropertyLink(IProperty source, IProperty dest);
        IReference AddReference(IReference reference);
        void RemoveReference(IReference reference);
        void RemoveLink(ILink link);
        IEnumerable<ILink> LinksFrom();
        IEnumerable<ILink> LinksTo();
        IEnumerable<IExportedPropertyLink> GetExportedLinks();
        IEnumerable<IExportedPropertyLink> GetInboundExportedLinks();
        IEnumerable<IExportedPropertyLink> GetOutBoundExportedLinks();
        void UpdateHash();
        IProperty GetPropertyByName(string name);
        IComponent GetComponentByName(string name);
        IProperty GetComponentPropertyByName(string parentName, string propertyName);
    }

    /// <summary>Component that runs instead of its parent's children when one of them throws.</summary>
    public interface IExceptionHandler : IComponent { }

    /// <summary>Component that does its own work instead of running children.</summary>
    public interface IPrimitiveComponent : IComponent { }

    /// <summary>Runs a .NET action type (IAction) with the component's properties.</summary>
    public interface IActionTypeDotNetWrapper : IPrimitiveComponent
    {
        string TypeName { get; set; }
    }

    /// <summary>Exposes the properties of a wrapped .NET object.</summary>
    public interface ITypeDotNetWrapper : IPrimitiveComponent
    {
        string TypeName { get; set; }
        object Instance { get; }
    }

    /// <summary>Runs a stored Python script with the component's properties as variables.</summary>
    public interface IPythonWrapper : IPrimitiveComponent
    {
        Guid PythonScriptID { get; set; }
        string PythonScript { get; }
        bool UseLocalScript { get; }
    }

    /// <summary>Runs TrueBranch or FalseBranch depending on its Condition property.</summary>
    public interface IConditionalComponent : IComponent
    {
        IComponent TrueBranch { get; set; }
        IComponent FalseBranch { get; set; }
    }

    /// <summary>Runs its children only when its Condition property is true.</summary>
    public interface IExecuteOnTrueComponent : IComponent { }

    public interface IDependency { }

    public interface IReference
    {
        string Name { get; set; }
        string ToXml();
    }

    public enum ExecutionMode
    {
        Normal = 0,
        EnsureGUIThread = 1
    }
}
