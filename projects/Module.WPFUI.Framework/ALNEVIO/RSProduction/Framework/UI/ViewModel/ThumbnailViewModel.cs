/*
 * Holds the view models shown as thumbnails and raises a property-change notification when the
 * collection reference is replaced, so bound views switch to the new list.
 */
using System.Collections.ObjectModel;

namespace ALNEVIO.RSProduction.Framework.UI.ViewModel
{
    using Microsoft.Practices.Unity;

    /// <summary>
    /// Viewmodel for lagring af data til thumbnails
    /// </summary>
    public class ThumbnailViewModel : ViewModelBase, IThumbnailViewModel
    {
        public ThumbnailViewModel(IUnityContainer container, ObservableCollection<ViewModelBase> viewItems)
            : base(container)
        {
            ThumbnailItems = viewItems;
        }

        private ObservableCollection<ViewModelBase> thumbnails;

        public ObservableCollection<ViewModelBase> ThumbnailItems
        {
            get { return thumbnails; }
            set
            {
                thumbnails = value;
                // Only replacing the whole collection notifies here; item adds and removes are
                // reported by the ObservableCollection itself.
                NotifyPropertyChanged(() => this.ThumbnailItems);
            }
        }        
    }
}
