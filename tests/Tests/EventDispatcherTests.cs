/*
 * Starts an EventDispatcher's event threads, binds one handler to ItemAddedEvent and one to
 * ItemRemovedEvent, raises an ItemAddedEvent and waits up to five seconds for delivery. The
 * handler bound to the raised type must receive the very same instance, and the other must not
 * run. Because delivery happens on the dispatcher's threads, the test signals through a
 * ManualResetEventSlim and counts with Interlocked.
 */
using System;
using System.Threading;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Event;
using Unity;
using Xunit;

namespace Tests
{
    public class EventDispatcherTests
    {
        [Fact]
        public void ARaisedEventReachesTheHandlersBoundToItsTypeOnly()
        {
            var dispatcher = new EventDispatcher(null, new UnityContainer(), new Log(), null, null);
            dispatcher.StartEventThreads();
            var added = new ManualResetEventSlim();
            object received = null;
            int removedCalls = 0;
            dispatcher.RegisterBinding(typeof(ItemAddedEvent), e => { received = e; added.Set(); });
            dispatcher.RegisterBinding(typeof(ItemRemovedEvent), e => Interlocked.Increment(ref removedCalls));

            var raised = new ItemAddedEvent();
            dispatcher.RaiseEvent(raised);

            Assert.True(added.Wait(TimeSpan.FromSeconds(5)));
            Assert.Same(raised, received);
            Assert.Equal(0, removedCalls);
            dispatcher.StopEventThreads();
        }
    }
}
