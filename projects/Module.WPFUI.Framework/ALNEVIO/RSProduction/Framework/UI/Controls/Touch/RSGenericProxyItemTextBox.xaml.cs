/*
 * A touch text box that edits one property of a proxy item through a shared on-screen keyboard,
 * coordinated through MVVM Light messages. A tap deselects the other boxes, requests a keyboard of
 * the right type along with the current Text, and announces the selection. The box then listens
 * for typed text, writes it into the proxy item's Value, and raises Text changed. The next
 * Deselected message, sent by any box's tap, unregisters this box from all messages and restores
 * the grey background.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Reflection;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Practices.Unity;
using System.ComponentModel;
using ALNEVIO.RSProduction.Utils;

namespace ALNEVIO.RSProduction.Framework.UI.Controls.Touch
{
    public partial class RSGenericProxyItemTextBox : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The identifier is named ParentProperty, but it is registered as "ProxyItem", which is
        /// the name bindings use.
        /// </summary>
        public static readonly DependencyProperty ParentProperty =
            DependencyProperty.Register("ProxyItem", typeof(object), typeof(RSGenericProxyItemTextBox), new PropertyMetadata(null));
        public object ProxyItem
        {
            get { return GetValue(ParentProperty); }

            set { SetValue(ParentProperty, value); }
        }

        public static readonly DependencyProperty PropertyNameProperty = DependencyProperty.Register("PropertyName", typeof(string), typeof(RSGenericProxyItemTextBox), new PropertyMetadata(null));
        public string PropertyName
        {
            get { return (string)GetValue(PropertyNameProperty); }
            set { SetValue(PropertyNameProperty, value); }
        }

        public RSGenericProxyItemTextBox()
        {
            this.InitializeComponent();
        }

        void Show_Keyboard(object sender, MouseButtonEventArgs e)
        {
            // NOTE: the following sends the de-select message BEFORE any other controls are processed.
            // This allows all controls on the page to de-select before the new one is activated on focus
            Messenger.Default.Send<string>("Deselected");
            // Registering only after the send keeps this box from receiving its own Deselected
            // message. Unregister(this) drops every registration of this box, including the
            // keyboard-text handler below. So a second tap on the same box first tears down the
            // earlier handlers, then registers fresh ones instead of stacking them.
            Messenger.Default.Register<string>(this, (a) =>
            {
                if (a == "Deselected")
                {
                    Messenger.Default.Unregister(this);
                    theBorder.Background = new SolidColorBrush(Color.FromArgb(255, 228, 228, 228));
                }
            });

            var type = GetKeyboardType();
            var param = new KeyboardMessage(type, this.Text);
            Messenger.Default.Send<KeyboardMessage>(param);

            // Send out a Property Select message so combo boxes etc can update their displayed list for the target box
            Messenger.Default.Send<GenericProxyItemTextBoxSelectedMessage>(new GenericProxyItemTextBoxSelectedMessage{ProxyItem = ProxyItem, PropertyName = PropertyName});
            
            // While the box is selected, each keyboard text message replaces the proxy item's
            // Value. Text is then re-read through TypeHelper for display.
            Messenger.Default.Register<KeyboardTextMessage>(this, (a) =>
                {
                    SetProperty(a);
                    NotifyPropertyChanged("Text");
                });
            
            theBorder.Background = new SolidColorBrush(Color.FromArgb(255, 105, 201, 224));
            
        }

        private void SetProperty(KeyboardTextMessage param)
        {
            ((dynamic)ProxyItem).Value = param.Text;
        }

        /// <summary>
        /// Chooses the keyboard from the proxy item's PropertyType. Int32, double and float give
        /// "numeric", and string gives an empty type. Anything else, such as decimal or a null
        /// type, falls through to "numeric".
        /// </summary>
        public string GetKeyboardType()
        {
            var t = ((dynamic)ProxyItem).PropertyType as Type;

            if(t == typeof(Int32))
            {
                return "numeric";
            }
            if (t == typeof(double))
            {
                return "numeric";
            }
            if (t == typeof(float))
            {
                return "numeric";
            }
              if (t == typeof(string))
            {
                return "";
            }

            return "numeric";
            
        }
        /// <summary>
        /// Read-only. Returns an empty string when there is no proxy item, no property name, or the
        /// looked-up value is null; otherwise returns the value's ToString().
        /// </summary>
        public string Text
        {
            get
            {
                if (ProxyItem!=null && !string.IsNullOrEmpty(PropertyName))
                {
                    var value = TypeHelper.GetProperty(ProxyItem, PropertyName);
                    if (value!=null)
                    {
                        return value.ToString();
                    }
                }
                return "";
            }
        }



        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string info)
        {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }
    }
}
