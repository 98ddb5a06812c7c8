/*
 * Wraps a Unity container to register view models whose View property is filled with a resolved
 * view, and to resolve them later, optionally by a view name. Register calls set up the mappings.
 * Locate calls resolve them and fall back to the unnamed registration when a name has no mapping.
 */
namespace ALNEVIO.RSProduction.Framework.UI.ViewModel
{
    using ALNEVIO.RSProduction.Framework.UI.View;

    using Microsoft.Practices.Unity;

    public class ViewModelLocator : IViewModelLocator
    {
        private readonly IUnityContainer container;

        public ViewModelLocator(IUnityContainer container)
        {
            this.container = container;
        }

        /// <summary>
        /// Uses the named registration when one exists for TViewModel; otherwise it resolves the
        /// default registration, so an unknown viewName yields the unnamed mapping. The overrides
        /// are passed on in both cases.
        /// </summary>
        public TViewModel Locate<TViewModel>(string viewName, params ResolverOverride[] resolverOverrides)
        {
            if (this.container.IsRegistered<TViewModel>(viewName))
            {
                return this.container.Resolve<TViewModel>(viewName, resolverOverrides);
            }

            return this.container.Resolve<TViewModel>(resolverOverrides);
        }

        public TViewModel Locate<TViewModel>(params ResolverOverride[] resolverOverrides)
        {
            return this.container.Resolve<TViewModel>(resolverOverrides);
        }

        public void Register<TViewModelInterface, TViewModel, TView>(string viewName = "")
            where TViewModel : ViewModelBase, TViewModelInterface
            where TView : IView
        {
            // A null or empty name registers the default mapping, which Locate resolves when given
            // no name or a name with no registration.
            if (string.IsNullOrEmpty(viewName))
            {
                // After construction, Unity sets the View property to a TView resolved from the
                // same container.
                this.container.RegisterType<TViewModelInterface, TViewModel>(
                    new InjectionProperty("View", new ResolvedParameter<TView>()));
                return;
            }

            this.container.RegisterType<TViewModelInterface, TViewModel>(
                viewName,
                new InjectionProperty("View", new ResolvedParameter<TView>()));
        }

        public void Register<TViewModel, TView>(string viewName = "")
            where TViewModel : ViewModelBase
            where TView : IView
        {
            if (string.IsNullOrEmpty(viewName))
            {
                // Same scheme as above, with TViewModel registered as its own concrete type
                // instead of behind an interface.
                this.container.RegisterType<TViewModel>(new InjectionProperty("View", new ResolvedParameter<TView>()));
                return;
            }

            this.container.RegisterType<TViewModel>(viewName, new InjectionProperty("View", new ResolvedParameter<TView>()));
        }
    }
}
