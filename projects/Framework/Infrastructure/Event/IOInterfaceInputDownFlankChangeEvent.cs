/*
 * Event data for a down flank on an IO interface input: the input item, the current and previous
 * time stamps, and a cycle count. Nothing in this type fills or checks these values.
 */
using Library.DataProxy.Collections;
using Library.DataProxy.Helpers;
using ALNEVIO.RSProduction.Framework.Data.Model;
using System;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.Event
{
    public class IOInterfaceInputDownFlankChangeEvent : SystemEventBase
    {
        public IRSProxyItem IOInterfaceInput { get; set; }
        public DateTime TimeStamp { get; set; }
        public DateTime LastTimeStamp { get; set; }
        public long Cycles { get; set; }
    }

   
}
