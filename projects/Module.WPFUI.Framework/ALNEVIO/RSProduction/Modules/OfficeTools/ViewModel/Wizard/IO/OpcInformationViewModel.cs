/*
 * Two wizard view models. One resolves an external-page view model from the Unity container, aimed
 * at a fixed page, and exposes it through WebViewModel; the other only hands the container to its
 * base.
 */
using Microsoft.Practices.Unity;
using System;using System.Diagnostics;using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Wizard.IO
{
    public class OpcInformationViewModel : ViewModelBase
    {
        public OpcInformationViewModel(IUnityContainer container): base(container) {
            // The override fills the constructor parameter named externalPageURL; Unity applies it
            // only if that name matches.
            var webview = container.Resolve<IExternalPageViewModel>(new ParameterOverride("externalPageURL", "https://link.example/opc-information"));
            WebViewModel = webview;
        }



        IViewModelBase webViewModel;
        public IViewModelBase WebViewModel
        {
            get { return webViewModel; }
            set
            {
                // Reassigning the same instance raises no change notification.
                if (webViewModel != value)
                {
                    webViewModel = value;
                    NotifyPropertyChanged("WebViewModel");
                }
            }
        }

    }

    /// <summary>
    /// Adds nothing beyond forwarding the container to ViewModelBase.
    /// </summary>
    public class OpcViewModel : ViewModelBase
    {
        public OpcViewModel(IUnityContainer container) : base(container)
        {
            
        }
    }
}
