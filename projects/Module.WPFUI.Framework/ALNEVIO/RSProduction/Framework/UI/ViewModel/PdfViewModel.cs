/*
 * Holds the address of a PDF for a view to bind to. The constructor sets it without a change
 * notice, and later changes through URL raise one.
 */
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Framework.UI.ViewModel
{
    public class PdfViewModel : ViewModelBase
    {
        private string _URL = "";

        public PdfViewModel(IUnityContainer container, string url) : base(container)
        {
            this._URL = url;
        }

        public string URL
        {
            get
            {
                return _URL;
            }
            set
            {
                // Equal values are skipped, so bindings are only notified on a real change.
                if (this._URL != value)
                {
                    this._URL = value;
                    this.NotifyPropertyChangedGUI(() => URL);
                }
            }
        }
    }
}
