namespace ALNEVIO.RSProduction.Framework.UI.View
{
    /// <summary>
    /// A view bound to a view model through its DataContext.
    /// </summary>
    public interface IView
    {
        object DataContext { get; set; }
    }
}
