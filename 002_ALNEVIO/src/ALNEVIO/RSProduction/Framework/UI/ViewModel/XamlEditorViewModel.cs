// The XAML editor popup that the window controller and the grid layout open on a XAML property:
// it edits the text and writes it back to the item's property, saving the item when it is data.
using System;
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.Unity;
using RSData = ALNEVIO.RSProduction.Framework.Data.Model;
using RSUtils = ALNEVIO.RSProduction.Utils;

namespace ALNEVIO.RSProduction.Framework.UI.ViewModel
{
    public class XamlEditorViewModel : ViewModelBase
    {
        private readonly IUnityContainer container;

        public string Xaml { get; set; }

        public string PropertyName { get; set; }

        public object Item { get; set; }

        public RelayCommand Save { get; set; }

        public RelayCommand SaveAndClose { get; set; }

        public RelayCommand Close { get; set; }

        public XamlEditorViewModel(string propertyName, string xaml, object item, IUnityContainer container) : base(container)
        {
            this.container = container;
            PropertyName = propertyName;
            Xaml = xaml;
            Item = item;

            Close = new RelayCommand(CloseWindow);
            Save = new RelayCommand(() => SaveXaml());
            SaveAndClose = new RelayCommand(() =>
            {
                SaveXaml();
                CloseWindow();
            });
        }

        private void SaveXaml()
        {
            try
            {
                RSUtils.TypeHelper.SetProperty(Item, PropertyName, Xaml);

                if (Item is RSData.IRSProxyItem)
                    Framework.UI.Model.Environment.Current.Model.Save(Item as RSData.IRSProxyItem);
            }
            catch (Exception ex)
            {
                container.Resolve<Framework.Infrastructure.ILog>().UnhandledException(ex, "SaveXaml");
            }
        }

        private void CloseWindow()
        {
            if (PopupService != null)
            {
                PopupService.CloseWindow();
                Dispose();
            }
        }
    }
}
