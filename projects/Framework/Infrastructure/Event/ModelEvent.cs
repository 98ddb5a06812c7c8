/*
 * Base for the item events: it pairs the affected proxy item with a ChangeBase describing the
 * change. Subtypes such as the added, removed and saved events add no data of their own.
 */
using Library.DataProxy.Collections;
using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Framework.Data.Model;
using System.Collections.Concurrent;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.Event
{
    public class ModelEvent : SystemEventBase
    {
        public IRSProxyItem Item { get; set; }
        public ChangeBase Change { get; set; }
    }
}
