/*
 * Event data for an IO interface input whose status changed up, holding the input item and time
 * stamp.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using System;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.Event
{
    public class IOInterfaceInputStatusChangeUpEvent : SystemEventBase
    {
        public IRSProxyItem IOInterfaceInput { get; set; }
        public DateTime TimeStamp { get; set; }
    }
}
