/*
 * Marker subtype of TimeEvent for hourly ticks; it adds no members.
 */
using DataRepositoryShared;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.Event
{
    public class HourEvent : TimeEvent
    {
       
    }
}
