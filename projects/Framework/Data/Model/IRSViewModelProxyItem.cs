/*
 * Declares a view-model contract built on IViewModelBase with Unity-container initialization,
 * refresh and calculation hooks, a refresh interval, a view-loaded callback and a child view slot.
 * It also defines a collection-change delegate type.
 */
using System.Runtime.CompilerServices;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using Microsoft.Practices.Unity;


namespace ALNEVIO.RSProduction.Framework.Data.Model
{
    /// <summary>
    /// This has the usual event-handler shape but takes CollectionChangedEventArgs rather than
    /// NotifyCollectionChangedEventArgs.
    /// </summary>
    public delegate void InternalCollectionChanged(object sender, CollectionChangedEventArgs e);


    public interface IRSViewModelProxyItem: IViewModelBase
    {
        void Initialize(IUnityContainer container);
        void Refresh(object obj);
        object RefreshCalculation();
        int GetRefreshInterval();
        void ViewLoaded();
        object ChildView { get; set; }
    }

    


   
}
