/*
 * Model event for a saved item; IsNew is a plain settable flag that nothing in this type assigns.
 */
using Library.DataProxy.Collections;
using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;
using System.Collections.Concurrent;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.Event
{
    public class ItemSavedEvent : ModelEvent
    {
        public bool IsNew { get; set; }     
    }
}
