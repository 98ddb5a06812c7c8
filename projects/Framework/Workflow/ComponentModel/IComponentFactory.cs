/*
 * Contract for building workflow components, either empty by name or from XML, including the
 * conditional, execute-on-true, primitive .NET and Python kinds, plus references.
 */
using System;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace ALNEVIO.RSProduction.Framework.Workflow.ComponentModel
{
    /// <summary>Creates workflow components, empty or from their XML.</summary>
    public interface IComponentFactory
    {
        IComponent CreateComponent(string name);
        IComponent CreateComponent(string name, string xmlString);
        IReference CreateReference(string name);
        IExecuteOnTrueComponent CreateExecuteOnTrueComponent(string name);
        IConditionalComponent CreateConditionalComponent(string name);
        IPrimitiveComponent CreatePrimitiveComponent(string name, string typeName);
        /// <summary>
        /// The type can be named either as text, resolved later, or directly as a Type.
        /// </summary>
        IPrimitiveComponent CreatePrimitiveComponent(string name, Type type);
        IPrimitiveComponent CreatePythonComponent(string name, IRSProxyItem pythonScript);
    }
}
