/*
 * Holds a bindable list of status message strings; the constructor is private, so only code within
 * this class can call it directly.
 */
using System.Collections.ObjectModel;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;


namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class StatusMessageViewModel : ViewModelBase
    {
        #region Locals  ///////////////////////////////////////////////////////
        
        ObservableCollection<string> _messages = new ObservableCollection<string>();
        
        #endregion




        #region Constructors ///////////////////////////////////////////////////////

        private StatusMessageViewModel(IUnityContainer container)
            : base(container)
        {
        }

        #endregion


        #region Messages ///////////////////////////////////////////////////////
        public ObservableCollection<string> Messages
        {
            get { return _messages; }
            // Replacing the collection raises no notification, so a bound view keeps showing the
            // old list, while adding to the current one does update it.
            set { _messages = value; }
        }

        #endregion
    }
}
