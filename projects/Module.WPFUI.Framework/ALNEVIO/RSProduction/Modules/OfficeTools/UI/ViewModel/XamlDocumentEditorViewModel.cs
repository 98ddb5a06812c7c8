/*
 * Edits the XAML content of one proxy item in a popup window. The constructor copies the item's
 * Content value into Xaml. When a real parent is given, it also links the item to that parent
 * through a reference property found by reflection. Save writes Xaml back into the item and saves
 * it through the IDataModel resolved from the container; for a new item it then refreshes the
 * parent's reference. SaveAndClose runs Save and then reads the _saveFailed flag that Save sets,
 * so it depends on Save running synchronously.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.UI;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using Library.DataProxy;
using Library.DataProxy.Collections;
using Microsoft.Practices.Unity;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class XamlDocumentEditorViewModel : ViewModelBase, IDetailsViewModel
    {
        /// <summary>
        /// Held as dynamic so that Content is bound at run time; it refers to the same object as
        /// the item argument.
        /// </summary>
        dynamic _backendInstance;
        private bool _saveFailed;
        public string Caption { get { return Item.Caption; } }
        private IUnityContainer _container;
        

        public XamlDocumentEditorViewModel(IUnityContainer container, IRSProxyItem item, bool newItem, IRSProxyItem parentItem, RSReferenceInfo parentReference)
            : base(container)
        {
            // A parent whose EntityTypeID is the empty Guid counts as no parent, which skips the
            // linking below and the parent refresh after the first save.
            if (parentItem.EntityTypeID.Equals(Guid.Empty))
            {
                parentItem = null;
                parentReference = null;
            }
            _backendInstance = item;
            Xaml = _backendInstance.Content.Value;
            



            NewItem = newItem;
            _container = container;

            if (parentItem != null && parentReference != null)
            {
                _parentItem = parentItem;
                _parentReference = parentReference;


                // The parent's column for the reference field points to the matching column on the
                // child side, and that column's caption is used as the child's property name; for
                // example, the caption "Orders" looks up a property named Orders.
                Guid relationColumnGuid = _parentItem.MetaEntity.Columns[_parentReference.FieldID].ReferenceEndpointID;

                string caption = item.MetaEntity.Columns[relationColumnGuid].Caption;
                PropertyInfo pi = item.GetType().GetProperty(caption);
                if (pi != null)
                {
                    // A property whose direct base type is RSReferenceCollectionBase gets the
                    // parent added, a property holding a single proxy item is assigned, and a
                    // property of any other type is left unlinked.
                    if (pi.PropertyType.BaseType == typeof(RSReferenceCollectionBase))
                        ((RSReferenceCollectionBase)pi.GetValue(item, null)).Add(parentItem);
                    else if (typeof(IRSProxyItem).IsAssignableFrom(pi.PropertyType))
                    {
                        pi.SetValue(item, parentItem, null);
                    }
                }
            }

            Close = new RelayCommand(() =>
            {
                CloseWindow();
            });

            Save = new RelayCommand(() =>
            {
                try
                {
                    
                    // Reset on every attempt so that a failure left from an earlier save does not
                    // stop SaveAndClose after a later success.
                    _saveFailed = false;
                    // A new RSXAMLString is assigned rather than changing the existing one.
                    _backendInstance.Content = new DataRepositoryShared.RSXAMLString { Value = Xaml };
                    _container.Resolve<IDataModel>().Save(_backendInstance);
                    if (NewItem)
                        NewItemSavedCompleted(_backendInstance, null);
                }
                catch (Exception ex)
                {

                    _container.Resolve<ILog>().UnhandledException(ex, ".ctor");
                    _saveFailed = true;
                }
            });
            SaveAndClose = new RelayCommand(() =>
            {
                // The window stays open and the user is told when the save failed, because
                // Save catches its own exceptions.
                Save.Execute(null);
                if (_saveFailed)
                {
                    MessageBox.Show("The document could not be saved.");
                    return;
                }
                CloseWindow();
            });



        }

        


        private void NewItemSavedCompleted(IRSProxyItem savedItem, System.Exception error)
        {
            if (error == null)
            {
                // Cleared so that later saves of the same item do not refresh the parent again.
                NewItem = false;
                //If this is new item, we need to refresh parent reference
                if (_parentReference != null)
                    if (_parentReference.Items != null)
                        _parentReference.Items.Refresh();
                    else if (_parentReference.Parent != null)
                        _parentReference.Parent.RaisePropertyChangedNoUpdate(_parentReference.PropertyName);
            }
            else
                _container.Resolve<ILog>().UnhandledException(error, "NewItemSavedCompleted");
            // Reset whether or not an error was passed.
            IsBusy = false;
        }
        IRSProxyItem _parentItem;
        RSReferenceInfo _parentReference;
        public string PropertyName { get; set; }
        public IRSProxyItem Item { get; set; }
        public string Xaml { get; set; }



        public RelayCommand SaveAndClose { get; set; }

        private void CloseWindow()
        {
            // Without a popup service, the window is not closed and the view model is not
            // disposed.
            if (PopupService != null)
            {
                PopupService.CloseWindow();
                this.Dispose();
            }
        }
        public IRSProxyItem CurrentItem { get; set; }

        public ObservableCollection<IRSProxyItem> Items { get; set; }
        public bool NewItem { get; set; }
        public bool IsToolbarVisible { get { return _isToolbarVisible; } set { _isToolbarVisible = value; NotifyPropertyChanged(() => IsToolbarVisible); } }
        bool _isToolbarVisible = true;
        public RelayCommand Save { get; set; }
        public RelayCommand Close { get; set; }
        public ObservableCollection<IViewModelBase> References { get; set; }
        public IRSProxyItem CurrentPart { get; set; }
    }
}
