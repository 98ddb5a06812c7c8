/*
 * Root of these event types; it implements ISystemEvent with a settable Handled flag.
 */
namespace ALNEVIO.RSProduction.Framework.Infrastructure.Event
{
    public class SystemEventBase : ISystemEvent
    {
        public bool Handled { get; set; }
    }
}
