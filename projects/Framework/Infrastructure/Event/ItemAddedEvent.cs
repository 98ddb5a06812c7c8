/*
 * Marker subtype of ModelEvent for an added item; it carries only the Item and Change that
 * ModelEvent defines.
 */
using Library.DataProxy.Collections;
using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;
using System.Collections.Concurrent;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.Event
{
    public class ItemAddedEvent : ModelEvent
    {
       
    }
}
