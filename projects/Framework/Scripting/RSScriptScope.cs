/*
 * A dictionary-backed variable store that PythonHost copies into engine scopes before running a
 * script and fills again afterwards.
 */
using System.Collections.Generic;

namespace ALNEVIO.RSProduction.Framework.Scripting
{
    public class RSScriptScope : IScriptScope
    {
        private Dictionary<string, object> _variables = new Dictionary<string, object>();

        public object GetVariable(string name)
        {
            // The indexer throws KeyNotFoundException for a name that was never set.
            return _variables[name];
        }

        public IEnumerable<string> GetVariableNames()
        {
            // Returns the live key collection, so a caller that sets variables while iterating
            // must copy it first.
            return _variables.Keys;
        }

        /// <summary>
        /// A name is stored only once; setting it again overwrites the value.
        /// </summary>
        public void SetVariable(string name, object value)
        {
            if (_variables.ContainsKey(name))
                _variables[name] = value;
            else
                _variables.Add(name, value);
        }
    }
}
