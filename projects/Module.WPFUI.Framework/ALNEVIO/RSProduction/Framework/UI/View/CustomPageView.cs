using System.Windows.Controls;
using System.Windows.Data;

namespace ALNEVIO.RSProduction.Framework.UI.View
{
    /// <summary>
    /// The fixed wrapper view of a custom page's view model: it shows the page's own XAML, which
    /// the view model holds as its ChildView.
    /// </summary>
    public interface ICustomPageView : IView
    {
    }

    public class CustomPageView : ContentControl, ICustomPageView
    {
        public CustomPageView()
        {
            SetBinding(ContentProperty, new Binding("ChildView"));
        }
    }
}
