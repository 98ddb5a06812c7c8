using System;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.UI.Data;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;

namespace ALNEVIO.RSProduction.Modules.ClientStartup.ViewModel
{
    /// <summary>
    /// The log-in screen: the user name and password are checked on the installation's data store
    /// by the start-up module, which boots the framework for the user; a refused log-in shows the
    /// error code's name (or the failure's message) and leaves the screen for another try.
    /// </summary>
    public class AuthenticationViewModel : ViewModelBase
    {
        readonly IUnityContainer _container;
        readonly ILocalDataStore _settings;
        string _errorMessage;

        public AuthenticationViewModel(IUnityContainer container, ILocalDataStore settings) : base(container)
        {
            _container = container;
            _settings = settings;
            UserName = settings.StoredUserName;
            RememberMe = settings.RememberMe;
            Password = RememberMe ? settings.StoredPassword : "";

            // The hub is asked off the UI thread.
            Login = new RelayCommand(() => Task.Run(() => LogIn()));
        }

        public string UserName { get; set; }

        public string Password { get; set; }

        public bool RememberMe { get; set; }

        public RelayCommand Login { get; private set; }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            private set
            {
                _errorMessage = value;
                NotifyPropertyChangedGUI(() => ErrorMessage);
            }
        }

        /// <summary>
        /// Logs the user in; the user name (and, remembered, the password) is kept in the local
        /// store once the log-in is taken.
        /// </summary>
        public void LogIn()
        {
            Guid user;
            try
            {
                user = _container.Resolve<RSPClientStartupModule>().LogIn(UserName, Password);
            }
            catch (Exception ex)
            {
                _container.Resolve<ILog>().UnhandledException(ex, "LogIn");
                ErrorMessage = ex.Message;
                return;
            }

            var refusal = RSPClientStartupModule.Refusal(user);
            if (refusal != null)
            {
                ErrorMessage = refusal;
                return;
            }

            ErrorMessage = null;
            _settings.StoredUserName = UserName;
            _settings.StoredUserID = user;
            _settings.RememberMe = RememberMe;
            _settings.StoredPassword = RememberMe ? Password : "";
        }
    }
}
