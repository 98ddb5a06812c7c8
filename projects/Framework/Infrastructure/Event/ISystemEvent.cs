namespace ALNEVIO.RSProduction.Framework.Infrastructure.Event
{
    /// <summary>
    /// An event of the system (time, model, IO and keyboard events, event proxy items); registered
    /// by name in the container. A handler marks it Handled.
    /// </summary>
    public interface ISystemEvent
    {
        bool Handled { get; set; }
    }
}
