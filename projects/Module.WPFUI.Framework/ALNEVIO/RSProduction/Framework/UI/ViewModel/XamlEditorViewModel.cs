/*
 * Edits the XAML text of one named property of an item. Save writes the text back wrapped in an
 * RSXAMLString, SaveAndClose writes and then closes, and Close only closes. Store sets the
 * property by name and, when the item is an IRSProxyItem, saves it through the current
 * environment's model. Any failure is logged rather than thrown. Closing goes through the popup
 * service this view model was shown in and then disposes it.
 */
using Microsoft.Practices.Unity;
using System;
using GalaSoft.MvvmLight.Command;
using RSUtils = ALNEVIO.RSProduction.Utils;
using RSData = ALNEVIO.RSProduction.Framework.Data.Model;
using DataRepositoryShared;

namespace ALNEVIO.RSProduction.Framework.UI.ViewModel
{
    /// <summary>
    /// Edits the XAML held in one property of an item (an entity's field or a report layout's
    /// header and background) and writes it back, saving the item when it is an entity.
    /// </summary>
    public class XamlEditorViewModel : ViewModelBase
    {
        IUnityContainer _container;

        public string Xaml { get; set; }

        public RelayCommand Save { get; set; }

        public RelayCommand SaveAndClose { get; set; }

        public RelayCommand Close { get; set; }

        public string PropertyName { get; set; }

        public object Item { get; set; }

        public XamlEditorViewModel(string propertyName, string xaml, object item, IUnityContainer container) : base(container)
        {
            _container = container;
            Xaml = xaml;
            Item = item;
            PropertyName = propertyName;

            Close = new RelayCommand(CloseWindow);
            Save = new RelayCommand(Store);
            // Store catches its own exceptions, so the window closes even when the write failed.
            SaveAndClose = new RelayCommand(() => { Store(); CloseWindow(); });
        }

        void Store()
        {
            try
            {
                RSUtils.TypeHelper.SetProperty(Item, PropertyName, new RSXAMLString { Value = Xaml });

                if (Item is RSData.IRSProxyItem)
                    Framework.UI.Model.Environment.Current.Model.Save(Item as RSData.IRSProxyItem);
            }
            catch (Exception ex)
            {
                _container.Resolve<Framework.Infrastructure.ILog>().UnhandledException(ex, "Store");
            }
        }

        void CloseWindow()
        {
            // Without a popup service nothing happens here, not even disposal.
            if (PopupService != null)
            {
                PopupService.CloseWindow();
                this.Dispose();
            }
        }
    }
}
