namespace ALNEVIO.RSProduction.Framework.Scripting
{
    /// <summary>
    /// Runs the Python expressions and statements of definitions, reports and workflows.
    /// </summary>
    public interface IPythonHost
    {
        void InitializePythonEngine();
        object ExecuteExpression(string expression, object param);
        object ExecuteExpression(string expression, object param, object customObject);
        object ExecuteExpression(string expression, IScriptScope scope);
        IScriptScope CreateEmptyScope();
        IScriptScope CreateEmptyScopeWithEnvironment();
        IScriptScope CreateConsoleScope();
    }
}
