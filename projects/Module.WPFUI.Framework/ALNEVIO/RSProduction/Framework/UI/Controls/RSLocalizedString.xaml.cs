/*
 * A WPF user control that edits a text holding one translation per language, stored packed as
 * entries joined by '§', each entry being a language code and its text joined by '|'.
 * LocalizedStringItems lazily builds one LocalizedStringItem per language, reading the packed text
 * from the DataContext property named by PropertyName, or from LanguageString when there is no
 * DataContext or PropertyName. Changing the DataContext, PropertyName, Value or LanguageString
 * drops that cached list and raises change notifications so bindings read it again. On lost focus,
 * SaveLanguageString copies the English text into untranslated items, folds every item back into
 * one RSLocalizedString, and writes it to LanguageString and to the bound property. Clicks raise
 * the bubbling Browse event, and Checked ignores reopening requests that come just after the popup
 * closed.
 */
using System.Windows.Controls;
using Library.DataProxy.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using System.Windows;
using DataRepositoryShared;
using System.Collections.Generic;
using Telerik.Windows.Controls;
using System.Windows.Input;
using System.Linq;
using System;
using System.Windows.Media;
using ALNEVIO.RSProduction.Framework.UI;
using ALNEVIO.RSProduction.Utils;
using System.ComponentModel;
using Environment = ALNEVIO.RSProduction.Framework.UI.Model.Environment;

namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
    public partial class RSLocalizedString : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised by both click handlers with an EditEventArgs that carries the DataContext item
        /// and PropertyName, so a parent element up the tree can handle browsing.
        /// </summary>
        public static readonly RoutedEvent BrowseEvent = EventManager.RegisterRoutedEvent(
                                                              "Browse",
                                                              RoutingStrategy.Bubble,
                                                              typeof(RoutedEventHandler),
                                                              typeof(RSLocalizedString));

        /// <summary>
        /// PropertyName, Value and LanguageString all share RecalculateGui, so any change to one of
        /// them clears the cached items.
        /// </summary>
        public static readonly DependencyProperty PropertyNameProperty = DependencyProperty.Register(
                                                    "PropertyName", typeof(string), typeof(RSLocalizedString), new PropertyMetadata(new PropertyChangedCallback(RecalculateGui)));

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
                                                    "Value", typeof(string), typeof(RSLocalizedString), new PropertyMetadata(new PropertyChangedCallback(RecalculateGui)));

        public static readonly DependencyProperty LanguageStringProperty = DependencyProperty.Register(
                                                    "LanguageString", typeof(string), typeof(RSLocalizedString), new PropertyMetadata(new PropertyChangedCallback(RecalculateGui)));

        /// <summary>
        /// The default draws only a 1-unit bottom border.
        /// </summary>
        public static readonly DependencyProperty InputBorderProperty = DependencyProperty.Register(
                                            "InputBorder", typeof(Thickness), typeof(RSLocalizedString), new PropertyMetadata(new Thickness(0, 0, 0, 1)));

        public static readonly DependencyProperty InputBorderBrushProperty = DependencyProperty.Register(
                                                    "InputBorderBrush", typeof(Brush), typeof(RSLocalizedString), new PropertyMetadata(new SolidColorBrush(Colors.LightGray)));

        public static readonly DependencyProperty HintTextProperty = DependencyProperty.Register(
                                                    "HintText", typeof(string), typeof(RSLocalizedString), new PropertyMetadata(null));

        private bool isChecked;

        /// <summary>
        /// Static, so the language-count result is shared by every instance of the control. The
        /// flag is set only after a successful query, so a query that throws is retried on the next
        /// read.
        /// </summary>
        private static bool moreThanOneLanguageCalculated = false;

        private static bool moreThanOneLanguage = false;

        /// <summary>
        /// Cache behind LocalizedStringItems. Null means the list is rebuilt on its next read.
        /// </summary>
        private List<LocalizedStringItem> items = null;

        /// <summary>
        /// Read by Checked to drop a reopen request within 500 ms of Popup_Closed.
        /// </summary>
        private DateTime popupClosedTime = DateTime.Now;


        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public RSLocalizedString()
        {
            this.InitializeComponent();

            this.DataContextChanged += new DependencyPropertyChangedEventHandler(RSLocalizedString_DataContextChanged);
        }

        /// <summary>
        /// Clearing the cache before notifying makes bound readers rebuild the list from the
        /// current source. MoreThanOneLanguage is notified only while it is not yet calculated,
        /// because a calculated value never changes.
        /// </summary>
        void RSLocalizedString_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            items = null;

            if (!moreThanOneLanguageCalculated)
                NotifyPropertyChanged("MoreThanOneLanguage");

            NotifyPropertyChanged("LocalizedStringItems");
            NotifyPropertyChanged("SelectedItem");
            
        }

        /// <summary>
        /// The cast assumes d is this control, which holds because the properties are registered
        /// with this owner type.
        /// </summary>
        private static void RecalculateGui(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as RSLocalizedString).RSLocalizedString_DataContextChanged(d, e);
        }

        public Thickness InputBorder
        {
            get { return (Thickness)GetValue(InputBorderProperty); }
            set { SetValue(InputBorderProperty, value); }
        }

        public Brush InputBorderBrush
        {
            get { return (Brush)GetValue(InputBorderBrushProperty); }
            set { SetValue(InputBorderBrushProperty, value); }
        }

        public string HintText
        {
            get { return (string)GetValue(HintTextProperty); }
            set { SetValue(HintTextProperty, value); }
        }

        public string LanguageString
        {
            get { return (string)GetValue(LanguageStringProperty); }
            set { SetValue(LanguageStringProperty, value); }
        }

        public string PropertyName
        {
            get
            {
                return (string)GetValue(PropertyNameProperty);
            }
            set
            {
                SetValue(PropertyNameProperty, value);
            }
        }

        public string Value
        {
            get
            {
                return (string)GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }


        public bool MoreThanOneLanguage
        {
            get
            {
                if (!moreThanOneLanguageCalculated)
                {
                    try
                    {
                        // More than one language item means there is a choice to offer. On an
                        // exception the flag stays false and moreThanOneLanguage keeps its last
                        // value.
                        moreThanOneLanguage = Environment.Current.Model.GetItems(RSEntityTypes.RSLanguage, true).Count > 1;

                        moreThanOneLanguageCalculated = true;
                    }
                    catch
                    {

                    }
                }

                return moreThanOneLanguage;

            }
        }

        /// <summary>
        /// Returns the item whose language code equals the environment's current language code, or
        /// null if none matches. The setter discards assignments.
        /// </summary>
        public object SelectedItem
        {
            get
            {
                string language = Environment.Current.LanguageCode;

                return LocalizedStringItems.FirstOrDefault(x => x.Language.Code.ToString() == language);
            }
            set
            {

            }
        }

        /// <summary>
        /// Fetched by a fixed id on every read. Any exception yields null.
        /// </summary>
        private static object English
        {
            get
            {
                try
                {
                    return Environment.Current.Model.GetItem(new Guid("77103a82-13ac-44b6-bdd7-3f2877d779a2"));
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Example: the packed text "de-DE|Hallo§en-EN|Hello" splits into "de-DE|Hallo" and
        /// "en-EN|Hello". For code "de-DE" the first entry starting with that code is
        /// "de-DE|Hallo", and its second '|' part "Hallo" becomes that item's text.
        /// </summary>
        public List<LocalizedStringItem> LocalizedStringItems
        {
            get
            {
                if (items == null)
                {
                    items = new List<LocalizedStringItem>();
                    try
                    {
                        // The items follow the Caption order. Languages with a null or empty Code
                        // are skipped below.
                        List<IRSProxyItem> languages = Environment.Current.Model.GetItems(RSEntityTypes.RSLanguage, true).OrderBy(x => x.Caption).ToList();

                        string value = "";
                        string[] arrValues = new string[0];
                        // A bound property takes precedence over LanguageString. A property value
                        // that is not an RSLocalizedString is treated as a new empty one. A null
                        // text leaves an empty entry array.
                        if (DataContext != null && PropertyName != null)
                        {
                            object obj = DataContext.GetProperty(PropertyName);
                            if (!(obj is Library.DataProxy.Model.RSLocalizedString))
                                obj = new Library.DataProxy.Model.RSLocalizedString();
                            value = ((Library.DataProxy.Model.RSLocalizedString)obj).Value;
                            arrValues = value?.Split('§') ?? new string[0];
                        }
                        else
                        {
                            value = LanguageString;
                            arrValues = LanguageString?.Split('§') ?? new string[0];
                        }
                        if (value == null)
                            value = "";

                        foreach (IRSProxyItem language in languages.Where(x => !String.IsNullOrEmpty(((dynamic)x).Code)))
                        {
                            LocalizedStringItem item = null;
                            // This is a prefix match, so the first entry that begins with the code
                            // is taken.
                            string s = arrValues.FirstOrDefault(x => x.StartsWith(((dynamic)language).Code));
                            if (s != null)
                            {
                                var splitted = s.Split('|');
                                // Only the item whose language equals English gets
                                // DefaultLanguageChanged as its change callback. An entry with no
                                // '|' gives an empty text.
                                item = new LocalizedStringItem(splitted.Length > 1 ? splitted[1] : "", language, language == English ? DefaultLanguageChanged : null);
                            }
                            else
                            {
                                // With no entry for this language, a value containing '|' or '§'
                                // is taken as packed and the en-EN text is used, or "" without
                                // one. Any other value is a plain string and is shown for every
                                // language.
                                if (value.Contains('|') || value.Contains('§'))
                                    item = new LocalizedStringItem(GetEnglishTranslation(arrValues), language);
                                else
                                    item = new LocalizedStringItem(value, language);
                            }

                            items.Add(item);
                        }

                    }
                    catch (Exception ex)
                    {
                        // The cache is not reset after an error, so the items added before the
                        // failure stay cached until the next reset.
                        Environment.Current.Log.Error("ERROR: Unable to parse data in RSLocalizedString", ex, "LocalizedStringItems");

                    }
                }

                return items;
            }
        }

        /// <summary>
        /// When the English text changes, every other item still showing the old English text takes
        /// the new one. Items edited to their own text keep it. Example: English changes from
        /// "Hello" to "Hi", so a German "Hello" becomes "Hi" while "Hallo" is left unchanged.
        /// </summary>
        private void DefaultLanguageChanged(LocalizedStringItem item, string oldValue)
        {
            foreach (LocalizedStringItem i in this.LocalizedStringItems) if (i != item) if (i.Value == oldValue) i.Value = item.Value;
        }

        /// <summary>
        /// Takes the first entry beginning with "en-EN" and returns its text after the first '|'.
        /// It returns "" when there is no such entry or the entry has no '|'.
        /// </summary>
        private string GetEnglishTranslation(string[] splittedValues)
        {
            string english = splittedValues.Where(x => x.StartsWith("en-EN")).FirstOrDefault();
            if (english != null)
            {
                string[] splitted = english.Split('|');
                if (splitted.Count() > 1)
                    return splitted[1];
            }
            return "";
        }

        /// <summary>
        /// A DataContext that is not an IRSProxyItem makes this cast throw. A null DataContext
        /// passes through as a null Item.
        /// </summary>
        private void txtContent_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var item = (IRSProxyItem)this.DataContext;
            
            RaiseEvent(new EditEventArgs(BrowseEvent, this) { Item = item, PropertyName = PropertyName });
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            var item = (IRSProxyItem)this.DataContext;
            RaiseEvent(new EditEventArgs(BrowseEvent, this) { Item = item, PropertyName = PropertyName });
        }

        /// <summary>
        /// Starts from the stored value when a DataContext and PropertyName are set, otherwise from
        /// an empty RSLocalizedString.
        /// </summary>
        public void SaveLanguageString()
        {
            Library.DataProxy.Model.RSLocalizedString rsText = new Library.DataProxy.Model.RSLocalizedString("");
            if (DataContext != null && !String.IsNullOrEmpty(PropertyName))
            {
                rsText = DataContext.GetProperty(PropertyName) as Library.DataProxy.Model.RSLocalizedString ?? new Library.DataProxy.Model.RSLocalizedString("");
            }
            
            // The English item's current text, or null when no item's language matches English.
            string value = LocalizedStringItems.FirstOrDefault(x => x.Language == English)?.Value;
            // The English text as it was stored before this save, used to spot items that were
            // never translated.
            string english = rsText.GetStringForLanguageNoFallback("en-EN");

            

            foreach (var item in LocalizedStringItems)
            {
                if (item.Language != English)
                {
                    // Example: the stored English is "Hello", German is "Hello" and English was
                    // edited to "Hi". German counts as untranslated here and becomes "Hi". Empty
                    // items take the English text as well.
                    if (item.Value == String.Empty || item.Value == english)
                    {
                        item.Value = value;

                    }
                }
            }

            foreach (var item in LocalizedStringItems)
            {
                // Each item's code and text are folded into the running value one after another.
                rsText = Library.DataProxy.Model.RSLocalizedString.GetUpdatedTranslation(rsText, item.Language.Code, item.Value);
            }

            // LanguageString is written only when it already holds a value. Setting it runs
            // RecalculateGui, which clears the items cache.
            if (LanguageString != null)
            {
                LanguageString = rsText.Value;
            }
            if (DataContext != null && !String.IsNullOrEmpty(PropertyName))
            {
                DataContext.SetProperty(PropertyName, rsText);
            }

        }

        /// <summary>
        /// Every loss of focus saves, including when focus moves between this control's own
        /// children.
        /// </summary>
        private void rsLocalizedString_LostFocus(object sender, RoutedEventArgs e)
        {
            SaveLanguageString();
        }

        public bool Checked
        {
            get
            {
                return isChecked;
            }
            // A false value is always applied. A true value arriving within 500 ms of the popup
            // closing is dropped, so Checked stays false.
            set
            {
                if (isChecked != value)
                {
                    if (!((DateTime.Now - popupClosedTime).TotalMilliseconds < 500 && value))
                    {
                        isChecked = value;
                        NotifyPropertyChanged("Checked");
                    }
                }
            }
        }

        private void Popup_Closed(object sender, EventArgs e)
        {
            popupClosedTime = DateTime.Now;
        }


        /// <summary>
        /// Holds one language's editable text. The optional callback receives the item and its
        /// previous text.
        /// </summary>
        public class LocalizedStringItem : INotifyPropertyChanged
        {
            private string value;

            private Action<LocalizedStringItem, string> valueChanged;

            public LocalizedStringItem(string value, IRSProxyItem language, Action<LocalizedStringItem, string> valueChanged = null)
            {
                this.value = value;

                this.Language = language;

                this.valueChanged = valueChanged;
            }

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Declared dynamic so Code can be read without a cast, both when parsing and when
            /// saving.
            /// </summary>
            public dynamic Language
            {
                get;
                set;
            }

            public string Value
            {
                get
                {
                    return this.value;
                }
                set
                {
                    // PropertyChanged and the callback fire only on a real change, and the
                    // callback runs after the notification.
                    if (this.value != value)
                    {
                        string oldValue = this.value;
                        this.value = value;

                        NotifyPropertyChanged("Value");
                        if (valueChanged != null) valueChanged(this, oldValue);
                    }
                }
            }


            protected void NotifyPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }
    }
}
