/*
 * Edits one named property of a proxy item as text in a popup window. Save wraps StringValue in an
 * RSPathString and writes it to the property by name through TypeHelper. It logs any exception
 * through ILog and closes the window whether or not the write succeeded; Close just closes.
 * Closing goes through the popup service and then disposes this view model.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.UI.Services;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Utils;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class StringEditorViewModel : ViewModelBase
    {
        private readonly IUnityContainer _container;
        public string PropertyName { get; set; }
        
        public IRSProxyItem Item { get; set; }
        private string _stringValue = "";
        public string StringValue
        {
            get { return _stringValue;  }
            set
            {
                // The change is raised only when the text differs, so assigning the same value
                // stays silent.
                if (_stringValue != value)
                {
                    _stringValue = value;
                    NotifyPropertyChanged(() => StringValue);
                }
            }
        }

        public RelayCommand Save { get; set; }
        public RelayCommand Close { get; set; }
        
        
        public StringEditorViewModel(string propertyName, string value, object item, IUnityContainer container)
            : base(container)
        {
            // An item that is not an IRSProxyItem leaves Item null.
            Item = item as IRSProxyItem;
            PropertyName = propertyName;
            StringValue = value;
            _container = container;

            Close = new RelayCommand(() =>
                                             {                                                 
                                                 CloseWindow();
                                             });

            // Save is always enabled, even for an empty or unchanged string.
            Save = new RelayCommand(() =>
                {
                    try
                    {
                        var newPath = new RSPathString { Value = StringValue };
                        TypeHelper.SetProperty(Item, PropertyName, newPath);
                    }
                    catch (Exception ex)
                    {
                        _container.Resolve<ILog>()
                                 .UnhandledException(ex);
                    }
                    CloseWindow();
                }, () => true);
        }
        private void CloseWindow()
        {
            // With no popup service set, closing does nothing and the view model is not disposed.
            if (PopupService != null)
            {
                PopupService.CloseWindow();
                Dispose();
            }
        }
    }
}
