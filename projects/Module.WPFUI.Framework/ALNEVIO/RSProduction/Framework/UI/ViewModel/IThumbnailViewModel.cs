/*
 * Declares a view model that holds a settable observable collection of thumbnail view models.
 */
using System.Collections.ObjectModel;

namespace ALNEVIO.RSProduction.Framework.UI.ViewModel
{
    public interface IThumbnailViewModel : IViewModelBase
    {
        ObservableCollection<ViewModelBase> ThumbnailItems { get; set; }
    }
}
