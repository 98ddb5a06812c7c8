/*
 * Base for the second, minute and hour events, carrying the moment they refer to in DateAndTime.
 */
using Library.DataProxy.Collections;
using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;
using System;
using System.Collections.Concurrent;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.Event
{
    public class TimeEvent : SystemEventBase
    {
        public DateTime DateAndTime { get; set; }
    }
}
