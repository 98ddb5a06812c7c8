namespace ALNEVIO.RSProduction.Framework.Data.Model
{
    /// <summary>
    /// A data item that is an event: the base of the event definitions (RSEventProxyItem).
    /// </summary>
    public interface IRSEventProxyItem : IRSProxyItem
    {
    }
}
