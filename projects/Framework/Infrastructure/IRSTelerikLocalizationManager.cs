namespace ALNEVIO.RSProduction.Framework.Infrastructure
{
    /// <summary>
    /// The control library's text source that the client registers when its GUI localization is loaded.
    /// </summary>
    public interface IRSTelerikLocalizationManager
    {
    }
}
