/*
 * Marker subtype of ModelEvent for an added and synced item; it carries only ModelEvent's Item and
 * Change.
 */
using Library.DataProxy.Collections;
using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;
using System.Collections.Concurrent;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.Event
{
    public class ItemAddedSyncedEvent : ModelEvent
    {
       
    }
}
