namespace ALNEVIO.RSProduction.Framework.Infrastructure.Event
{
    /// <summary>
    /// An event handed to the event dispatcher; Handled lets a subscriber mark it as dealt with.
    /// </summary>
    public interface ISystemEvent
    {
        bool Handled { get; set; }
    }
}
