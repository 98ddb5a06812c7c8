/*
 * Exposes the XAML text of a backend item as a bindable Xaml property, read once in the
 * constructor from the item's Value.Content.
 */
using System;
using System.ComponentModel.DataAnnotations;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;

using ALNEVIO.RSProduction.Framework.UI.ViewModel;

using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel
{
    public class XamlDocumentViewModel : ViewModelBase, IXamlDocumentViewModel
    {
        private String xaml;
        public String Xaml
        {
            get { return xaml; }
            set
            {
                if (this.xaml != value)
                {
                    this.xaml = value;
                    this.NotifyPropertyChanged(() => this.Xaml);
                }
            }
        }

        public XamlDocumentViewModel(IUnityContainer container, IRSProxyItem item) : base(container)
        {
            this._backendInstance = item;
            // Resolved dynamically at runtime, so an item without Value.Content, or with
            // non-string content, fails here rather than at compile time.
            Xaml = (String)((dynamic)_backendInstance).Value.Content;
        }

        object _backendInstance;
    }
}
