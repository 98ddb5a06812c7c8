/*
 * Backs a view that lists the parts from the data model as checkable items in caption order and
 * offers Save and Close commands. Both commands end in CloseWindow, which closes the popup and
 * disposes the view model.
 */
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Microsoft.Practices.Unity;
using System.Collections.ObjectModel;
using System.Linq;

namespace ALNEVIO.RSProduction.Framework.UI.ViewModel
{
    public class XMLImportViewModel : ViewModelBase
    {
        IUnityContainer _container;
        IDataModel _model;

        ObservableCollection<CheckBoxItem> _parts = new ObservableCollection<CheckBoxItem>();

        private string _stringValue = "";
        
        public ObservableCollection<CheckBoxItem> Parts
        {
            get => _parts;
            set => _parts = value;
        }

        public string StringValue
        {
            get { return this._stringValue; }
            set
            {
                if (this._stringValue != value)
                {
                    this._stringValue = value;
                    NotifyPropertyChanged(() => StringValue);
                }
            }
        }

        public RelayCommand Save { get; set; }
        public RelayCommand Close { get; set; }

        public XMLImportViewModel(IUnityContainer container, IDataModel model) : base(container)
        {
            this._container = container;
            this._model = model;
            // Each item that GetItems returns for the part entity type is wrapped in an unchecked
            // CheckBoxItem. The items are sorted by Caption before they are added, so Parts starts
            // in caption order.
            foreach (IRSProxyItem item in _model.GetItems(DataRepositoryShared.RSEntityTypes.RSPart, true).OrderBy(p => p.Caption).ToList())
                this._parts.Add(new CheckBoxItem { IsSelected = false, Part = item });

            Close = new RelayCommand(() => {
                this.CloseWindow();
            });

            // The can-execute delegate always returns true, so Save is always enabled.
            Save = new RelayCommand(() => {
                this.CloseWindow();
            }, () => {
                return true;
            });
        }

        private void CloseWindow()
        {
            // Without a popup service, nothing happens, not even disposal. With one, the window is
            // closed before the view model disposes itself.
            if (this.PopupService != null) {
                this.PopupService.CloseWindow();
                this.Dispose();
            }
        }

        /// <summary>
        /// Pairs a part with a checked flag; every item created in the constructor starts with
        /// IsSelected false.
        /// </summary>
        public class CheckBoxItem
        {
            private bool _isSelected;
            private IRSProxyItem _part;

            public bool IsSelected
            {
                get => _isSelected;
                set => _isSelected = value;
            }

            public IRSProxyItem Part
            {
                get => _part;
                set => _part = value;
            }
        }
    }
}
