/*
 * Hosts an IronPython engine for the application and runs script text against it. The engine is
 * loaded with every non-dynamic assembly in the AppDomain plus the DLLs from an
 * ExternalDependencies folder. The constructor builds it once at once, then rebuilds it on a
 * background task when FrameworkInitialized arrives; both builds swap the engine under a static
 * lock. Each ExecuteExpression overload counts runs and failures through an optional statistics
 * service, prepends stdout/stderr redirection, and fills a fresh scope with host variables. The
 * IScriptScope overload copies the caller's variables in and writes them back afterwards.
 */
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Messages;
using ALNEVIO.RSProduction.Framework.UI.Model;
using IronPython.Hosting;
using IronPython.Modules;
using IronPython.Runtime;
using IronPython.Runtime.Operations;
using Microsoft.Practices.Unity;
using Microsoft.Scripting.Hosting;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting.Providers;
using Microsoft.Scripting.Runtime;
using IronPython.Runtime.Types;
using Environment = ALNEVIO.RSProduction.Framework.UI.Model.Environment;

namespace ALNEVIO.RSProduction.Framework.Scripting
{
    public class PythonHost : IPythonHost
    {
        /// <summary>
        /// Resolved lazily by Statistics and stays null while no service is registered; LogExecuted
        /// and LogFailed then skip counting.
        /// </summary>
        private IClientStatisticService _statistics;
        private PythonErrorLogger _errorLogger;
        private PythonInfoLogger _infoLogger;
        private ScriptRuntime _runtime = null;
        private ScriptEngine _python = null;
        private IUnityContainer _container;
        private ILog _log;
        /// <summary>
        /// Static copy of the last constructor's log, because the static GetAllThirdPartyAssemblies
        /// cannot reach the instance field _log.
        /// </summary>
        private static ILog _static_log = null;
        private readonly string _script = "\r\nimport clr\r\nclr.AddReferenceByName('System.Windows, Version=5.0.5.0, Culture=neutral, PublicKeyToken=7cec85d7bea7798e')\r\nfrom System.Windows import *\r\ndir()\r\n";

        private IClientStatisticService Statistics
        {
            get
            {
                // IsRegistered is checked first so Resolve is never called without a registration;
                // while none exists, the lookup repeats on every get.
                if (_statistics == null && _container.IsRegistered<IClientStatisticService>())
                {
                    _statistics = _container.Resolve<IClientStatisticService>();
                }
                return _statistics;
            }
        }

        /// <summary>
        /// Holds whichever host was constructed last, so with several instances the most recent one
        /// wins.
        /// </summary>
        public static IPythonHost Current
        {
            get
            {
                return _current;
            }
        }

        public PythonHost(IUnityContainer container, ILog log)
        {
            _container = container;
            _log = log;
            _static_log = log;
            _errorLogger = new PythonErrorLogger();
            _errorLogger.Logger = _log;
            _infoLogger = new PythonInfoLogger();
            _infoLogger.Logger = _log;
            _current = this;
            
            // _python is null on every new instance, so each constructor builds an engine. A
            // failure here propagates out of the constructor, because there is no earlier engine
            // to fall back on.
            if (_python == null)
            {
                InitializePythonEngine();
            }
            // Once the framework is up (proxy types built), the engine is built again with them.
            if (_container.IsRegistered<IMessenger>()) _container.Resolve<IMessenger>().Register<FrameworkInitialized>(this, FrameworkInitialized);
        }

        /// <summary>
        /// Unregisters first so the rebuild happens once. The new engine is built on a background
        /// task, and scripts keep using the old engine until the swap.
        /// </summary>
        private void FrameworkInitialized(FrameworkInitialized msg)
        {
            if (_container.IsRegistered<IMessenger>())
            {
                _container.Resolve<IMessenger>().Unregister(this);
            }

            // The task is not awaited. Build errors are logged inside InitializePythonEngine and,
            // since an engine already exists by then, are not rethrown.
            Task.Factory.StartNew(() =>
            {
                InitializePythonEngine();
            });
        }

        /// <summary>
        /// Builds the runtime and engine in locals and assigns _python and _runtime only at the
        /// end. A failed build therefore leaves the previous engine in place. The static lock
        /// serializes the constructor build with background rebuilds.
        /// </summary>
        public void InitializePythonEngine()
        {
            _log?.Information("InitializePythonEngine() started", "Python::host");

            lock (_lock)
            {
                try
                {
                    var runtimeSetup = Python.CreateRuntimeSetup(null);
                    // The custom host type exposes a platform adaptation layer, which receives the
                    // log on the next line.
                    runtimeSetup.HostType = typeof(ResourceAwareScriptHost);

                    var runtime = new ScriptRuntime(runtimeSetup);
                    ((runtime.Host as ResourceAwareScriptHost).PlatformAdaptationLayer as ResourceAwarePlatformAdaptationLayer).Log = _log;

                    // Distinct drops repeated Assembly references from the AppDomain list before
                    // they are loaded into the runtime.
                    IEnumerable<Assembly> assemblies = AppDomain.CurrentDomain.GetAssemblies().Distinct();

                    ImportAssemblies(runtime, assemblies);

                    GetAllThirdPartyAssemblies(runtime);

                    var python = runtime.GetEngineByTypeName(typeof(PythonContext).AssemblyQualifiedName);

                    //// https://github.com/IronLanguages/ironpython2/issues/238
                    var pythonContext = HostingHelpers.GetLanguageContext(python) as PythonContext;
                    // Empties sys.path_hooks on this engine's system state, so imports are
                    // resolved without any registered path hooks.
                    var path_hooks = pythonContext.SystemState.Get__dict__()["path_hooks"] as PythonList;
                    path_hooks.Clear();

                    _python = python;
                    _runtime = runtime;

                    _log?.Information("InitializePythonEngine() completed", "Python::host");
                }
                catch(Exception ex)
                {
                    _log?.SevereUnhandledException("InitializePythonEngine failed", ex, "Python::host");

                    // On the first build there is no engine to keep, so the exception propagates.
                    // On a rebuild, the old engine stays and the error is only logged.
                    if (_python == null)
                    {
                        throw ex; // Rethrow
                    }
                }
            }
        }
        
        private void LogExecuted()
        {
            if (Statistics != null)
            {
                Statistics.PythonScriptExecuted();
            }
          
        }

        private void LogFailed()
        {
            if (Statistics != null)
            {
                Statistics.PythonScriptExecutionFailed();
            }
           
        }

        /// <summary>
        /// Prepends lines to the script rather than wrapping it. Each check is a plain substring
        /// test over the whole text, so the name appearing anywhere, even in a comment, suppresses
        /// the injection. Example: "print x" becomes "\nimport
        /// sys\nsys.stdout=_myStdOut\nsys.stderr=_myStdErrOut\nprint x".
        /// </summary>
        private string InjectNecessaryReferencesIntoScript(string script)
        {
            string s = script;
            if (!s.Contains("myStdOut"))
            {
                s = "\nimport sys\nsys.stdout=_myStdOut\nsys.stderr=_myStdErrOut\n" + script;
            }
            if (!s.Contains("Library.GUIControls") )
            {
                // The Library.GUIControls reference is added only when the script uses IxnoLor
                // and does not already name the library. It is prepended ahead of the stdout
                // lines, so it runs first.
                if (s.Contains("IxnoLor"))
                {
                    s = "\nimport clr\nclr.AddReference('Library.GUIControls')\n" + s;
                }
            }
            return s;
        }

        /// <summary>
        /// Skips dynamic assemblies and any whose full name contains the listed version string. A
        /// load failure is logged at debug level and the loop moves on to the next assembly.
        /// </summary>
        private void ImportAssemblies(ScriptRuntime runtime, IEnumerable<Assembly> assemblies)
        {
            foreach (var assembly in assemblies)
            {
                try
                {
                    string name = assembly.FullName;
                    if (!assembly.IsDynamic && !name.Contains("2017.1.117.45"))
                    {
                        runtime.LoadAssembly(assembly);
                        _log?.Debug("GetAllThirdPartyAssemblies: Added to python runtime: " + name, "Python::host");
                    }
                }
                catch (Exception ex)
                {
                    _log?.Debug("ImportAssemblies: Failed to load: " + assembly.FullName.ToString() + ": " + ex.ToString(),
                        "Python::host");
                }
            }
        }

        /// <summary>
        /// Looks for an ExternalDependencies folder two levels above the base directory. If the
        /// folder is missing or holds no DLLs, it returns without loading anything.
        /// </summary>
        private static void GetAllThirdPartyAssemblies(ScriptRuntime runtime)
        {
            // Load all 3rd party dlls for python to use
            string folder = System.IO.Path.Combine((AppDomain.CurrentDomain.BaseDirectory + @"\..\..\ExternalDependencies\"));
            if (!Directory.Exists(folder)) return;
            string[] files = Directory.GetFiles(folder, "*.dll");
            var file = files.FirstOrDefault();
            if (file == null) return;
            foreach (var f in files)
            {
                try
                {
                    // Each file is loaded by path into the AppDomain before being handed to the
                    // runtime; a file that is not a loadable assembly ends in the catch and is
                    // logged.
                    var assembly = Assembly.LoadFrom(f);
                    runtime.LoadAssembly(assembly);
                    _static_log?.Debug("GetAllThirdPartyAssemblies: Added to pyhton runtime: " + assembly.FullName, "Python::host");
                }
                catch (Exception ex)
                {
                    _static_log?.Debug("GetAllThirdPartyAssemblies: Failed to load: " + f.ToString() + ": " + ex.ToString(), 
                        "Python::host");
                }
            }
        }

        /// <summary>
        /// Runs in a fresh scope with no output redirection, no host variables and no statistics
        /// counting; exceptions reach the caller unlogged.
        /// </summary>
        public object ExecuteStatements(string expression)
        {
            var engine = _python;
            var scope = engine.CreateScope();
            ScriptSource source = engine.CreateScriptSourceFromString(expression);
            return source.Execute(scope);
        }

        /// <summary>
        /// Each call gets a new scope, so variables never carry over between scripts. The run is
        /// counted before execution, so a failing script is counted both as executed and as failed.
        /// </summary>
        public object ExecuteExpression(string expression, object param)
        {
            try
            {
                LogExecuted();

                // Avoid output on default console
                var engine = _python;
                var scope = engine.CreateScope();

                var script = expression;
                // The injected lines refer to _myStdOut and _myStdErrOut, so these two variables
                // have to be set whenever the script is rewritten.
                if (_infoLogger != null)
                {
                    script = InjectNecessaryReferencesIntoScript(expression);
                    scope.SetVariable("_myStdOut", _infoLogger);
                    scope.SetVariable("_myStdErrOut", _errorLogger);
                }
                
                // param is exposed as both _this and item. Environment.Current is bound to
                // _environment and env, and its Model to environment.
                scope.SetVariable("_this", param);
                scope.SetVariable("_environment", Environment.Current);
                scope.SetVariable("environment", Environment.Current.Model);
                scope.SetVariable("item", param);
                scope.SetVariable("log", Environment.Current.Log);
                scope.SetVariable("env", Environment.Current);

                return engine.Execute(script, scope); 
            }
            catch(Exception ex)
            {
                LogFailed();
                throw ex;
            }
        }

        /// <summary>
        /// Same flow as the two-argument overload, but customObject is also bound as param0 and
        /// object.
        /// </summary>
        public object ExecuteExpression(string expression, object param, object customObject)
        {
            try
            {
                LogExecuted();

                // Avoid output on default console
                var engine = _python;
                var scope = engine.CreateScope();

                var script = expression;
                if (_infoLogger != null)
                {
                    script = InjectNecessaryReferencesIntoScript(expression);
                    scope.SetVariable("_myStdOut", _infoLogger);
                    scope.SetVariable("_myStdErrOut", _errorLogger);
                }

                scope.SetVariable("_this", param);
                scope.SetVariable("param0", customObject);
                scope.SetVariable("_environment", Environment.Current);
                scope.SetVariable("environment", Environment.Current.Model);
                scope.SetVariable("item", param);
                scope.SetVariable("object", customObject);
                scope.SetVariable("log", Environment.Current.Log);
                scope.SetVariable("env", Environment.Current);

                return engine.Execute(script, scope);
            }
            catch (Exception ex)
            {
                LogFailed();
                throw ex;
            }
        }

        /// <summary>
        /// The caller's scope is copied into a fresh engine scope, executed, then written back.
        /// Only names the caller's scope already held are written back, so new script variables are
        /// not returned. An exception whose message contains "UpdateSchedule" yields null instead
        /// of being rethrown.
        /// </summary>
        public object ExecuteExpression(string expression, IScriptScope scope)
        {
            try
            {
                LogExecuted();

                // Avoid output on default console
                var engine = _python;
                // Uses the local engine, so the copy and the execution run on the same engine even
                // if a rebuild swaps _python in the middle of the call.
                var pythonScope = ConvertScope(scope, engine);

                var script = expression;
                if (_infoLogger != null)
                {
                    script = InjectNecessaryReferencesIntoScript(expression);
                    pythonScope.SetVariable("_myStdOut", _infoLogger);
                    pythonScope.SetVariable("_myStdErrOut", _errorLogger);
                }

                object ret = engine.Execute(script, pythonScope);

                // Reached only on success; after a failure, the caller's scope keeps its old
                // values.
                UpdateScope(pythonScope, scope);

                return ret;
            }
            catch (Exception ex)
            {
                LogFailed();

                // LogFailed has already counted the failure by the time null is returned here.
                if (ex.Message.Contains("UpdateSchedule"))
                {
                    return null;
                }
                
                throw ex;
            }
        }

        private ScriptScope ConvertScope(IScriptScope scope, ScriptEngine python = null)
        {
            if(python == null)
            {
                python = _python;
            }

            var pythonScope = python.CreateScope();

            foreach (string variable in scope.GetVariableNames())
            {
                pythonScope.SetVariable(variable, scope.GetVariable(variable));
            }

            return pythonScope;
        }

        /// <summary>
        /// The names are snapshotted with ToList before any SetVariable call, so the caller's scope
        /// is not written while its own key collection is being enumerated.
        /// </summary>
        private void UpdateScope(ScriptScope pythonScope, IScriptScope scope)
        {
            foreach (string variable in scope.GetVariableNames().ToList())
            {
               scope.SetVariable(variable, pythonScope.GetVariable(variable));
            }
        }

        private static IPythonHost _current = null;
        /// <summary>
        /// Static, so engine builds from all instances are serialized against each other.
        /// </summary>
        private static readonly object _lock = new object();

        /// <summary>
        /// A host of its own, as the aggregation module builds it: an empty container and no log.
        /// </summary>
        public PythonHost() : this(new UnityContainer(), null)
        {
        }

        /// <summary>
        /// The server client's data model and the aggregation module's environment, which the
        /// aggregation module hands to its scripts once the server client's model is up.
        /// </summary>
        public static ALNEVIO.RSProduction.Framework.Data.Model.IDataModel LocalModel { get; set; }

        public static IEnvironment CurrentEnvironment { get; set; }

        /// <summary>
        /// Entity types with new entities from the aggregation server, each queued once, waiting
        /// for the scripts to take them over.
        /// </summary>
        public static Library.DataRepositoryShared.Syncronization.ThreadsafeGenericList<Guid> RemoteNewEntitiesPending { get; } = new Library.DataRepositoryShared.Syncronization.ThreadsafeGenericList<Guid>();

        /// <summary>
        /// Returns a dictionary-backed scope rather than an engine scope; the IScriptScope overload
        /// of ExecuteExpression copies it into a real engine scope on every call.
        /// </summary>
        public IScriptScope CreateEmptyScope()
        {
            // This is a dummy scope and can be used for ProcessPython in Execute
            // Currently, there is no need for real Scope.
            return new RSScriptScope();
        }

        /// <summary>
        /// Both names here get Environment.Current itself, whereas ExecuteExpression binds
        /// environment to Environment.Current.Model.
        /// </summary>
        public IScriptScope CreateEmptyScopeWithEnvironment()
        {
            var scope = CreateEmptyScope();
            scope.SetVariable("_environment", Environment.Current);
            scope.SetVariable("environment", Environment.Current);
            return scope;
        }

        public IScriptScope CreateConsoleScope()
        {
            return CreateEmptyScopeWithEnvironment();
        }
    }
}
