/*
 * Defines the shell as a WPF Window subclass that is built from a Unity container and runs its
 * initialization step during construction.
 */
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.View;
using Microsoft.Practices.Unity;
using System.Windows;
using System.Windows.Controls;

namespace ALNEVIO.RSProduction.Framework.UI.ViewModel
{
    public class ShellViewModel : Window
    {
        public ShellViewModel(IUnityContainer container)
        {
            Initialize();
        }

        private void Initialize()
        {
        }
    }
}
