using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Framework.Workflow.Actions
{
    /// <summary>
    /// Workflow step that gives its input as text in Result; no input gives an empty text
    /// (registered as "ToStringAction" by the office tools).
    /// </summary>
    public class ToStringAction : IAction
    {
        public object Value { get; set; }

        public string Result { get; private set; }

        public void Initialize(IUnityContainer container)
        {
        }

        public void Invoke()
        {
            Result = Value?.ToString() ?? string.Empty;
        }
    }
}
