/*
 * Event data holding one IO interface input item and a time stamp; it adds no behavior to
 * SystemEventBase.
 */
using Library.DataProxy.Helpers;
using ALNEVIO.RSProduction.Framework.Data.Model;
using System;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.Event
{
    public class IOInterfaceCycleSignalEvent : SystemEventBase
    {
        public IRSProxyItem IOInterfaceInput { get; set; }
        public DateTime TimeStamp { get; set; }

    }
}
