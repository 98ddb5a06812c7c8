/*
 * Turns an event-based asynchronous proxy call into a blocking one by reflection. It finds the
 * Method + "Async" overload whose parameter count matches and subscribes a self-removing handler
 * to Method + "Completed". It then invokes the overload and waits for the handler to capture the
 * event args.
 */
using System;
using System.Linq;
using System.Threading;
using System.ServiceModel;

namespace Library.Syncronization.WCF
{
	 public static class ICommunicationObjectExtension
	 {
		  public static TEventArgs SynchronousCall<TEventArgs>(this ICommunicationObject Client,
													string Method, params object[] Parameters) where TEventArgs : EventArgs
		  {
				TEventArgs args;
				var type = Client.GetType();

				var methodName = Method + "Async";
				var completed = Method + "Completed";

				System.Reflection.MethodInfo[] Methods = null;

				try
				{
					 Methods = type.GetMethods().Where(x => x.Name == methodName).ToArray();
				}
				catch { }

				if (Methods == null || Methods.Length == 0)
				{
					 throw new MissingMethodException(methodName + " not found");
				}

				System.Reflection.MethodInfo beginMethod = null;

				try
				{
					 // Single throws on zero or several matching overloads, and the empty catch
					 // turns both cases into the mismatch exception below.
					 beginMethod = Methods.Single(x => x.GetParameters().Length == Parameters.Length);
				}
				catch { }

				if (beginMethod == null)
				{
					 throw new MissingMethodException(methodName + " parameter count mismatch");
				}

				System.Reflection.EventInfo completedEvent = null;

				try
				{
					 completedEvent = type.GetEvent(completed);
				}
				catch { }

				if (completedEvent == null)
					 throw new MissingMemberException(completed + " not found");

				var reset = new ManualResetEvent(false);
				EventHandler<TEventArgs> completedHandler = null;
				args = null;

				completedHandler = new EventHandler<TEventArgs>((s, e) =>
				  {
						completedEvent.RemoveEventHandler(Client, completedHandler);
						args = e;
						reset.Set();
				  });

				// Subscribing before Invoke means a completion raised during the call is still
				// caught.
				completedEvent.AddEventHandler(Client, completedHandler);

				beginMethod.Invoke(Client, Parameters);

				// After 60 seconds without completion, args is still null and null is returned.
				reset.WaitOne(60000);

				return args;
		  }
	 }
}
