using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Framework.Workflow.Actions
{
    /// <summary>
    /// .NET step of a workflow: the executor creates it, sets its writable properties from the
    /// component, invokes it and reads its properties back.
    /// </summary>
    public interface IAction
    {
        void Initialize(IUnityContainer container);
        void Invoke();
    }
}
