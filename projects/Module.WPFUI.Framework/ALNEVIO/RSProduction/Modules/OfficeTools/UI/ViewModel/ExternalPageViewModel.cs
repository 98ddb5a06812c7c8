/*
 * Backs a page view with a URL string. The constructor seeds the URL, and the property setter
 * raises a GUI change notification only when the text actually changes. Disposal releases the web
 * browser control of the attached view before the base cleanup runs.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.View;
using Microsoft.Practices.Unity;
using System.Linq.Expressions;
using System.Windows;
using ALNEVIO.RSProduction.Framework.Services;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class ExternalPageViewModel : ViewModelBase, IExternalPageViewModel
    {
        /// <summary>
        /// Starts as an empty string so the getter returns non-null text until the constructor
        /// assigns its argument.
        /// </summary>
        private string _externalPageURL = "";


        public ExternalPageViewModel(IUnityContainer container, string externalPageURL, IExternalPageView view)
            : base(container)
        {
            _externalPageURL = externalPageURL;
        }

        public string ExternalPageURL
        {
            get
            {
                return _externalPageURL;
            }
            set
            {
                // String comparison is by value, so setting an equal URL raises no notification.
                if (_externalPageURL != value)
                {
                    _externalPageURL = value;
                    NotifyPropertyChangedGUI(() => ExternalPageURL);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {

            // The browser is released only when a view is attached, and it is disposed before the
            // base teardown runs.
            if (this.View != null)
                ((this.View as ExternalPageView).webBrowser).Dispose();

            base.Dispose(disposing);
        }
    }
}
