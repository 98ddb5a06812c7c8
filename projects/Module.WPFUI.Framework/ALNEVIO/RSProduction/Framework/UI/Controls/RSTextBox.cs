/*
 * Extends the standard WPF text box with hint-text styling properties, select-all on focus,
 * per-keystroke numeric filtering, and a touch-keyboard request. Keystrokes are filtered in
 * OnPreviewTextInput according to KeyboardType before the base class inserts them. In touch mode,
 * each selection change while the control is loaded and visible raises the bubbling OpenKeyboard
 * routed event. A handler up the element tree can write the edited text back through the callback
 * carried in the event arguments. Touch mode comes from the InputMode property, or from the
 * application's preferred UI type when InputMode is Unset.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
    [TemplatePart(Name = "PART_RSTextBox", Type = typeof(ContentPresenter))]
    public class RSTextBox : TextBox
    {
        public static readonly RoutedEvent OpenKeyboardEvent = EventManager.RegisterRoutedEvent("OpenKeyboard", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RSTextBox));

        /// <summary>
        /// Shared by every instance so the default-style override runs once per process;
        /// OverrideMetadata throws if called a second time for the same type.
        /// </summary>
        static bool defaultStyleSet = false;
        public RSTextBox()
        {
            if (!defaultStyleSet)
            {
                FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RSTextBox), new FrameworkPropertyMetadata(typeof(RSTextBox)));
                defaultStyleSet = true;
            }
        }
        public FontFamily HintTextFontFamily
        {
            get { return (FontFamily)GetValue(HintTextFontFamilyProperty); }
            set { SetValue(HintTextFontFamilyProperty, value); }
        }
        public static readonly DependencyProperty HintTextFontFamilyProperty =
                DependencyProperty.Register("HintTextFontFamily", typeof(FontFamily), typeof(RSTextBox), new PropertyMetadata(null));

        public FontStyle HintTextFontStyle
        {
            get { return (FontStyle)GetValue(HintTextFontStyleProperty); }
            set { SetValue(HintTextFontStyleProperty, value); }
        }
        public static readonly DependencyProperty HintTextFontStyleProperty =
                DependencyProperty.Register("HintTextFontStyle", typeof(FontStyle), typeof(RSTextBox), new PropertyMetadata(null));

        public Brush HintTextBrush
        {
            get { return (Brush)GetValue(HintTextBrushProperty); }
            set { SetValue(HintTextBrushProperty, value); }
        }
        /// <summary>
        /// The default is a single opaque light-gray brush (RGB 211,211,211), shared by every
        /// instance that does not set its own.
        /// </summary>
        public static readonly DependencyProperty HintTextBrushProperty =
                DependencyProperty.Register("HintTextBrush", typeof(Brush), typeof(RSTextBox), new PropertyMetadata(new SolidColorBrush() { Color = Color.FromArgb(255, 211, 211, 211) }));

        public string HintText
        {
            get { return (string)GetValue(HintTextProperty); }
            set { SetValue(HintTextProperty, value); }
        }
        public static readonly DependencyProperty HintTextProperty =
                DependencyProperty.Register("HintText", typeof(string), typeof(RSTextBox), new PropertyMetadata(null));

        public bool SelectAllOnFocus
        {
            get { return (bool)GetValue(SelectAllOnFocusProperty); }
            set { SetValue(SelectAllOnFocusProperty, value); }
        }
        public static readonly DependencyProperty SelectAllOnFocusProperty =
            DependencyProperty.Register("SelectAllOnFocus", typeof(bool), typeof(RSTextBox), new PropertyMetadata(false));

        public KeyboardType KeyboardType
        {
            get { return (KeyboardType)GetValue(KeyboardTypeProperty); }
            set { SetValue(KeyboardTypeProperty, value); }
        }
        public static readonly DependencyProperty KeyboardTypeProperty =
            DependencyProperty.Register("KeyboardType", typeof(KeyboardType), typeof(RSTextBox), new PropertyMetadata(KeyboardType.String));

        public InputMode InputMode
        {
            get { return (InputMode)GetValue(InputTypeProperty); }
            set { SetValue(InputTypeProperty, value); }
        }
        /// <summary>
        /// Registered under the name "InputType", while the CLR wrapper is named InputMode.
        /// </summary>
        public static readonly DependencyProperty InputTypeProperty =
            DependencyProperty.Register("InputType", typeof(InputMode), typeof(RSTextBox), new PropertyMetadata(InputMode.Unset));


        /// <summary>
        /// Tests the current text with the new input appended, in the current culture, and marks
        /// the event handled to reject the keystroke when the result does not parse. For example,
        /// with Text "12", typing "a" gives "12a", which fails to parse and is blocked, while
        /// typing "5" gives "125" and passes.
        /// </summary>
        protected override void OnPreviewTextInput(System.Windows.Input.TextCompositionEventArgs e)
        {
            double d;
            long l;
            bool invalid = false;

            if (KeyboardType == KeyboardType.UDouble)
                if (!double.TryParse(Text + e.Text, out d))
                    invalid = true;

            // The signed types also accept a lone negative sign as the first character, which
            // would not parse by itself. With empty Text, "-" is allowed, but "5" followed by "-"
            // is rejected.
            if (KeyboardType == KeyboardType.Double)
                if (!double.TryParse(Text + e.Text, out d))
                    if (e.Text != CultureInfo.CurrentCulture.NumberFormat.NegativeSign || Text.Length != 0)
                        invalid = true;

            if (KeyboardType == KeyboardType.ULong)
                if (!Int64.TryParse(Text + e.Text, out l))
                    invalid = true;

            if (KeyboardType == KeyboardType.Long)
                if (!Int64.TryParse(Text + e.Text, out l))
                    if (e.Text != CultureInfo.CurrentCulture.NumberFormat.NegativeSign || Text.Length != 0)
                        invalid = true;

            if (invalid)
                e.Handled = true;

            base.OnPreviewTextInput(e);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
        }

        /// <summary>
        /// Caret moves also raise selection changes, so in touch mode the keyboard request is
        /// raised again on each such change. The IsLoaded and IsVisible guard keeps it from firing
        /// during load or while hidden.
        /// </summary>
        protected override void OnSelectionChanged(RoutedEventArgs e)
        {
            if (IsLoaded && IsVisible)
                if (GetInputType() == InputMode.Touch) 
                    OpenKeyboard();

            base.OnSelectionChanged(e);
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            if (SelectAllOnFocus)
                this.SelectAll();

            base.OnGotKeyboardFocus(e);
        }

        /// <summary>
        /// Mouse capture is handled as well as keyboard focus, so that entering the box by clicking
        /// also selects all of its text.
        /// </summary>
        protected override void OnGotMouseCapture(MouseEventArgs e)
        {
            if (SelectAllOnFocus)
                this.SelectAll();

            base.OnGotMouseCapture(e);
        }

        Model.IEnvironment _environment { get { return Model.Environment.Current; } }

        /// <summary>
        /// An explicitly set InputMode always wins. Otherwise the preferred UI type is compared
        /// with two items fetched by fixed ids: the first match gives Keyboard, the second gives
        /// Touch, and no match leaves Unset, which never opens the keyboard.
        /// </summary>
        InputMode GetInputType()
        {
            IRSProxyItem UIProxyID = _environment.Model.GetItem(new Guid("6acb5a90-9df1-4cc3-9e1e-3cd508c986e5"));
            IRSProxyItem UITouchProxyID = _environment.Model.GetItem(new Guid("afd97eed-1ea0-4048-bad2-a3e0cc6557dc"));

            // Declared dynamic, so the equality checks below are bound at run time against the
            // actual type of the stored value.
            dynamic type = _environment.ApplicationState.PreferedUIType;

            InputMode inputType = InputMode.Unset;
            if (InputMode == InputMode.Unset)
            {
                if (type == UIProxyID)
                    inputType = InputMode.Keyboard;
                else
                    if (type == UITouchProxyID)
                    inputType = InputMode.Touch;
            }
            else
            {
                inputType = InputMode;
            }

            return inputType;
        }

        void OpenKeyboard()
        {
            // Popup is false and the current text and KeyboardType are passed along. The callback
            // replaces Text and puts the caret at the end; a null text would throw at text.Length.
            RaiseEvent(new OpenKeyboardEventArgs(OpenKeyboardEvent, this)
            {
                Popup = false,
                KeyboardType = KeyboardType,
                Text = Text,
                TextChanged = (text) =>
                {
                    Text = text;
                    CaretIndex = text.Length;
                }

            });
        }
    }
}
