/*
 * Code-behind for a touch text box that edits a named property of ParentItem through the MVVM
 * Light default Messenger. Setting ParentItem or PropertyName copies the current value into Text,
 * which is a notifying CLR property rather than a dependency property. Selecting the box
 * broadcasts TouchTextboxSelected so the previously selected box lets go, announces its item and
 * property, then listens for keyboard text and for the next selection. A deselected box listens
 * only for validation errors and turns red on a match.
 */
using System;
using System.ComponentModel;

using System.Windows.Controls;
using System.Windows.Markup;

using System.Reflection;
using System.Windows.Media;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using ALNEVIO.RSProduction.Utils;
using System.Windows.Input;

namespace ALNEVIO.RSProduction.Framework.UI.Controls.Touch
{
    public partial class RSTouchTextBox : UserControl, INotifyPropertyChanged
    {
        public RSTouchTextBox()
        {
            this.InitializeComponent();
        }
        public void Focus()
        {
            InternalFocus(0);
        }
        /// <summary>
        /// Each try waits 100 ms on a pool thread and then checks on the UI thread. At most ten
        /// tries run (tryNumber 0 to 9), about one second in all, after which nothing happens.
        /// ParentItem is registered with the default false, so a bool value here means it is still
        /// unset.
        /// </summary>
        private void InternalFocus(int tryNumber)
        {
            if (tryNumber < 10)
            {
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    System.Threading.Thread.Sleep(100);
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (ParentItem == null || ParentItem.GetType() == typeof(bool))
                        {
                            InternalFocus(tryNumber + 1);
                        }
                        else
                        {
                            Show_Keyboard(null, null);
                        }


                    }));
                });
            }
        }

        private void ValidationError(ValidationErrorMessage message)
        {
            // Item is compared by reference and PropertyName by string value, so only the box
            // showing that exact object and property turns red.
            if (message.Item == this.ParentItem && message.PropertyName == this.PropertyName)
            {
                this.theBorder.Background = new SolidColorBrush(new Color() { R = 228, G = 0, B = 0, A = 255 });
            }
        }

        private void Show_Keyboard(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Sent before this box registers its own handler, so boxes selected earlier react to
            // it while this one does not on its first selection.
            Messenger.Default.Send<TouchTextboxSelected>(new TouchTextboxSelected());


            // Tells receivers which item and property this box edits.
            Messenger.Default.Send<TouchTextboxMessage>(new TouchTextboxMessage(this.PropertyName, this.ParentItem));

            Messenger.Default.Register<TouchTextboxSelected>(this, (TouchTextboxSelected message) =>
            {
                // Unregister(this) drops every registration of this box, including the keyboard
                // text handler, so keyboard input stops once another box is selected; only the
                // validation listener is added back.
                Messenger.Default.Unregister(this);
                Messenger.Default.Register<ValidationErrorMessage>(this, ValidationError);

                this.theBorder.Background = new SolidColorBrush(new Color() { R = 228, G = 228, B = 228, A = 255 });
            });


            Messenger.Default.Register<KeyboardTextMessage>(this, (KeyboardTextMessage message) =>
            {
                this.Text = message.Text;
            });


            // Blue marks the active box; the handler above resets it to grey when another box is
            // selected.
            this.theBorder.Background = new SolidColorBrush(new Color() { R = 105, G = 201, B = 224, A = 255 });

        }



        #region public values
        /// <summary>
        /// The Text Value of the TouchTextBox, as long as the TouchTextBox is connected with a ItemParent and a Property, the Value of the Parent Property is shown in the TouchTextBox
        /// </summary>
        private string _text = null;
        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                NotifyPropertyChanged("Text");
            }
        }



        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// The item that holds the property shown in the TouchTextBox
        /// </summary>
        public object ParentItem
        {
            get { return GetValue(ParentItemProperty); }
            set { SetValue(ParentItemProperty, value); }
        }

        /// <summary>
        /// The Name of the Property in the ParentItem for databinding
        /// </summary>
        public string PropertyName
        {
            get { return (string)GetValue(PropertyNameProperty); }
            set { SetValue(PropertyNameProperty, value); }
        }

        #endregion region


        #region "Dependency Properties"

        public void InitText()
        {
            if (ParentItem != null && !string.IsNullOrEmpty(PropertyName))
            {
                var value = TypeHelper.GetProperty(ParentItem, PropertyName);
                // A null value leaves Text as it was.
                if (value != null)
                {
                    this.Text = value.ToString();
                }
            }
        }

        /// <summary>
        /// Identified the ParentItem Dependency Property
        /// </summary>
        public static readonly DependencyProperty ParentItemProperty = DependencyProperty.Register("ParentItem", typeof(object), typeof(RSTouchTextBox), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnFirstPropertyChanged)));


        /// <summary>
        /// Identified the PropertyName Dependency Property
        /// </summary>
        public static readonly DependencyProperty PropertyNameProperty = DependencyProperty.Register("PropertyName", typeof(string), typeof(RSTouchTextBox),
          new FrameworkPropertyMetadata("", new PropertyChangedCallback(OnFirstPropertyChanged)));

        /// <summary>
        /// Initialize the text it the dependency properties are set
        /// </summary>
        /// <param name="sender">Item that send the event</param>
        /// <param name="e">Additional event arguments</param>
        private static void OnFirstPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs for changes to either ParentItem or PropertyName; InitText waits until both are
            // usable.
            var theControl = sender as RSTouchTextBox;
            theControl.InitText();
        }
        #endregion

    }
}
