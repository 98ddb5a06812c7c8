/*
 * Runs a workflow component tree. A public Execute clones the given component, applies any
 * property overrides to the clone, and passes the clone to ExecuteComponent, which dispatches by
 * component kind to primitive, conditional, execute-on-true or composite handling. Composite
 * execution repeatedly picks a child that has no inbound links, runs it, pushes its outbound link
 * values onward and removes it, so the clone's children are consumed as the run goes. Each step
 * can be marshalled onto the GUI thread through the dispatcher, depending on ExecutionMode.
 * Failures are logged, counted in statistics and stored on the clone as UnhandledException.
 */
using System;
using System.Linq;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;
using ALNEVIO.RSProduction.Framework.Scripting;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using System.Reflection;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Utils;
using ALNEVIO.RSProduction.Framework.Workflow.Actions;

namespace ALNEVIO.RSProduction.Framework.Workflow
{
	public class Executor : IExecutor
	{
		private IComponentFactory _factory;
		private IPythonHost _python;
		private ILog _log;
		private IUnityContainer _container;
		private IDispatcherHelper _dispatcher;
		private readonly string WORKFLOW_TRACE_LOG = "Workflow trace log";

		private IClientStatisticService _statistics = null;

        /// <summary>
        /// Resolved from the container on first use and cached. While the service is not
        /// registered, this returns null and checks the container again on every access, so
        /// LogExecuted and LogFailed do nothing.
        /// </summary>
        private IClientStatisticService Statistics
        {
            get
            {
                if (_statistics is null)
                    if (_container.IsRegistered<IClientStatisticService>())
                        _statistics = _container.Resolve<IClientStatisticService>();
                return _statistics;
            }
        }

		public Executor(IUnityContainer container, IPythonHost python, IComponentFactory factory, ILog log, IDispatcherHelper dispatcher)
		{
			_factory = factory;
			_python = python;
			_log = log;
			_container = container;
			_dispatcher = dispatcher;
		}

		/// <summary>
		/// Works on a clone, and that clone is what the caller gets back. Overrides are written by
		/// property name onto the clone before anything runs. A trace is created only when
		/// TraceExecutionEnabled is set, which is why every trace call uses the null-conditional
		/// operator.
		/// </summary>
		public IComponent Execute(IComponent component, object context, params IProperty[] propertyOverride)
		{
			IComponent result = null;
			ITrace trace = null;
			if (component.TraceExecutionEnabled) trace = new Trace();
            trace?.Information("");
            trace?.Information($"****************** START: {component.Name} *********************** ");
            trace?.Indent();
            try
			{
				LogExecuted();
		        var startTime = DateTime.Now;
                result = component.Clone();
                foreach (var p in propertyOverride)
				{
					result.Properties.ByName(p.Name).Value = p.Value;
				}

                ExecuteComponent(result, context, trace);

                var endTime = DateTime.Now;
				// The elapsed time is rounded to whole milliseconds, so a run of 12.4 ms is logged
				// as "12ms".
				_log.Debug($"Executed: {component.Name} execution time: {Math.Round((DateTime.Now - startTime).TotalMilliseconds)}ms", "Execute");
			}
			catch (Exception ex)
			{
				trace?.Information(ex.ToString());
				LogFailed();
				((Component)result).UnhandledException = ex;
				_log.UnhandledException(ex, "Execute");
			}
            trace?.Undent();
            trace?.Information($"****************** END: {component.Name} *********************** ");
			// The trace is logged after the END marker, so the log entry also includes any
			// exception text written in the catch block.
			if (component.TraceExecutionEnabled) _log.Information(trace.ToString(), WORKFLOW_TRACE_LOG);
			return result;
		}

		public IComponent Execute(IComponent component, params IProperty[] propertyOverride)
		{
			return Execute(component, null, propertyOverride);
        }

		/// <summary>
		/// This overload has no overrides and no context, and it clones with Clone(null). The trace
		/// is non-null exactly when TraceExecutionEnabled is set, which the unguarded trace calls
		/// below rely on.
		/// </summary>
		public IComponent Execute(IComponent component)
		{
			IComponent result = null;

            ITrace trace = null;
            if (component.TraceExecutionEnabled) trace = new Trace();
            trace?.Information("");
            trace?.Information($"****************** START: {component.Name} *********************** ");
            trace?.Indent();
            try
			{
				LogExecuted();
			    var startTime = DateTime.Now;
                result = component.Clone(null);
                ExecuteComponent(result, null, trace);

				if (component.TraceExecutionEnabled) _log.Information(trace.ToString(), WORKFLOW_TRACE_LOG);
                var endTime = DateTime.Now;
				_log.Debug($"Executed: {component.Name} execution time: {Math.Round((DateTime.Now - startTime).TotalMilliseconds)}ms", "Execute");
			}
			catch (Exception ex)
			{
				trace?.Information(ex.ToString());
				LogFailed();
				((Component)result).UnhandledException = ex;
				_log.UnhandledException(ex, "Execute");
			}
			if (component.TraceExecutionEnabled)
			{
				trace.Undent();
				trace.Information($"****************** END: {component.Name} *********************** ");
				_log.Information(trace.ToString(), WORKFLOW_TRACE_LOG);
			}
			return result;
		}

		private void LogExecuted()
		{
			if (Statistics != null)
				Statistics.WorkflowExecuted();
		}

		private void LogFailed()
		{
			if (Statistics != null)
				Statistics.WorkflowExecutionFailed();
		}

        /// <summary>
        /// The type checks run in order, so a component that matches several interfaces takes the
        /// first matching branch. A null component only produces a trace line. Only the composite
        /// branch transfers the component's own outbound links and detaches it here; primitives
        /// transfer their links inside ExecutePrimitiveComponent.
        /// </summary>
        private void ExecuteComponent(IComponent component, object context, ITrace trace = null)
        {
            trace?.Information($"Executing: {component?.Name}");
            trace?.Indent();
            if (component is IPrimitiveComponent primComp)
            {
                ExecutePrimitiveComponent(primComp, context, trace);
            }
            else if (component is IConditionalComponent conditionalComp)
            {
                ExecuteConditionalComponent(conditionalComp, context, trace);
            }
            else if (component is IExecuteOnTrueComponent executeOnTrueComp)
            {
                ExecuteOnTrueComponent(executeOnTrueComp, context, trace);
            }
            else if (component != null)
            {
                ExecuteCompositeComponent(component, context, trace);

                if (component.Parent != null)
                {
                    foreach (var l in component.LinksFrom().ToList())
                    {
                        l.TransferValue(trace);
                    }

                    component.Parent.RemoveComponent(component);
                }
            }

            trace?.Undent();
        }

        /// <summary>
        /// Condition is unboxed to bool, so a null or non-bool value throws. When it is false,
        /// nothing runs and the children stay in place.
        /// </summary>
        private void ExecuteOnTrueComponent(IExecuteOnTrueComponent component, object context, ITrace trace = null)
        {
            var condition = (bool)component.Properties.ByName("Condition").Value;
            Action execAction = null;
            if (condition)
            {
                execAction = () => ExecuteCompositeComponent(component, context, trace);
                TransferInboundExportedLinks(component);
                Execute(component.ExecutionMode, execAction);
                component.Components.Clear();
            }

        }

        /// <summary>
        /// ToList takes a snapshot first because RemoveLink changes the link collection during the
        /// loop. Each link is transferred once and then removed, so a later call cannot transfer it
        /// again.
        /// </summary>
        private static void TransferInboundExportedLinks(IComponent component)
        {
            var links = component.GetInboundExportedLinks().ToList();

            foreach (var link in links)
            {
                link.TransferValue();
                component.RemoveLink(link);
            }
        }

        /// <summary>
        /// Exactly one branch runs, chosen by the Condition property. The whole dispatch is wrapped
        /// in the component's own ExecutionMode.
        /// </summary>
        private void ExecuteConditionalComponent(IConditionalComponent component, object context, ITrace trace = null)
        {
            var condition = (bool)component.Properties.ByName("Condition").Value;
            Action execAction = null;

            if (condition)
            {
                execAction = () => ExecuteComponent(component.TrueBranch, context, trace);
            }
            else
            {
                execAction = () => ExecuteComponent(component.FalseBranch, context, trace);
            }

            TransferInboundExportedLinks(component);
            Execute(component.ExecutionMode, execAction);
            component.Components.Clear();
        }

        /// <summary>
        /// Normal runs inline, and EnsureGUIThread runs through the dispatcher. Any other mode
        /// value runs nothing.
        /// </summary>
        private void Execute(ExecutionMode mode, Action a)
        {
            if (mode == ExecutionMode.Normal)
                a();
            else if (mode == ExecutionMode.EnsureGUIThread)
                _dispatcher.Invoke(() => a());
        }

        /// <summary>
        /// Each pass of the loop removes one child, so the loop ends once every child has run. If
        /// no remaining child is ready, GetNextExecutableComponent throws instead.
        /// </summary>
        private void ExecuteCompositeComponent(IComponent component, object context, ITrace trace = null)
        {
            try
            {
                TransferInboundExportedLinks(component);

                while (component.Components.Count > 0)
                {
                    var compToExecute = GetNextExecutableComponent(component);
                    Execute(component.ExecutionMode, () => ExecuteComponent(compToExecute, context, trace));

                    foreach (var l in compToExecute.LinksFrom().ToList())
                    {
                        l.TransferValue(trace);
                    }
                    component.RemoveComponent(compToExecute);
                }
            }
            catch
            {

                // Without a handler, the exception is rethrown with its stack intact. With a
                // handler, the exception is swallowed and the handler runs through the public
                // Execute, which means it runs on a clone and gets no context.
                if (component.ExceptionHandler == null)
                {
                    throw;
                }

                Execute(component.ExceptionHandler);
            }
        }

		private void ExecutePrimitiveComponent(IPrimitiveComponent component, object context, ITrace trace)
		{
			if (component is IActionTypeDotNetWrapper)
			{
				var atdnw = (ActionTypeDotNetWrapper)component;

				// The type name must resolve through Type.GetType, and the type must have a public
				// parameterless constructor.
				var action = CreateActionInstance(atdnw.TypeName);
				action.Initialize(_container);
				
				// Inputs are copied only into properties whose link destination is writable. After
				// Invoke, every link's source is overwritten with the action's current property
				// value, so values flow back out as well.
				foreach (var l in atdnw.Links.Where(l => l.Destination.CanWrite))
				{
					SetPropertyValue(action, l.Destination.Name, l.Source.Value);
				}

				Execute(component.ExecutionMode, () => action.Invoke());

				foreach (var l in atdnw.Links)
				{					
					l.Source.Value = GetPropertyValue(action, l.Destination.Name);
				}
			}
			else if (component is ITypeDotNetWrapper)
			{

				var tdnw = (TypeDotNetWrapper)component;
				var instance = tdnw.Instance;
				if (instance == null)
				{
					trace?.Information($"ERROR: Internal instance in value-component: {tdnw.Name} not set to an instance of an object.");
				}
				else
				{
					// Each component property except InternalInstance is refreshed from the
					// instance property of the same name. A property that fails to read logs a
					// warning and does not stop the others.
					foreach (var prop in component.Properties.Where(p => p.Name != "InternalInstance"))
					{
						try
						{
							prop.Value = TypeHelper.GetProperty(instance, prop.Name);
						}
						catch (Exception ex)
						{
							_log.Warning($"Could not get property: {prop.Name}", ex, "ExecutePrimitiveComponent");
						}
					}
				}
			}
			else if (component is IPythonWrapper)
			{
				var pwc = (PythonWrapper)component;
				// A new scope is created for every run, so no script variable carries over from
				// one execution to the next.
				IScriptScope scope = _python.CreateEmptyScopeWithEnvironment();

				foreach (var i in pwc.Properties)
				{
					scope.SetVariable(i.Name, i.Value);
				}

				// The container is exposed under both names, alongside the context and the trace.
				scope.SetVariable("container", _container);
				scope.SetVariable("_container", _container);
				scope.SetVariable("_context", context);
				scope.SetVariable("_trace", trace);
				trace?.Indent();
				try
				{
						Execute(component.ExecutionMode, () =>					
							_python.ExecuteExpression(pwc.PythonScript, scope)
						);
				}
				catch (Exception ex)
				{
						// The original exception is kept as the inner exception, and the message
						// names the component.
						throw new Exception($"In component {component.Name}: Error while executing pythonscript.", ex);
				}
		
				trace?.Undent();
		
				// All properties except Script are read back from the scope after the script has
				// run.
				foreach (var i in pwc.Properties.Where(x => x.Name != "Script"))
				{
					i.Value = scope.GetVariable(i.Name);
				}
			}

			// Outbound links are transferred for every primitive kind, including one that matched
			// none of the branches above.
			foreach (var l in component.LinksFrom().ToList())
			{
				l.TransferValue();
			}
		}

		private object GetPropertyValue(object instance, string propertyName)
		{
			return GetProperty(instance, propertyName).GetValue(instance, null);
		}

		private IAction CreateActionInstance(string typeName)
		{
			// An empty Type array selects the public parameterless constructor.
			return (IAction)(Type.GetType(typeName).GetConstructor(new Type[0])).Invoke(new object[0]);
		}

		private void SetPropertyValue(object instance, string propertyName, object value)
		{
			GetProperty(instance, propertyName).SetValue(instance, value, null);
		}

		private PropertyInfo GetProperty(object instance, string propertyName)
		{
			// Type.GetProperty returns null for an unknown name, and the GetValue or SetValue call
			// on that null then throws.
			return instance.GetType().GetProperty(propertyName);
		}

		/// <summary>
		/// Returns the first child, in collection order, for which LinksTo() is empty. If every
		/// remaining child still has such a link, for example in a cycle, it throws "Invalid
		/// schema".
		/// </summary>
		private IComponent GetNextExecutableComponent(IComponent root)
		{
			foreach (var c in root.Components)
			{
				if (c.LinksTo().Count() == 0)
				{
					return c;
				}
			}

			throw new Exception("Invalid schema");
		}

	}
}
