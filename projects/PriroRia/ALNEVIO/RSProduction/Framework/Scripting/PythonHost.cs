/*
 * Hosts an IronPython engine that evaluates script text against variables. Current lazily creates
 * one shared instance. The constructor takes the Python engine from a configured runtime and loads
 * into it System.Core and every assembly already in the application domain, so scripts can use
 * those types. Each Execute call gets a fresh engine scope, so nothing carries over between calls.
 */
using ALNEVIO.RSProduction.Framework.Scripting;
using IronPython.Hosting;
using Microsoft.Scripting.Hosting;
using System;
using System.Linq;

namespace ALNEVIO.RSProduction.Framework.Scripting
{
    public class PythonHost : IPythonHost
    {
        private static IPythonHost _current;

        private ScriptRuntime _runtime;
        private ScriptEngine _python;

        /// <summary>
        /// Created on first read and reused by every later caller.
        /// </summary>
        public static IPythonHost Current
        {
            get
            {
                if (_current == null)
                {
                    _current = new PythonHost();
                }

                return _current;
            }
        }

        private readonly string _script = @"
import clr
clr.AddReferenceByName('System.Windows, Version=5.0.5.0, Culture=neutral, PublicKeyToken=7cec85d7bea7798e')
from System.Windows import *
dir()
";

        public PythonHost()
        {
            if (_python == null)
            {
                _runtime = Python.CreateRuntime();
                var setup = Python.CreateRuntimeSetup(null);

                setup.HostType = typeof(ScriptHost);
                setup.Options["SearchPaths"] = new string[] { string.Empty };

                var runtime = new ScriptRuntime(setup);
                _python = runtime.GetEngine("Python");

                foreach (var assembly in new string[] { "System.Core, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" })
                {
                    runtime.LoadAssembly(runtime.Host.PlatformAdaptationLayer.LoadAssembly(assembly));
                }

                // An assembly that fails to load is skipped silently, so one failure does not stop
                // the others.
                foreach (var item in AppDomain.CurrentDomain.GetAssemblies())
                {
                    try
                    {
                        runtime.LoadAssembly(runtime.Host.PlatformAdaptationLayer.LoadAssembly(item.FullName));
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        public object ExecuteStatements(string expression)
        {
            var scope = _python.CreateScope();
            return _python.CreateScriptSourceFromString(expression).Execute(scope);
        }

        /// <summary>
        /// Exposes param to the script under the name item.
        /// </summary>
        public object ExecuteExpression(string expression, object param)
        {
            var scope = _python.CreateScope();
            scope.SetVariable("item", param);
            return _python.Execute(expression, scope);
        }

        /// <summary>
        /// Works like the single-parameter overload and also adds customObject under the name
        /// object.
        /// </summary>
        public object ExecuteExpression(string expression, object param, object customObject)
        {
            var scope = _python.CreateScope();
            scope.SetVariable("item", param);
            scope.SetVariable("object", customObject);
            return _python.Execute(expression, scope);
        }

        /// <summary>
        /// Copies variables in before execution and back out after it. Only names already in the
        /// caller's scope are copied back, so variables the script creates are dropped. Example:
        /// caller {x=1}, script "x=2; y=3" leaves the caller with x=2 and no y.
        /// </summary>
        public object ExecuteExpression(string expression, IScriptScope scope)
        {
            try
            {
                var pythonScope = ConvertScope(scope);
                var result = _python.Execute(expression, pythonScope);
                UpdateScope(pythonScope, scope);

                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private ScriptScope ConvertScope(IScriptScope scope)
        {
            var res = _python.CreateScope();

            foreach (var variable in scope.GetVariableNames())
            {
                res.SetVariable(variable, scope.GetVariable(variable));
            }

            return res;
        }

        private void UpdateScope(ScriptScope pythonScope, IScriptScope scope)
        {
            // ToList snapshots the names first, so writing into the caller's scope cannot disturb
            // the enumeration.
            foreach (var variable in scope.GetVariableNames().ToList())
            {
                scope.SetVariable(variable, pythonScope.GetVariable(variable));
            }
        }

        /// <summary>
        /// All three scope factories end up returning a new, empty RSScriptScope.
        /// </summary>
        public IScriptScope CreateEmptyScope()
        {
            return new RSScriptScope();
        }

        public IScriptScope CreateEmptyScopeWithEnvironment()
        {
            return CreateEmptyScope();
        }

        public IScriptScope CreateConsoleScope()
        {
            return CreateEmptyScopeWithEnvironment();
        }
    }
}
