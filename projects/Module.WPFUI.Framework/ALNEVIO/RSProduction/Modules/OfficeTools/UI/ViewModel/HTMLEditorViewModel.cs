/*
 * Backs a popup HTML editor for one property of an item. The view edits Html, and Save wraps that
 * text in an RSHTMLString and writes it to the item's property named by PropertyName. Both Save
 * and Close end through CloseWindow.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Utils;
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.Unity;
using System;

using DataRepositoryShared;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class HTMLEditorViewModel : ViewModelBase
    {
        #region Privates
        IUnityContainer _container;
        #endregion

        public string PropertyName { get; set; }
        public IRSProxyItem Item { get; set; }
        public string Html { get; set; }
        public RelayCommand Save { get; set; }
        public RelayCommand Close { get; set; }

        public HTMLEditorViewModel(string propertyName, string html, IRSProxyItem item, IUnityContainer container) : base(container)
        {
            this.Item = item;
            this.PropertyName = propertyName;
            this.Html = html;
            this._container = container;

            Close = new RelayCommand(() =>
            {
                CloseWindow();
            });

            // Save reads Html when it runs, not the value given to the constructor, and its
            // can-execute check returns true.
            Save = new RelayCommand(() =>
            {
                try
                {
                    RSHTMLString value = new RSHTMLString() { Value = this.Html };                   
                    TypeHelper.SetProperty(Item, PropertyName, value);
                }
                catch (Exception ex)
                {
                    this._container.Resolve<ILog>().UnhandledException(ex, ".ctor");
                }
                CloseWindow();
            }, () => { return true; });
        }

        private void CloseWindow()
        {
            // With no PopupService nothing is closed, and Dispose is not called either.
            if (this.PopupService != null)
            {
                this.PopupService.CloseWindow();
                Dispose();
            }
        }
    }
}
