/*
 * Event data for an up flank on an IO interface input: the input item, current and previous time
 * stamps, and a cycle count.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using System;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.Event
{
    public class IOInterfaceInputUpFlankChangeEvent : SystemEventBase
    {
        public IRSProxyItem IOInterfaceInput { get; set; }
        public DateTime TimeStamp { get; set; }
        public DateTime LastTimeStamp { get; set; }
        public long Cycles { get; set; }
    }
}
