using System.Collections.Generic;

namespace ALNEVIO.RSProduction.Framework.Scripting
{
    /// <summary>
    /// The variables a script runs with.
    /// </summary>
    public interface IScriptScope
    {
        object GetVariable(string name);
        IEnumerable<string> GetVariableNames();
        void SetVariable(string name, object value);
    }
}
