/*
 * Presents the message inbox as a list with one selection. The constructor takes Items straight
 * from the environment's MessageInbox. SelectedItem raises change notices for itself and for
 * HasItemSelected, so anything bound to either is refreshed on each new selection.
 */
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using Microsoft.Practices.Unity;
using System.Collections.Generic;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using DataRepositoryShared;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class MessageViewModel : ViewModelBase, IMessageViewModel
    {
        #region Privates
        private List<IRSProxyItem> _items;
        private IRSProxyItem _selectedItem;
        IUnityContainer _container;
        IEnvironment _environment;
        #endregion

        /// <summary>
        /// Initializes a new instance of the MessageViewModel class.
        /// </summary>
        public MessageViewModel(IUnityContainer container, IEnvironment environment) : base(container)
        {
            this._container = container;
            this._environment = environment;

            // Items refers to the list object MessageInbox returned at construction, so entries
            // added to or removed from that list are seen through both.
            this._items = this._environment.MessageInbox;
        }

        #region Commands
        public RelayCommand<IRSProxyItem> ShowDetails { get; set; }
        public RelayCommand Create { get; set; }
        public RelayCommand<IRSProxyItem> Delete { get; set; }
        public RelayCommand<IRSProxyItem> Reply { get; set; }
        public RelayCommand<IRSProxyItem> Forward { get; set; }
        #endregion;

        public List<IRSProxyItem> Items
        {
            get
            {
                return _items;
            }
            // Replacing the list raises no property change notice, so a view bound to Items is not
            // told.
            set { _items = value; }
        }

        public IRSProxyItem SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                // Setting the item that is already selected is ignored, and no notices fire.
                if (this._selectedItem != value)
                {
                    this._selectedItem = value;
                    NotifyPropertyChanged(() => SelectedItem);
                    NotifyPropertyChanged(() => HasItemSelected);
                }
            }
        }

        public bool HasItemSelected
        {
            get
            {
                // HasItemSelected has no setter and changes only through SelectedItem, which is
                // why that setter also notifies for it.
                return this._selectedItem != null;
            }
        }
    }
}
