/*
 * Event data carrying a keyboard sequence as plain text in Text; the type adds no validation or
 * parsing.
 */
using Library.DataProxy.Collections;
using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;
using System.Collections.Concurrent;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.Event
{
    public class KeyboardSequenceEvent : SystemEventBase
    {
        public string Text { get; set; }
    }
}
