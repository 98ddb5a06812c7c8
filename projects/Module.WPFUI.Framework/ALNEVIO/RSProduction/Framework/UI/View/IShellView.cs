namespace ALNEVIO.RSProduction.Framework.UI.View
{
    /// <summary>
    /// The main window of the client, as the container resolves it.
    /// </summary>
    public interface IShellView
    {
    }
}
