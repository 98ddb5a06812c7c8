/*
 * Event data for switching to a page, naming the page as a proxy item and a Duration value; this
 * type assigns no unit to Duration and does not check it.
 */
using Library.DataProxy.Collections;
using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Framework.Data.Model;
using System.Collections.Concurrent;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.Event
{
    public class SwitchViewEvent : SystemEventBase
    {
        public IRSProxyItem Page { get; set; }
        public double Duration { get; set; }
    }
}
