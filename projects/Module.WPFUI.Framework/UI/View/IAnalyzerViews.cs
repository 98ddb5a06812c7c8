namespace Module.WPFUI.Framework.UI.View
{
    /// <summary>
    /// The IO data analyzer's view, as the container resolves it.
    /// </summary>
    public interface IIODataAnalyzerView : ALNEVIO.RSProduction.Framework.UI.View.IView
    {
    }

    /// <summary>
    /// The power analyzer's view, as the container resolves it.
    /// </summary>
    public interface IPowerAnalyzerView
    {
    }
}
