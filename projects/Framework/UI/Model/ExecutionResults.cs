namespace ALNEVIO.RSProduction.Framework.UI.Model
{
    /// <summary>
    /// Results of the client's executions, created once by the environment.
    /// </summary>
    public class ExecutionResults
    {
    }
}
