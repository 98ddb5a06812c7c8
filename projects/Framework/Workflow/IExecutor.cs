using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;

namespace ALNEVIO.RSProduction.Framework.Workflow
{
    /// <summary>Runs a workflow on a clone of the component and returns the clone.</summary>
    public interface IExecutor
    {
        IComponent Execute(IComponent component, object context, params IProperty[] propertyOverride);
        IComponent Execute(IComponent component, params IProperty[] propertyOverride);
        IComponent Execute(IComponent component);
    }
}
