/*
 * Wraps an item and its choices as editable rows, each with a localized name. Setting a row's Name
 * passes it to the NameChanged callback, so the owner can react to edits. The collection sets Name
 * through the property after the callback is stored, so the callback already runs during
 * construction. The single value copies the item's name text into its own instance without going
 * through the setter, so its callback and change notification do not fire.
 */
using System;
using System.Collections.ObjectModel;
using Library.DataProxy.Model;
using ALNEVIO.RSProduction.Framework.Model;
using System.Windows;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class MultiValueChoiceCollection : PropertyChangedBase
    {
        /// <summary>
        /// A plain auto property, so changing it after construction raises no change notification.
        /// </summary>
        public Visibility ExpandedVisibility { get; set; } = Visibility.Collapsed;
        RSLocalizedString name = new RSLocalizedString();

        public MultiValueChoiceCollection (object item, ObservableCollection<MultiValueChoiceValue> choices, Action<MultiValueChoiceCollection, RSLocalizedString> nameChanged, bool isNew = false, Visibility expanded = Visibility.Collapsed)
        {
            Item = item;
            Choices = choices;
            IsNew = isNew;
            ExpandedVisibility = expanded;
            NameChanged = nameChanged;

            // Reads Item.Name.Value at run time through dynamic dispatch; an item without that
            // member throws a runtime binder error. A null Item short-circuits to null.
            Name = ((dynamic)Item)?.Name.Value.ToString();
        }

        public object Item { get; set; }
        public ObservableCollection<MultiValueChoiceValue> Choices { get; set; }
        public bool IsNew { get; set; }
        public Action<MultiValueChoiceCollection, RSLocalizedString> NameChanged { get; set; }

        public RSLocalizedString Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                // This setter raises no property change notification, unlike the one in
                // MultiValueChoiceValue.
                NameChanged?.Invoke(this, value);
            }
        }
    }

    public class MultiValueChoiceValue : PropertyChangedBase
    {
        RSLocalizedString name = new RSLocalizedString();
        public MultiValueChoiceValue(object item, Action<MultiValueChoiceValue, RSLocalizedString> nameChanged, bool isNew = false)
        {
            Item = item;
            IsNew = isNew;
            NameChanged = nameChanged;

            // Writes into the existing name instance, so NameChanged is not invoked here.
            Name.Value = ((dynamic)item).Name.Value;
        }

        public object Item { get; set; }
        public bool IsNew { get; set; }
        public Action<MultiValueChoiceValue, RSLocalizedString> NameChanged { get; set; }

        public RSLocalizedString Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                // The callback runs before the binding is told that Name changed.
                NameChanged?.Invoke(this, value);
                NotifyPropertyChanged("Name");
            }
        }
    }
}
