using System;
using System.Collections.Generic;
using System.Linq;

namespace ALNEVIO.RSProduction.Framework.Workflow.ComponentModel
{
    /// <summary>
    /// Value of a component. Value goes through the custom get and set actions when they are
    /// set; the internal value is the stored one.
    /// </summary>
    public interface IProperty : IComponentModelItem
    {
        Type DataType { get; set; }
        object Value { get; set; }
        bool CanRead { get; set; }
        bool CanWrite { get; set; }
        Action<IComponent, object> CustomSetValueAction { get; set; }
        Func<IComponent, object> CustomGetValueAction { get; set; }
        void SetInternalValue(object value);
        object GetInternalValue();
    }

    /// <summary>Property of the object that a .NET wrapper stands for.</summary>
    public interface IClassProperty : IProperty { }

    /// <summary>Joins a source property to a destination property.</summary>
    public interface ILink : IComponentModelItem
    {
        IProperty Source { get; set; }
        IProperty Destination { get; set; }
        void TransferValue(ITrace trace = null);
    }

    /// <summary>Joins a property of a component to a property of one of its children.</summary>
    public interface IExportedPropertyLink : ILink { }

    public static class PropertyExtensions
    {
        /// <summary>The property with this name, or null.</summary>
        public static IProperty ByName(this IEnumerable<IProperty> properties, string name)
        {
            return properties.FirstOrDefault(p => p.Name == name);
        }
    }
}
