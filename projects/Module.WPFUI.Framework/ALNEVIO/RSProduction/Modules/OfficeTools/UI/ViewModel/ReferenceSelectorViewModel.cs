/*
 * Lets the user pick one referenced item for a single property of an item in a popup grid, then
 * writes the choice back. The constructor loads every local item of the reference's data type and
 * may narrow them with the property's expression query, run by the item's Python engine. It then
 * preselects the current reference. Save writes CurrentItem back and closes, Clear saves a null,
 * and Close only closes. Closing through the popup service disposes the view model, which empties
 * Items.
 */
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Collections;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Services;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class ReferenceSelectorViewModel : GridViewModel
    {
        #region Private Fields

        private IRSProxyItem _currentReference;
        private IRSProxyItem _item;
        private RSReferenceInfo _referenceInfo;
        private IUnityContainer _container;
        private IRSProxyItem _currentItem;
        #endregion

        #region Constructors / Destructors

        public ReferenceSelectorViewModel(IUnityContainer container, IEnvironment environment, IWindowController windowcontroller,
            IRSProxyItem currentReference, IRSProxyItem item, string propertyName, ILocalizationService localizationService)
            : base(container, environment, windowcontroller, localizationService, item.GetReferenceInfo(propertyName).ReferenceDataType)
        {
            _container = container;
            _referenceInfo = item.GetReferenceInfo(propertyName);
            _currentReference = currentReference;
            _item = item;

            string query = item.GetExpressionQuery(propertyName);

            //items data loaded locally
            Items = CreateObservableCollection(_container.Resolve<IEnvironment>().Model.GetItems(_referenceInfo.ReferenceDataType, true));

            try
            {
                // With a null or empty query, the full local list stays as the choices.
                if (query != "" && query != null)
                {
                    // The expression gets the item and the full list, and its result is enumerated
                    // as proxy items. If this call throws, the catch below leaves the full list in
                    // place.
                    dynamic expressable = item.Python.ExecuteExpression(query, item, Items);

                    Items = new RangeObservableCollection<IRSProxyItem>();

                    foreach (var newitem in expressable)
                        Items.Add(newitem);
                }
            }
            catch (Exception)
            {
            }

            //Defaults
            CurrentItem = _currentReference;


            //Commands
            Save = new RelayCommand(() =>
            {
                // The choice is stored under the reference info's ParentPropertyName, not under
                // the propertyName passed to the constructor.
                _item.SetSingleReference(CurrentItem, _referenceInfo.ParentPropertyName);
                CloseWindow();
            });

            Close = new RelayCommand(() =>
            {
                CloseWindow();
            });

            Clear = new RelayCommand(() =>
            {
                CurrentItem = null;
                // Clearing goes through Save, so the null is written and the window closes.
                Save.Execute(null);
            });
        }


        #endregion

        #region Dependency Properties

        public IRSProxyItem CurrentItem
        {
            get { return _currentItem; }
            set
            {
                // Change notification is raised only when a different reference is assigned.
                if (value != _currentItem)
                {
                    _currentItem = value;
                    NotifyPropertyChanged(() => CurrentItem);
                }
            }
        }
        public bool IsRequired
        {
            get { return !_referenceInfo.MetaField.Required; }
        }
        #endregion

        #region Public Commands
        public RelayCommand Close { get; set; }

        public RelayCommand Save { get; set; }

        public RelayCommand Clear { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Empty because the items are already loaded in the constructor.
        /// </summary>
        protected override void LoadData(GridViewModel parentGrid)
        {
        }
        private RangeObservableCollection<IRSProxyItem> CreateObservableCollection(IEnumerable<IRSProxyItem> items)
        {
            var result = new RangeObservableCollection<IRSProxyItem>();
            // The bulk add is wrapped in suspend and resume, so bindings are not notified while
            // items are added.
            result.SuspendCollectionChangeNotification();
            result.AddRange(items);
            result.ResumeCollectionChangeNotification();
            return result;
        }
        private void CloseWindow()
        {
            // If no popup service is attached, nothing closes and the view model is not disposed.
            if (PopupService != null)
            {
                PopupService.CloseWindow();
                Dispose();
            }
         
        }
        #endregion

        #region Overrides
        protected override void PopupServiceAttached()
        {
            // Closing the window by other means still disposes the view model.
            PopupService.AfterCloseWindow = new Action(() => { Dispose(); });
            base.PopupServiceAttached();
        }
        protected override void Dispose(bool disposing)
        {
            // Items are emptied before the base class disposes.
            Items.Clear();
            base.Dispose(disposing);
        }
        #endregion
    }
}
