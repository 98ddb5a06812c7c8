/*
 * View model that holds one filter object for an edit view. When a different object is assigned,
 * it raises a change notification through the base class's GUI-side notifier.
 */
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report

{
    public class EditFilterViewModel : ViewModelBase
    {
        IDispatcherHelper _dispatcherHelper;

        object _filter;
        public object Filter
        {
            get
            {
                return _filter;
            }
            set
            {
                // This is a reference comparison on object, so assigning the same instance again
                // raises no notification.
                if (value != _filter)
                {
                    _filter = value;

                    NotifyPropertyChangedGUI(() => Filter);
                }
            }
        }

        public EditFilterViewModel(IUnityContainer container)
            : base(container)
        {

        }
    }
}
