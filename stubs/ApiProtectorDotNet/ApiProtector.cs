// Stands in for ApiProtectorDotNet: an action filter that limits how often (or how many at once)
// an action is called, answers 429 past the limit and reports it through ApiProtectorNotifier.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace ApiProtectorDotNet
{
    public enum ApiProtectionType
    {
        /// <summary>Calls to the action from all callers together.</summary>
        ThrottleServiceCall,
        /// <summary>Calls to the action from one caller address.</summary>
        ByIpAddress,
        /// <summary>Calls to the action running at the same time.</summary>
        Concurrent
    }

    public class ApiProtectorEventArgs : EventArgs
    {
        public ApiProtectorEventArgs(ApiProtectionType type, string key, int limit)
        {
            ProtectionType = type;
            Key = key;
            Limit = limit;
        }

        public ApiProtectionType ProtectionType { get; }
        public string Key { get; }
        public int Limit { get; }

        public override string ToString()
        {
            return string.Format("API limit reached ({0}, limit {1}): {2}", ProtectionType, Limit, Key);
        }
    }

    public static class ApiProtectorNotifier
    {
        public static event EventHandler<ApiProtectorEventArgs> LimitReached;

        internal static void Notify(object sender, ApiProtectorEventArgs e)
        {
            LimitReached?.Invoke(sender, e);
        }
    }

    /// <summary>
    /// Allows <c>limit</c> calls per <c>windowSeconds</c> (for Concurrent: <c>limit</c> calls at once);
    /// a caller over the limit is refused for <c>blockSeconds</c>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
    public class ApiProtectorAttribute : ActionFilterAttribute
    {
        static readonly Dictionary<string, Counter> Counters = new Dictionary<string, Counter>();
        const string RunningKey = "ApiProtector.Running";

        readonly ApiProtectionType _type;
        readonly int _limit;
        readonly int _windowSeconds;
        readonly int _blockSeconds;
        readonly string _message;

        public ApiProtectorAttribute(ApiProtectionType type, int limit, int windowSeconds, int blockSeconds, string message = null)
        {
            _type = type;
            _limit = limit;
            _windowSeconds = windowSeconds;
            _blockSeconds = blockSeconds;
            _message = message;
        }

        class Counter
        {
            public DateTime WindowStart;
            public int Calls;
            public int Running;
            public DateTime BlockedUntil;
        }

        public override bool AllowMultiple => true;

        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            var key = Key(actionContext);
            bool refused;
            lock (Counters)
            {
                if (!Counters.TryGetValue(key, out var counter))
                    Counters[key] = counter = new Counter { WindowStart = DateTime.UtcNow };
                var now = DateTime.UtcNow;
                if (now < counter.BlockedUntil)
                    refused = true;
                else if (_type == ApiProtectionType.Concurrent)
                {
                    refused = counter.Running >= _limit;
                    if (!refused)
                        counter.Running++;
                }
                else
                {
                    if ((now - counter.WindowStart).TotalSeconds >= _windowSeconds)
                    {
                        counter.WindowStart = now;
                        counter.Calls = 0;
                    }
                    refused = ++counter.Calls > _limit;
                }
                if (refused && now >= counter.BlockedUntil)
                    counter.BlockedUntil = now.AddSeconds(_blockSeconds);
            }
            if (refused)
            {
                ApiProtectorNotifier.Notify(this, new ApiProtectorEventArgs(_type, key, _limit));
                actionContext.Response = actionContext.Request.CreateErrorResponse((HttpStatusCode)429, _message ?? "Too many requests");
            }
            else if (_type == ApiProtectionType.Concurrent)
                actionContext.Request.Properties[RunningKey + GetHashCode()] = key;
        }

        public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
        {
            if (actionExecutedContext.Request.Properties.TryGetValue(RunningKey + GetHashCode(), out var key))
                lock (Counters)
                    Counters[(string)key].Running--;
        }

        string Key(HttpActionContext context)
        {
            var action = context.ActionDescriptor.ControllerDescriptor.ControllerName + "." + context.ActionDescriptor.ActionName;
            if (_type != ApiProtectionType.ByIpAddress)
                return action;
            object endpoint;
            context.Request.Properties.TryGetValue("System.ServiceModel.Channels.RemoteEndpointMessageProperty", out endpoint);
            var address = endpoint?.GetType().GetProperty("Address")?.GetValue(endpoint) as string;
            return action + "@" + (address ?? "unknown");
        }
    }
}
