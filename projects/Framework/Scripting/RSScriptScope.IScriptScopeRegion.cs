/*
 * Holds named script variables in an in-memory dictionary, with names matched case-sensitively by
 * the default string comparer.
 */
using System;
using System.Collections.Generic;

namespace ALNEVIO.RSProduction.Framework.Scripting
{
    public class RSScriptScope : IScriptScope
    {
        Dictionary<String, Object> _variables = new Dictionary<String, Object>();
        #region IScriptScope Members

        public object GetVariable(String name)
        {
            // An unknown name throws KeyNotFoundException rather than returning null.
            return _variables[name];
        }

        public IEnumerable<string> GetVariableNames()
        {
            return _variables.Keys;
        }

        public void SetVariable(String name, object value)
        {
            // Setting an existing name overwrites its value, so each name appears at most once.
            if (_variables.ContainsKey(name))
            {
                _variables[name] = value;
            }
            else
            {
                _variables.Add(name, value);
            }
        }
        #endregion
    }
}
