using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Framework.Workflow.Actions
{
    /// <summary>
    /// Workflow step that multiplies its two inputs into Result (registered as
    /// "MultiplicationAction" by the office tools).
    /// </summary>
    public class MultiplicationAction : IAction
    {
        public double A { get; set; }

        public double B { get; set; }

        public double Result { get; private set; }

        public void Initialize(IUnityContainer container)
        {
        }

        public void Invoke()
        {
            Result = A * B;
        }
    }
}
