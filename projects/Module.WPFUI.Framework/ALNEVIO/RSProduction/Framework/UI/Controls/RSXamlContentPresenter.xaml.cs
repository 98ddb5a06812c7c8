/*
 * A WPF user control that shows XAML taken from a model item: setting RSID looks the item up in
 * the current environment's model, picks a XAML source string from it, and turns that string into
 * a control through XamlService. The result is stored in XamlContent, which raises PropertyChanged
 * so bindings pick up the new control. The source is chosen in this order: an XAMLSource member,
 * then the property named by PropertyName, then the first property whose value is an RSXAMLString.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
    /// <summary>
    /// Interaction logic for RSXamlContentPresenter.xaml
    /// </summary>
    public partial class RSXamlContentPresenter : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Plain backing field, not a dependency property, so the only change signal for bindings
        /// is the PropertyChanged raised by the setter.
        /// </summary>
        private object _xamlContent;
        public static readonly DependencyProperty RSIDProperty = DependencyProperty.Register(
            "RSID", typeof(Guid), typeof(RSXamlContentPresenter),
            new PropertyMetadata(RSID_Changed));
        /// <summary>
        /// PropertyName has no change callback, so changing it alone does not rebuild the content;
        /// it is only read when RSID changes.
        /// </summary>
        public static readonly DependencyProperty PropertyNameProperty = DependencyProperty.Register(
            "PropertyName", typeof(string), typeof(RSXamlContentPresenter),
            new PropertyMetadata(""));
        public RSXamlContentPresenter()
        {
            InitializeComponent();
        }

        public object XamlContent
        {
            get { return _xamlContent; }
            set 
            { 
                _xamlContent = value;
                NotifyPropertyChanged(nameof(XamlContent));
            }
        }

        public Guid RSID
        {
            get { return (Guid)GetValue(RSIDProperty); }
            set { SetValue(RSIDProperty, value); }
        }

        public string PropertyName
        {
            get { return (string)GetValue(PropertyNameProperty); }
            set { SetValue(PropertyNameProperty, value); }
        }

        /// <summary>
        /// Returns the wrapped Value as text only when the runtime type is exactly RSXAMLString;
        /// null values and any other type, subclasses included, give an empty string.
        /// </summary>
        static string GetXamlFromProperty(System.Reflection.PropertyInfo propertyInfo, dynamic rsItem)
        {
            { var val = propertyInfo.GetValue(rsItem);
                if (val != null && val.GetType() == typeof(DataRepositoryShared.RSXAMLString)) return val.Value.ToString();
                else return "";
            }
        }
        private static void RSID_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var env = Model.Environment.Current;
            var uc = d as RSXamlContentPresenter;
            // An empty Guid is treated as no item, and XamlContent keeps whatever it held before.
            if (uc != null && uc.RSID != null && uc.RSID != Guid.Empty)
            {
                var rsItem = env.Model.GetItem(uc.RSID);
                if (rsItem != null)
                {
                    string xamlSource = "";
                    // An XAMLSource member wins even when PropertyName is set.
                    if (ALNEVIO.RSProduction.Utils.TypeHelper.PropertyExist(rsItem, "XAMLSource"))
                    {
                        xamlSource = ((dynamic)rsItem).XAMLSource.Value.ToString();
                    }
                    else if (!string.IsNullOrEmpty(uc.PropertyName))
                    {
                        var propInfo = rsItem.GetType().GetProperty(uc.PropertyName);
                        if (propInfo != null) xamlSource = GetXamlFromProperty(propInfo, rsItem);
                    }
                    else
                    {
                        // Scans in GetProperties order and stops at the first non-empty result, so
                        // every property getter before the match is invoked.
                        foreach (System.Reflection.PropertyInfo propInfo in rsItem.GetType().GetProperties())
                        {
                            xamlSource = GetXamlFromProperty(propInfo, rsItem);
                            if (!string.IsNullOrEmpty(xamlSource)) break;
                        }
                    }
                    // If no XAML is found, the previous XamlContent is left in place rather than
                    // cleared.
                    if (!string.IsNullOrEmpty(xamlSource))
                    {
                        uc.XamlContent = Services.XamlService.CreateUserControl(xamlSource, true, "XamlContentPresenter " + rsItem.ID.ToString());
                    }

                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName = "")
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
