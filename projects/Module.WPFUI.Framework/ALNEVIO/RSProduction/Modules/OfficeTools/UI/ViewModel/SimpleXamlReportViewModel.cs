/*
 * A view model for a simple XAML report that holds a snapshot of proxy items, an optional child
 * view and a title for binding. Model is fetched from the container's IEnvironment on each read
 * rather than stored, and ViewContent exposes the base class's View as a UserControl. On disposal
 * the child view is detached from its data context before the base disposal runs.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;


namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class SimpleXamlReportViewModel : ViewModelBase, ISimpleXamlReportViewModel
    {
        #region Locals //////////////////////////////////////////////////////////////////////////

        readonly IUnityContainer container;
        UserControl childView;

        #endregion


        #region Constructors //////////////////////////////////////////////////////////////////

        public SimpleXamlReportViewModel(IUnityContainer container,
                                        IEnumerable<IRSProxyItem> items)
            : base(container)
        {

            this.container = container;
            // The sequence is copied at construction, so later changes to the passed enumerable do
            // not show up in Items.
            Items = new ObservableCollection<IRSProxyItem>(items);
        }
        #endregion


        #region Model //////////////////////////////////////////////////////////////////

        public object Model
        {
            get { return container.Resolve<IEnvironment>().Model; }
        }

        #endregion


        #region ChildView ///////////////////////////////////////////////////////////////////

        public UserControl ChildView
        {
            get { return childView; }
            set
            {
                childView = value;
                NotifyPropertyChanged("ChildView");
            }
        }

        #endregion


        #region ViewContent ///////////////////////////////////////////////////////////////////

        public UserControl ViewContent
        {
            // Throws InvalidCastException if View holds something other than a UserControl; null
            // passes through as null.
            get { return (UserControl) View; }
        }

        #endregion


        #region Title ///////////////////////////////////////////////////////////////////

        /// <summary>
        /// Title and Items raise no change notification, so a bound view does not refresh when they
        /// are replaced.
        /// </summary>
        public string Title { get; set; }
        
        #endregion


        #region Items ///////////////////////////////////////////////////////////////////

        public ObservableCollection<IRSProxyItem> Items { get; set; }


        #endregion


        #region Dispose ///////////////////////////////////////////////////////////////////

        protected override void Dispose(bool disposing)
        {
            if (disposing && childView != null)
            {
                // Clearing DataContext cuts the child's bindings to this view model before the
                // reference is dropped.
                childView.DataContext = null;
                childView = null;
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
