/*
 * Lets a user edit one localized string property of a proxy item, with one row per language. The
 * constructor reads the property and splits its stored text on '§' into segments of the form
 * code|text, then gives each language the text from its segment. Save joins the rows back into
 * that form, writes it to the item and raises its change notification. Both commands then close
 * the popup, and closing or disposing clears the rows.
 */
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using Library.DataProxy.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Framework.UI.Model;
using GalaSoft.MvvmLight.Command;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Utils;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class EditLocalizedStringViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds one row per language from the environment model, in the order the model returns
        /// them; the view edits each row's Value directly.
        /// </summary>
        public List<LocalizedStringItem> Items { get; set; }
        public GalaSoft.MvvmLight.Command.RelayCommand Close { get; set; }
        public GalaSoft.MvvmLight.Command.RelayCommand Save { get; set; }

        /// <summary>
        /// Is never assigned or read in this class.
        /// </summary>
        IRSProxyItem _currentReference;
        IRSProxyItem _item;
        RSReferenceInfo _referenceInfo;
        string Value = "";
        IUnityContainer _container;
        public EditLocalizedStringViewModel(IUnityContainer container, IRSProxyItem item, string propertyName) : base(container)
        {

            // The property is read by name, so any value that is not an RSLocalizedString,
            // including null, is swapped for a new empty instance below.
            var val = TypeHelper.GetProperty(item, propertyName);

            if(!(val is RSLocalizedString))
            {
                val = new RSLocalizedString();
            }
            
            _container = container;

            _item = item;

            Value = ((RSLocalizedString)val).Value;

            var Languages = container.Resolve<IEnvironment>().Model.GetItems(RSEntityTypes.RSLanguage, true);

            // A null stored value yields no segments, so every language is handled by the fallback
            // branch below.
            var ss = (Value != null ? Value.Split('§') : new string[0]);

            Items = new List<LocalizedStringItem>();
            foreach (var Language in Languages)
            {
                var addItem = new LocalizedStringItem();
                    addItem.Language = Language;

                // Takes the first segment that starts with the language code; for
                // "en|Hello§de|Hallo", code "de" finds "de|Hallo" and gets "Hallo".
                var sss = ss.Where(x => x.StartsWith(((dynamic)Language).Code)).FirstOrDefault();
                    if (sss != null)
                    {
                        var sssh = sss.Split('|');
                        if (sssh.Length > 1)
                        {
                            addItem.Value = sssh[1];
                        }
                    }
                    else if (Value == null || (!Value.Contains("§") && !Value.Contains("|")))
                    {
                        addItem.Value = Value;
                    }


                Items.Add(addItem);
            }

            Save = new RelayCommand(() =>
            {

                var v = new RSLocalizedString();
                // A row with a null Value still writes its code, for example "en|".
                v.Value = string.Join("§", Items.Select(x => ((dynamic)x.Language).Code + "|" + x.Value).ToList());
          

                TypeHelper.SetProperty(_item, propertyName, v);
                _item.RaisePropertyChanged(propertyName);

                CloseWindow();

            });

            Close = new RelayCommand(() =>
            {
                CloseWindow();
            });
        }

        private void CloseWindow()
        {
            // Without an attached popup service, neither the window is closed nor the view model
            // disposed.
            if (PopupService != null)
            {
                PopupService.CloseWindow();

                Dispose();
            }
        }


        protected override void PopupServiceAttached()
        {
            // Closing the window by other means also disposes the view model.
            PopupService.AfterCloseWindow = () =>
            {
                Dispose();
            };
            base.PopupServiceAttached();
        }


        protected override void Dispose(bool disposing)
        {
            Items.Clear();
            base.Dispose(disposing);
        }

      

        public class LocalizedStringItem
        {
            public IRSProxyItem Language { get; set; }
            public string Value { get; set; }
        }
    }
}
