namespace ALNEVIO.RSProduction.Framework.UI.Model
{
    /// <summary>
    /// The application state as the operator tools take it in (ApplicationState implements both).
    /// </summary>
    public interface IOperatorToolsApplicationState : IApplicationState
    {
    }
}
