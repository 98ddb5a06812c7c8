using System;
using System.Threading;
using Xunit;
using Xunit.Sdk;

// Several tests set the static Environment.Current the program uses, so test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: Tests.ThreadPoolSize]

namespace Tests
{
    /// <summary>
    /// The WCF hosts, HTTP self-hosts and sync loops that the tests start keep Mono's pool threads
    /// waiting after their test; the pool starts with one thread a core and adds more slowly, so on
    /// a two-core machine the later tests' calls wait out their time-outs. The pool starts larger.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    sealed class ThreadPoolSize : BeforeAfterTestAttribute
    {
        static ThreadPoolSize()
        {
            ThreadPool.SetMinThreads(256, 256);
        }
    }
}
