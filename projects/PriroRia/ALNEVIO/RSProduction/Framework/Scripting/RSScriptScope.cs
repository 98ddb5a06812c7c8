/*
 * Holds script variables in a name-keyed dictionary; this is the scope type PythonHost copies into
 * and out of engine scopes.
 */
using System.Collections.Generic;

namespace ALNEVIO.RSProduction.Framework.Scripting
{
    public class RSScriptScope : IScriptScope
    {
        private Dictionary<string, object> _variables = new Dictionary<string, object>();

        public object GetVariable(string name)
        {
            // An unknown name throws KeyNotFoundException rather than returning null.
            return _variables[name];
        }

        public IEnumerable<string> GetVariableNames()
        {
            // Returns the live key collection, not a copy.
            return _variables.Keys;
        }

        public void SetVariable(string name, object value)
        {
            if (_variables.ContainsKey(name))
                _variables[name] = value;
            else
                _variables.Add(name, value);
        }
    }
}
