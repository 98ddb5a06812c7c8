/*
 * Declares the locator that registers view model and view pairs and resolves view models through
 * Unity.
 */
using System;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Framework.UI.ViewModel
{
    public interface IViewModelLocator
    {
        /// <summary>
        /// The resolver overrides go to Unity; one overload adds a view name.
        /// </summary>
        TViewModel Locate<TViewModel>(params ResolverOverride[] resolverOverrides);
        TViewModel Locate<TViewModel>(String viewName, params ResolverOverride[] resolverOverrides);
        /// <summary>
        /// The view model must derive from ViewModelBase and implement the interface, and the view
        /// must implement IView. viewName defaults to an empty string.
        /// </summary>
        void Register<TViewModelInterface, TViewModel, TView>(String viewName = "")
            where TViewModel : ViewModelBase, TViewModelInterface
            where TView : IView;
        void Register<TViewModel, TView>(String viewName = "")
            where TViewModel : ViewModelBase
            where TView : IView;
    }
}
