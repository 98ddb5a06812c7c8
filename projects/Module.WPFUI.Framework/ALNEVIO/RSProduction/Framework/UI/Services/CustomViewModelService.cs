using ALNEVIO.RSProduction.Framework.UI.View;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Framework.UI.Services
{
    /// <summary>
    /// Makes a custom page's view model the way a custom page is opened: a clone of the stored
    /// view model, initialised, showing the page's XAML inside the fixed wrapper view.
    /// </summary>
    public class CustomViewModelService : ICustomViewModelService
    {
        private readonly IUnityContainer container;

        public CustomViewModelService(IUnityContainer container)
        {
            this.container = container;
        }

        public object CloneRSViewModel(object obj, object customPage)
        {
            dynamic page = customPage;
            dynamic viewmodel = ((dynamic)obj).Clone();
            viewmodel.Initialize(container);
            viewmodel.ChildView = XamlService.Load(page.ViewContent.Value, true, "Page = " + page.Name + ", ID = " + page.ID);
            viewmodel.View = container.Resolve<ICustomPageView>();
            return viewmodel;
        }
    }
}
