/*
 * Wraps a PasswordBox with a bindable Password, a minimum-length warning and an optional on-screen
 * keyboard. Writing Password pushes the value into the inner box. Edits in the inner box flow back
 * to Password only once they reach MinLength; until then a localized warning is shown and the
 * bound value keeps its old content. On Loaded the input mode is resolved, either from an explicit
 * InputMode or from the application's preferred UI type, and Touch mode shows a button. That
 * button raises OpenKeyboard, and the keyboard writes its text back into the inner box, where the
 * same length check applies.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
    public partial class RSPasswordBox : UserControl
    {
        /// <summary>
        /// Defaults to 0, so no warning appears unless a minimum is set.
        /// </summary>
        public static readonly DependencyProperty MinLengthProperty = DependencyProperty.Register("MinLength", typeof(int), typeof(RSPasswordBox));
        public int MinLength
        {
            get { return (int)GetValue(MinLengthProperty); }
            set { SetValue(MinLengthProperty, value); }
        }

        public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register("Password", typeof(string), typeof(RSPasswordBox), new PropertyMetadata(PasswordChanged));
        /// <summary>
        /// Setting the inner box raises its own PasswordChanged event. The equality check in that
        /// handler stops the value from being written back to Password in a loop.
        /// </summary>
        private static void PasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as RSPasswordBox).passwordBox.Password = (d as RSPasswordBox).Password;
        }
        public string Password
        {
            get { return GetValue(PasswordProperty) as string; }
            set { SetValue(PasswordProperty, value); }
        }

        private void paswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // For example, with MinLength 8 and five characters typed, the warning shows the
            // format string filled in with 8, and Password keeps its previous value.
            if (passwordBox.Password.Length < MinLength)
            {
                warning.Text = String.Format(ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.GetLanguageString("WARNING_MIN_PASSWORD_LENGTH", true), MinLength);
                warning.Visibility = Visibility.Visible;
            }
            else
            {
                warning.Text = "";
                warning.Visibility = Visibility.Collapsed;
                if (Password != passwordBox.Password)
                {
                    Password = passwordBox.Password;
                }
                // Select(start, length) is not public on PasswordBox, so it is called through
                // reflection with (Length, 0) to place the caret after the last character with
                // nothing selected.
                passwordBox.GetType().GetMethod("Select", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).
                    Invoke(passwordBox, new object[] { passwordBox.Password.Length, 0 });
                passwordBox.Focus();
            }
            
        }

        private IEnvironment Environment
        {
            get
            {
                return ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current;
            }
        }

        private InputMode GetInputType()
        {
            // The two preference items are looked up by fixed ids and compared with the
            // application's preferred UI type.
            IRSProxyItem keyboardTypePreference = Environment.Model.GetItem(new Guid("6acb5a90-9df1-4cc3-9e1e-3cd508c986e5")); // Use keyboard instead of touch
            IRSProxyItem touchTypePreference = Environment.Model.GetItem(new Guid("afd97eed-1ea0-4048-bad2-a3e0cc6557dc")); // Use touch instead of keyboard
            // Declared dynamic, so the == comparisons below are resolved at run time against the
            // two preference items.
            dynamic preferedType = Environment.ApplicationState.PreferedUIType;
            InputMode keyboardChoice = InputMode.Unset;
            // An explicit InputMode always wins. If the preference matches neither item, the
            // result stays Unset.
            if (InputMode == InputMode.Unset)
            {
                if (preferedType == keyboardTypePreference)
                    keyboardChoice = InputMode.Keyboard;
                else if (preferedType == touchTypePreference)
                    keyboardChoice = InputMode.Touch;
            }
            else
                keyboardChoice = InputMode;

            return keyboardChoice;
        }


        public static readonly DependencyProperty InputModeProperty = DependencyProperty.Register("InputMode", typeof(InputMode), typeof(RSPasswordBox), new PropertyMetadata(InputMode.Unset, InputModeChanged));
        public InputMode InputMode
        {
            get { return (InputMode)GetValue(InputModeProperty); }
            set { SetValue(InputModeProperty, value); }
        }
        /// <summary>
        /// Only Touch shows the touch button; Keyboard and Unset both collapse it.
        /// </summary>
        private static void InputModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            RSPasswordBox sender = (d as RSPasswordBox);
            if ((InputMode)e.NewValue == InputMode.Touch)
            {
                sender.TouchButton.Visibility = Visibility.Visible;
            }
            else
            {
                sender.TouchButton.Visibility = Visibility.Collapsed;
            }
        }
        public static readonly RoutedEvent OpenKeyboardEvent = EventManager.RegisterRoutedEvent("OpenKeyboard", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RSPasswordBox));
        /// <summary>
        /// Keyboard edits go straight into the inner box, so they pass through the same
        /// minimum-length check as typed input.
        /// </summary>
        private void OpenKeyboard()
        {
            this.RaiseEvent(new OpenKeyboardEventArgs(OpenKeyboardEvent, this)
            {
                Popup = false,
                KeyboardType = KeyboardType.String,
                Text = passwordBox.Password,
                TextChanged = text => { passwordBox.Password = text; }
            });
        }


        public RSPasswordBox()
        {
            InitializeComponent();

        }


        private void RSPasswordBox_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateInputMode();
        }
        /// <summary>
        /// Writing the resolved mode back into InputMode means later GetInputType calls return it
        /// directly and no longer re-read the preference.
        /// </summary>
        private void UpdateInputMode()
        {
            InputMode = GetInputType();
        }

        /// <summary>
        /// The box is focused first. The keyboard opens only when the control is loaded, visible
        /// and the resolved mode is Touch.
        /// </summary>
        private void TouchButton_Click(object sender, RoutedEventArgs e)
        {
            passwordBox.Focus();
            if (IsLoaded && IsVisible)
            {
                if (GetInputType() == InputMode.Touch) OpenKeyboard();
            }
        }


    }
}
