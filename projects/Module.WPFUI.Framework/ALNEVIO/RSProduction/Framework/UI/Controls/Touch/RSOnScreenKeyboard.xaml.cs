/*
 * Builds an on-screen touch keyboard inside a WPF control and turns its button presses into edits
 * of one shared text string. A change of KeyboardType or KeyboardLanguage, or a KeyboardMessage
 * received through the MVVM Light messenger that sets the type, is routed to GenerateLayout.
 * GenerateLayout asks one of the Create methods to fill the nested Keyboard model with rows of
 * KeyboardKey entries, then renders each row as a horizontal strip of RadButtons in
 * KeyboardContainer. Each press goes through keyboard_Click, which maps the button back to its
 * key, applies the letter or command to KeyboardText and sends the result as a
 * KeyboardTextMessage. The Keyboard model owns the Shift and CapsLock states and rewrites key
 * captions and values when they change, so keys must be linked to their buttons for those changes
 * to show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight.Messaging;
using ALNEVIO.RSProduction.Framework.UI.Services;
using ALNEVIO.RSProduction.Framework.UI.UIHelpers;
using Telerik.Windows.Controls;

namespace ALNEVIO.RSProduction.Framework.UI.Controls.Touch
{
    public partial class RSOnScreenKeyboard
    {
        /// <summary>
        /// Read only while GenerateLayout builds buttons: when true, the Save key is left out of
        /// its row. Nothing in this class listens for changes to it, so a new value shows only
        /// after the next rebuild.
        /// </summary>
        public static readonly DependencyProperty DisableSaveButtonProperty =
            DependencyProperty.Register("DisableSaveButton", typeof(bool), typeof(RSOnScreenKeyboard), new PropertyMetadata(null));

        /// <summary>
        /// The text being edited; keyboard_Click appends to it or trims it, and sends its value
        /// after every press. It starts as null, which string concatenation treats as empty, so a
        /// first press of "5" yields "5".
        /// </summary>
        public static readonly DependencyProperty KeyboardTextProperty =
            DependencyProperty.Register("KeyboardText", typeof(string), typeof(RSOnScreenKeyboard), new PropertyMetadata(null));

        /// <summary>
        /// Selects the layout in GenerateLayout, compared in lower case, so "Numeric" and "numeric"
        /// both give the integer keypad with Save. It is also checked on every letter press to
        /// apply the single-comma rule of "numericdouble".
        /// </summary>
        public static readonly DependencyProperty KeyboardTypeProperty =
            DependencyProperty.Register("KeyboardType", typeof(string), typeof(RSOnScreenKeyboard), new PropertyMetadata(null));

        /// <summary>
        /// Consulted only when KeyboardType is "text": "en-us" and "en-en" give the English layout,
        /// and every other value, null included, gives the Swedish one.
        /// </summary>
        public static readonly DependencyProperty KeyboardLanguageProperty =
            DependencyProperty.Register("KeyboardLanguage", typeof(string), typeof(RSOnScreenKeyboard), new PropertyMetadata(null));

        #region Private fields

        /// <summary>
        /// Model of the current layout and its Shift and CapsLock state. Each Create method
        /// replaces it and GenerateLayout clears it first, so it stays null when the type is null
        /// or unknown, and the container is then left empty.
        /// </summary>
        private Keyboard keyboard;

        #endregion

        #region Constructor

        public RSOnScreenKeyboard()
        {
            InitializeComponent();
            // Both properties are routed to the same handler, so changing either the type or the
            // language rebuilds the whole layout.
            UIHelpers.DependencyPropertyHelper.RegisterForNotification("KeyboardType", this, KeyboardTypeChanged);
            UIHelpers.DependencyPropertyHelper.RegisterForNotification("KeyboardLanguage", this, KeyboardTypeChanged);
            // Loaded and Unloaded work as a pair that detaches and reattaches the button handlers
            // and the messenger registration, so the control can leave the visual tree and enter
            // it again.
            this.Unloaded += RSOnScreenKeyboard_Unloaded;
            this.Loaded += RSOnScreenKeyboard_Loaded;

            // Lets other parts of the program push a new text and keyboard type together, without
            // a binding to this control.
            Messenger.Default.Register<KeyboardMessage>(this, OnKeyboardMessage);
        }

        void OnKeyboardMessage(KeyboardMessage message)
        {
            KeyboardText = message.Text;
            // Assigning the type goes through the change registration made in the constructor, so
            // a new type rebuilds the buttons while the text just set is kept.
            KeyboardType = message.KeyboardType;
        }

        void RSOnScreenKeyboard_Unloaded(object sender, RoutedEventArgs e)
        {
            if (keyboard != null)
            {
                // Buttons can contain null entries for keys without a button, such as a Save key
                // hidden by DisableSaveButton, hence the check below.
                foreach (var item in keyboard.Buttons)
                {
                    if (item != null)
                        item.Click -= keyboard_Click;
                }
            }
            // Stops receiving KeyboardMessage while the control is out of the tree; Loaded
            // registers it again.
            Messenger.Default.Unregister(this);
            // The handler removes itself and Loaded adds it back, so it runs once for each unload.
            this.Unloaded -= RSOnScreenKeyboard_Unloaded;
        }

        void RSOnScreenKeyboard_Loaded(object sender, RoutedEventArgs e)
        {
            if (keyboard != null)
            {
                foreach (var item in keyboard.Buttons)
                {
                    if (item != null)
                    {
                        // Removing before adding keeps exactly one subscription per button.
                        // GenerateLayout already attached keyboard_Click to the buttons it
                        // created, and adding again without the removal would run the handler
                        // twice per press, appending each letter twice.
                        item.Click -= keyboard_Click;
                        item.Click += keyboard_Click;
                    }
                }
            }
            // Unregistering first drops the constructor's registration, so the control holds a
            // single registration whether or not Unloaded ran before.
            Messenger.Default.Unregister(this);
            Messenger.Default.Register<KeyboardMessage>(this, OnKeyboardMessage);
            // Same remove-then-add pattern, so the Unloaded handler stays attached once however
            // many times the control loads.
            this.Unloaded -= RSOnScreenKeyboard_Unloaded;
            this.Unloaded += RSOnScreenKeyboard_Unloaded;
        }

        #endregion

        #region Keyboard Caps/NonCaps Creation

        /// <summary>
        /// Swedish text layout of five rows, the last holding the Caps Lock, Shift, Space and Save
        /// command keys. Letters are written in upper case, and the Shift that the Keyboard
        /// constructor sets keeps them so until the first letter is typed.
        /// </summary>
        public void CreateSwedishKeyboard()
        {
            //Create the layout
            var Layout = new List<List<KeyboardKey>>();
            //First Row
            Layout.Add(new List<KeyboardKey>() {
                new KeyboardKey("1"     , "1"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("2"     , "2"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("3"     , "3"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("4"     , "4"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("5"     , "5"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("6"     , "6"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("7"     , "7"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("8"     , "8"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("9"     , "9"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("0"     , "0"      , KeyboardKeyType.Letter) , 
			    new KeyboardKey("Bakåt" , "Erase"  , KeyboardKeyType.Command) });
            //Second Row
            Layout.Add(new List<KeyboardKey>() {
                new KeyboardKey("Q"     , "Q"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("W"     , "W"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("E"     , "E"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("R"     , "R"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("T"     , "T"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("Y"     , "Y"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("U"     , "U"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("I"     , "I"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("O"     , "O"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("P"     , "P"      , KeyboardKeyType.Letter) , 
			    new KeyboardKey("Å"     , "Å"      , KeyboardKeyType.Letter) ,
			    new KeyboardKey("?"     , "?"      , KeyboardKeyType.Letter) });
            //Third Row
            Layout.Add(new List<KeyboardKey>() {
                new KeyboardKey("A"     , "A"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("S"     , "S"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("D"     , "D"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("F"     , "F"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("G"     , "G"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("H"     , "H"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("J"     , "J"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("K"     , "K"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("L"     , "L"      , KeyboardKeyType.Letter) , 
			    new KeyboardKey("Ö"     , "Ö"      , KeyboardKeyType.Letter) ,
			    new KeyboardKey("Ä"     , "Ä"      , KeyboardKeyType.Letter) ,
			    new KeyboardKey("!"     , "!"      , KeyboardKeyType.Letter) });
            //Fourth Row
            Layout.Add(new List<KeyboardKey>() {
                new KeyboardKey("Z"     , "Z"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("X"     , "X"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("C"     , "C"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("V"     , "V"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("B"     , "B"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("N"     , "N"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("M"     , "M"      , KeyboardKeyType.Letter) ,
			    new KeyboardKey(","     , ","      , KeyboardKeyType.Letter) ,
                new KeyboardKey("."     , "."      , KeyboardKeyType.Letter) ,
			    new KeyboardKey("-"     , "-"      , KeyboardKeyType.Letter) ,
			    new KeyboardKey(";"     , ";"      , KeyboardKeyType.Letter) ,
			    new KeyboardKey(":"     , ":"      , KeyboardKeyType.Letter) });                               
            //Fifth Row
            Layout.Add(new List<KeyboardKey>() {
			    new KeyboardKey("Caps Lock"     , "CapsLock"      , KeyboardKeyType.Command) ,
			    new KeyboardKey("Shift"         , "Shift"         , KeyboardKeyType.Command) ,
			    new KeyboardKey("         "     , "Space"         , KeyboardKeyType.Command) ,
			    new KeyboardKey("Spara"         , "Save"          , KeyboardKeyType.Command) });
            //Instantiate
            keyboard = new Keyboard(Layout);
        }

        /// <summary>
        /// English variant of the same five-row text layout, with the Erase key shown as an arrow
        /// and the command row ordered Shift, Space, Caps Lock, Save.
        /// </summary>
        public void CreateEnglishKeyboard()
        {
            var Layout = new List<List<KeyboardKey>>();
            //First Row
            Layout.Add(new List<KeyboardKey>() {
                new KeyboardKey("1"     , "1"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("2"     , "2"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("3"     , "3"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("4"     , "4"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("5"     , "5"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("6"     , "6"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("7"     , "7"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("8"     , "8"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("9"     , "9"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("0"     , "0"      , KeyboardKeyType.Letter) , 
			    new KeyboardKey("←"     , "Erase"  , KeyboardKeyType.Command) });
            //Second Row
            Layout.Add(new List<KeyboardKey>() {
                new KeyboardKey("Q"     , "Q"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("W"     , "W"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("E"     , "E"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("R"     , "R"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("T"     , "T"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("Y"     , "Y"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("U"     , "U"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("I"     , "I"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("O"     , "O"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("P"     , "P"      , KeyboardKeyType.Letter) ,
			    new KeyboardKey("-"     , "-"      , KeyboardKeyType.Letter) });
            //Third Row
            Layout.Add(new List<KeyboardKey>() {
                new KeyboardKey("A"     , "A"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("S"     , "S"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("D"     , "D"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("F"     , "F"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("G"     , "G"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("H"     , "H"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("J"     , "J"      , KeyboardKeyType.Letter) , 
			    new KeyboardKey("K"     , "K"      , KeyboardKeyType.Letter) ,
			    new KeyboardKey("L"     , "L"      , KeyboardKeyType.Letter) ,
			    new KeyboardKey("?"     , "?"      , KeyboardKeyType.Letter) ,
			    new KeyboardKey("!"     , "!"      , KeyboardKeyType.Letter) });
            //Fourth Row
            Layout.Add(new List<KeyboardKey>() {
                new KeyboardKey("Z"     , "Z"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("X"     , "X"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("C"     , "C"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("V"     , "V"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("B"     , "B"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("N"     , "N"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("M"     , "M"      , KeyboardKeyType.Letter) ,
			    new KeyboardKey(","     , ","      , KeyboardKeyType.Letter) ,
                new KeyboardKey("."     , "."      , KeyboardKeyType.Letter) ,
			    new KeyboardKey(";"     , ";"      , KeyboardKeyType.Letter) ,
			    new KeyboardKey(":"     , ":"      , KeyboardKeyType.Letter) });             
            //Fifth Row
            Layout.Add(new List<KeyboardKey>() {
			    new KeyboardKey("Shift"     , "Shift"         , KeyboardKeyType.Command) ,
			    new KeyboardKey("         " , "Space"         , KeyboardKeyType.Command) ,
			    new KeyboardKey("Caps Lock" , "CapsLock"      , KeyboardKeyType.Command) ,
			    new KeyboardKey("Save"      , "Save"          , KeyboardKeyType.Command) });


            //Instantiate
            keyboard = new Keyboard(Layout);
        }

        /// <summary>
        /// Creates the 3 column keyboard intended to be used for entering a number.
        ///
        /// </summary>
        public void CreateNumericDoubleKeyboard()
        {
            // Keypad with a comma key and a Save row; GenerateLayout picks it for
            // "numericdoublepopup". Its comma is not limited to one per text, as the single-comma
            // check in keyboard_Click compares the type with "numericdouble" only.
            var Layout = new List<List<KeyboardKey>>();
            //First Row
            Layout.Add(new List<KeyboardKey>() {
                new KeyboardKey("1"     , "1"      , KeyboardKeyType.Letter),
                new KeyboardKey("2"     , "2"      , KeyboardKeyType.Letter),
                new KeyboardKey("3"     , "3"      , KeyboardKeyType.Letter)});
            //Second Row
            Layout.Add(new List<KeyboardKey>() {
                new KeyboardKey("4"     , "4"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("5"     , "5"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("6"     , "6"      , KeyboardKeyType.Letter) });
            //Third Row
            Layout.Add(new List<KeyboardKey>() {
                new KeyboardKey("7"     , "7"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("8"     , "8"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("9"     , "9"      , KeyboardKeyType.Letter) });
            //Create the last row                                                     
            Layout.Add(new List<KeyboardKey>() {
                new KeyboardKey("C"     , "Erase"   , KeyboardKeyType.Command) ,
                new KeyboardKey("0"     , "0"       , KeyboardKeyType.Letter) ,
			    new KeyboardKey(","     , ","       , KeyboardKeyType.Letter) });
            //Last row
            Layout.Add(new List<KeyboardKey>() {
			    new KeyboardKey("Save"      , "Save"          , KeyboardKeyType.Command) });

            //Instantiate
            keyboard = new Keyboard(Layout);
        }


        /// <summary>
        /// Creates the 3 column keyboard intended to be used for entering a number without save button.
        ///
        /// </summary>
        public void CreateNumericDoubleNotPopupKeyboard()
        {
            // Same keypad without the Save row. It is selected by "numericdouble", the only type
            // for which keyboard_Click allows at most one comma.
            var Layout = new List<List<KeyboardKey>>();
            //First Row
            Layout.Add(new List<KeyboardKey>() {
                new KeyboardKey("1"     , "1"      , KeyboardKeyType.Letter),
                new KeyboardKey("2"     , "2"      , KeyboardKeyType.Letter),
                new KeyboardKey("3"     , "3"      , KeyboardKeyType.Letter)});
            //Second Row
            Layout.Add(new List<KeyboardKey>() {
                new KeyboardKey("4"     , "4"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("5"     , "5"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("6"     , "6"      , KeyboardKeyType.Letter) });
            //Third Row
            Layout.Add(new List<KeyboardKey>() {
                new KeyboardKey("7"     , "7"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("8"     , "8"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("9"     , "9"      , KeyboardKeyType.Letter) });
            //Create the last row                                                     
            Layout.Add(new List<KeyboardKey>() {
                new KeyboardKey("C"     , "Erase"   , KeyboardKeyType.Command) ,
                new KeyboardKey("0"     , "0"       , KeyboardKeyType.Letter) ,
			    new KeyboardKey(","     , ","       , KeyboardKeyType.Letter) });

            //Instantiate
            keyboard = new Keyboard(Layout);
        }


        /// <summary>
        /// Creates the 3 column keyboard intended to be used for entering a number.
        ///
        /// </summary>
        public void CreateNumericKeyboard()
        {
            // Integer keypad with Save: digits, Erase shown as C, and no comma key. It is selected
            // by "numeric".
            var Layout = new List<List<KeyboardKey>>();
            //First Row
            Layout.Add(new List<KeyboardKey>() {
                new KeyboardKey("1"     , "1"      , KeyboardKeyType.Letter),
                new KeyboardKey("2"     , "2"      , KeyboardKeyType.Letter),
                new KeyboardKey("3"     , "3"      , KeyboardKeyType.Letter)});
            //Second Row
            Layout.Add(new List<KeyboardKey>() {
                new KeyboardKey("4"     , "4"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("5"     , "5"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("6"     , "6"      , KeyboardKeyType.Letter) });
            //Third Row
            Layout.Add(new List<KeyboardKey>() {
                new KeyboardKey("7"     , "7"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("8"     , "8"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("9"     , "9"      , KeyboardKeyType.Letter) });
            // This row has only two keys, so it is narrower than the digit rows above it.
            Layout.Add(new List<KeyboardKey>() {
                new KeyboardKey("C"     , "Erase"   , KeyboardKeyType.Command) ,
                new KeyboardKey("0"     , "0"       , KeyboardKeyType.Letter) });
            //Last row
            Layout.Add(new List<KeyboardKey>() {
			    new KeyboardKey("Save"      , "Save"          , KeyboardKeyType.Command) });

            //Instantiate
            keyboard = new Keyboard(Layout);
        }



        /// <summary>
        /// Creates the 3 column keyboard intended to be used for entering a number.
        ///
        /// </summary>
        public void CreateNumericNonPopupKeyboard()
        {
            // Integer keypad without a Save row, selected by "numericnotpopup".
            var Layout = new List<List<KeyboardKey>>();
            //First Row
            Layout.Add(new List<KeyboardKey>() {
                new KeyboardKey("1"     , "1"      , KeyboardKeyType.Letter),
                new KeyboardKey("2"     , "2"      , KeyboardKeyType.Letter),
                new KeyboardKey("3"     , "3"      , KeyboardKeyType.Letter)});
            //Second Row
            Layout.Add(new List<KeyboardKey>() {
                new KeyboardKey("4"     , "4"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("5"     , "5"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("6"     , "6"      , KeyboardKeyType.Letter) });
            //Third Row
            Layout.Add(new List<KeyboardKey>() {
                new KeyboardKey("7"     , "7"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("8"     , "8"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("9"     , "9"      , KeyboardKeyType.Letter) });
            Layout.Add(new List<KeyboardKey>() {
                new KeyboardKey("C"     , "Erase"   , KeyboardKeyType.Command) ,
                new KeyboardKey("0"     , "0"       , KeyboardKeyType.Letter) });
            //Instantiate
            keyboard = new Keyboard(Layout);
        }

        /// <summary>
        /// Creates greek keyboard.
        ///
        /// </summary>
        public void CreateGreekKeyboard()
        {
            // Greek layout. Its letters are written in lower case, but the Shift set by the
            // Keyboard constructor upper-cases them with ToUpper before any button exists, so the
            // buttons first show capitals. The caps key is labelled ABCabc yet still carries the
            // CapsLock value that keyboard_Click checks.
            var Layout = new List<List<KeyboardKey>>();
            //First Row
            Layout.Add(new List<KeyboardKey>() {
                new KeyboardKey("1"     , "1"     ,KeyboardKeyType.Letter) ,
                new KeyboardKey("2"     , "2"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("3"     , "3"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("4"     , "4"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("5"     , "5"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("6"     , "6"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("7"     , "7"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("8"     , "8"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("9"     , "9"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("0"     , "0"      , KeyboardKeyType.Letter) , 
			    new KeyboardKey("<----" , "Erase"  , KeyboardKeyType.Command) });
            //Second Row
            Layout.Add(new List<KeyboardKey>() {
                new KeyboardKey(";"     , ";"      , KeyboardKeyType.Letter) ,
			    new KeyboardKey("ς"     , "ς"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("ε"     , "ε"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("ρ"     , "ρ"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("τ"     , "τ"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("υ"     , "υ"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("θ"     , "θ"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("ι"     , "ι"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("ο"     , "ο"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("π"     , "π"      , KeyboardKeyType.Letter)}); 
            //Third Row
            Layout.Add(new List<KeyboardKey>() {
                 new KeyboardKey("δ"     , "δ"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("φ"     , "φ"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("γ"     , "γ"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("η"     , "η"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("ξ"     , "ξ"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("κ"     , "κ"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("λ"     , "λ"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("`"     , "`"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("'"     , "'"      , KeyboardKeyType.Letter)}); 
            //Fourth Row
            Layout.Add(new List<KeyboardKey>() {
			    new KeyboardKey("ζ"     , "ζ"      , KeyboardKeyType.Letter) ,
			    new KeyboardKey("ψ"     , "ψ"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("ω"     , "ω"      , KeyboardKeyType.Letter) ,
			    new KeyboardKey("β"     , "β"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("ν"     , "ν"      , KeyboardKeyType.Letter) ,
                new KeyboardKey("μ"     , "μ"      , KeyboardKeyType.Letter) });
            //Fifth Row
            Layout.Add(new List<KeyboardKey>() {
			    new KeyboardKey("Shift"     , "Shift"     , KeyboardKeyType.Command) ,
			    new KeyboardKey("         " , "Space"     , KeyboardKeyType.Command) ,
			    new KeyboardKey("ABCabc"    , "CapsLock"  , KeyboardKeyType.Command) ,
			    new KeyboardKey("Spara"     , "Save"      , KeyboardKeyType.Command) });

            //Instantiate
            keyboard = new Keyboard(Layout);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets/sets the DisableSaveButton 
        /// </summary>
        public bool DisableSaveButton
        {
            get { return (bool)GetValue(DisableSaveButtonProperty); }
            set { SetValue(DisableSaveButtonProperty, value); }
        }
        /// <summary>
        /// Gets/sets the Keyboard Text 
        /// </summary>
        public string KeyboardText
        {
            get { return (string)GetValue(KeyboardTextProperty); }
            set { SetValue(KeyboardTextProperty, value); }
        }


        /// <summary>
        /// Gets/sets the Keyboard Language 
        /// </summary>
        public string KeyboardLanguage
        {
            get { return (string)GetValue(KeyboardLanguageProperty); }
            set { SetValue(KeyboardLanguageProperty, value); }
        }

        /// <summary>
        /// Gets/sets the Keyboard Type 
        /// </summary>
        public string KeyboardType
        {
            get { return (string)GetValue(KeyboardTypeProperty); }
            set { SetValue(KeyboardTypeProperty, value); }
        }

        #endregion

        #region Private Methods

        private void GenerateLayout()
        {
            // Cleared first, so a null or unknown type ends with no model and an empty container
            // instead of the previous layout.
            keyboard = null;

            if (KeyboardType != null)
            {
                // Lower-casing makes the match case-insensitive: "NumericDouble" selects the same
                // layout as "numericdouble".
                var keyType = KeyboardType.ToLower();
                switch (keyType)
                {
                    case "text":
                        // A null language becomes the empty string, which falls to the Swedish
                        // default below.
                        string lang = KeyboardLanguage == null ? "" : KeyboardLanguage.ToLower();
                        switch (lang)
                        {
                            case "en-us":
                                CreateEnglishKeyboard();
                                break;
                            case "en-en":
                                CreateEnglishKeyboard();
                                break;
                            case "se-sv":
                                CreateSwedishKeyboard();
                                break;
                            // Any unlisted language, for example "de-de" or the empty string, gets
                            // the Swedish layout.
                            default:
                                CreateSwedishKeyboard();
                                break;
                        }

                        break;
                    case "swedish":
                        CreateSwedishKeyboard();
                        break;
                    case "english":
                        CreateEnglishKeyboard();
                        break;
                    case "numeric":
                        CreateNumericKeyboard();
                        break;
                    // The plain name maps to the layout without Save and the name ending in
                    // "popup" to the one with it, the reverse of what the Create method names
                    // suggest.
                    case "numericdouble":
                        CreateNumericDoubleNotPopupKeyboard();
                        break;
                    case "numericdoublepopup":
                        CreateNumericDoubleKeyboard();
                        break;
                    case "greek":
                        CreateGreekKeyboard();
                        break;
                    case "numericnotpopup":
                        CreateNumericNonPopupKeyboard();
                        break;
                    // An unlisted type leaves keyboard null, so no buttons are built.
                    default:
                        break;

                }
            }


            //Create the keyboard container and populate it
            KeyboardContainer.Items.Clear();
            // Gap in pixels to the left of and above each button; it also enters the width of wide
            // keys.
            int Margin = 2;
            if (keyboard != null)
            {
                foreach (var row in keyboard.Layout)
                {
                    // Each row becomes its own ItemsControl whose panel is a horizontal StackPanel
                    // described by the XAML string, so the keys of a row sit side by side and
                    // KeyboardContainer holds one entry per row.
                    var collection = new ItemsControl();
                    collection.ItemsPanel = (ItemsPanelTemplate)XamlService.Load(
                                 "<ItemsPanelTemplate xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"><StackPanel Orientation=\"Horizontal\"/></ItemsPanelTemplate>",
                                 true, "");
                    KeyboardContainer.Items.Add(collection);

                    foreach (var item in row)
                    {
                        // Width of a standard key and height of every key.
                        double buttonsize = 60;
                        // A caption of length n spans k = n/2 standard keys (integer division)
                        // plus the gaps between them, 60*k + 2*k - 2. "Shift" (5 characters) gives
                        // k=2 and width 122, "ABCabc" gives k=3 and 184, the nine-space Space
                        // caption gives k=4 and 246, and a one-character caption keeps 60. The
                        // width is set once here; later caption changes only replace Content.
                        var button = new RadButton()
                        {
                            Width = (item.Caption.Length > 1) ? (buttonsize * (item.Caption.Length / 2) + (item.Caption.Length / 2) * Margin - Margin) : buttonsize,
                            Height = buttonsize,
                            Content = item.Caption,
                            BorderThickness = new Thickness(0),
                            FontFamily = new System.Windows.Media.FontFamily("Segoe UI"),
                            FontSize = 22.00,
                            Margin = new Thickness(Margin, Margin, 0, 0)
                        };
                        
                        // Attached before the Save check, so even a Save button left out of its
                        // row holds the handler.
                        button.Click += keyboard_Click;
                        //Check for space button
                        if (item.Type == KeyboardKeyType.Command && item.Value.ToLower() == "space")
                        {
                            // Gives the space key an automation id so UI automation can locate it;
                            // no other key gets one.
                            AutomationProperties.SetAutomationId(button, "space");

                        }
                        //Check for save button                        
                        if (item.Type == KeyboardKeyType.Command && item.Value == "Save")
                        {
                            // Binds the button's Command to a Save_Click property of whatever
                            // DataContext the button receives, so the saving itself is done by
                            // that object; keyboard_Click still runs on the same press.
                            button.SetBinding(ButtonBase.CommandProperty, new Binding("Save_Click"));
                            // With DisableSaveButton set, the button is built but neither added
                            // nor linked, so its key keeps a null buttonRef and shows up as null
                            // in Keyboard.Buttons.
                            if (!DisableSaveButton)
                            {
                                item.buttonRef = button;
                                collection.Items.Add(button);
                            }

                        }
                        else
                        {
                            // Linking the key to its button lets GetKey find the key on a click
                            // and lets Shift and CapsLock update the shown caption.
                            item.buttonRef = button;
                            collection.Items.Add(button);

                        }
                    }
                }

            }


        }

        #endregion

        #region Event Handlers

        //The virtual keyboard button has been hit
        private void keyboard_Click(object sender, RoutedEventArgs e)
        {
            //Get reference to the button
            var button = sender as Button;

            //Get reference to the button object
            var kbKeyboardKey = keyboard.GetKey(button);

            //Check the type of the button
            if (kbKeyboardKey.Type == KeyboardKeyType.Text || kbKeyboardKey.Type == KeyboardKeyType.Letter)
            {
                // Reached for keys of type Letter or Text, found by GetKey through the button
                // reference. Only the "numericdouble" type limits commas: with text "12", a comma
                // gives "12,", a second comma is ignored, and "5" then gives "12,5".
                if (this.KeyboardType.ToLower() == "numericdouble")
                {
                    if (kbKeyboardKey.Value == ",")
                    {
                        // A null text has no comma yet; appending to null yields just ",".
                        if (KeyboardText == null || !KeyboardText.Contains(',')) KeyboardText += kbKeyboardKey.Value;
                    }
                    else
                    {
                        KeyboardText += kbKeyboardKey.Value;
                    }
                }
                else
                {
                    // Appending to a null text starts it, as concatenation treats null as empty. A
                    // Letter key then clears Shift, making it one-shot: after the initial Shift of
                    // a new layout the first letter is upper case and later ones lower case unless
                    // Caps Lock is on. Digits and punctuation are Letter keys too, so they also
                    // clear it.
                    KeyboardText += kbKeyboardKey.Value;

                    //Set shift off
                    if (kbKeyboardKey.Type == KeyboardKeyType.Letter) keyboard.Shift = false;
                }

            }
            else if (kbKeyboardKey.Type == KeyboardKeyType.Command)
            {
                // Command keys are dispatched by value: CapsLock and Shift toggle the model state,
                // Space appends one blank, Erase drops the last character ("AB" becomes "A", while
                // an empty or null text is left as it is), and Save calls Save. After any key,
                // command or not, the current text is sent as a KeyboardTextMessage.
                if (kbKeyboardKey.Value == "CapsLock")
                    keyboard.CapsLock = !keyboard.CapsLock;
                else if (kbKeyboardKey.Value == "Space")
                    KeyboardText += " ";
                else if (kbKeyboardKey.Value == "Erase" && KeyboardText != null)
                    KeyboardText = ((KeyboardText.Length > 0)) ? KeyboardText = KeyboardText.Remove(KeyboardText.Length - 1) : KeyboardText = KeyboardText;
                else if (kbKeyboardKey.Value == "Shift")
                    keyboard.Shift = !keyboard.Shift;
                else if (kbKeyboardKey.Value == "Save")
                    Save();
            }

            //send the text to the listener
            Messenger.Default.Send(new KeyboardTextMessage(KeyboardText));

        }
        private void Save()
        {

        }
        private void Caps_Click()
        {

        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Collects root and all its visual descendants depth-first, each node before its children:
        /// a root with children A, whose child is A1, and B yields root, A, A1, B. Each level
        /// builds its own list and copies it into the caller's, so deep trees cost extra copies and
        /// recursion depth.
        /// </summary>
        private IEnumerable<DependencyObject> GetChildsRecursive(DependencyObject root)
        {
            var list = new List<DependencyObject>();
            list.Add(root);
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(root); i++)
                list.AddRange(GetChildsRecursive(VisualTreeHelper.GetChild(root, i)));
            return list;
        }


        /// <summary>
        /// Shared by the KeyboardType and KeyboardLanguage registrations; the change details are
        /// not used, and every change rebuilds the layout in full.
        /// </summary>
        void KeyboardTypeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            GenerateLayout();
        }

        #endregion

        #region Keyboard class
        /// <summary>
        /// One key: Caption is the text on the button and Value is what a press appends or the
        /// command name. Shift and CapsLock rewrite both for Letter keys.
        /// </summary>
        private class KeyboardKey
        {

            /// <summary>
            /// Button built for this key by GenerateLayout; null before that, and for a Save key
            /// left out by DisableSaveButton.
            /// </summary>
            public Button buttonRef { get; set; }
            public String Caption { get; set; }
            public String Value { get; set; }
            public KeyboardKeyType Type { get; set; }

            public KeyboardKey(String caption, String value, KeyboardKeyType type)
            {
                Caption = caption;
                Value = value;
                Type = type;
            }
        }
        /// <summary>
        /// Letter keys change case with Shift and CapsLock and clear Shift when pressed; Text keys
        /// are appended like letters but leave Shift alone; Command keys are dispatched by Value.
        /// </summary>
        private enum KeyboardKeyType
        {
            Command,
            Text,
            Letter
        }
        /// <summary>
        /// Holds the layout rows and the Shift and CapsLock state, and applies each state change to
        /// every Letter key and its button.
        /// </summary>
        private class Keyboard
        {
            public bool CapsLock
            {
                get { return _caps; }
                set
                {
                    // Caps Lock overrides Shift: on upper-cases every Letter key, off lower-cases
                    // every one whatever Shift holds, so turning it off with Shift on still shows
                    // lower case until Shift is set again.
                    _caps = value;

                    //Update all fields
                    foreach (var row in Layout)
                    {
                        foreach (var keyb in row)
                        {
                            if (keyb.Type == KeyboardKeyType.Letter)
                            {
                                if (_caps)
                                {
                                    keyb.Caption = keyb.Caption.ToUpper();
                                    keyb.Value = keyb.Value.ToUpper();
                                }
                                else
                                {
                                    keyb.Caption = keyb.Caption.ToLower();
                                    keyb.Value = keyb.Value.ToLower();
                                }

                                // Keys without a button are skipped here; their captions already
                                // carry the current case when GenerateLayout later uses them as
                                // content.
                                if (keyb.buttonRef != null) keyb.buttonRef.Content = keyb.Caption;
                            }
                        }
                    }


                }
            }
            /// <summary>
            /// Caps Lock state; it starts false, so a new keyboard follows Shift.
            /// </summary>
            private bool _caps;

            /// <summary>
            /// Built fresh on each read, with one entry per key in row order and null for keys that
            /// have no button.
            /// </summary>
            public List<Button> Buttons
            {
                get
                {
                    var buttons = new List<Button>();
                    foreach (var row in Layout)
                    {
                        foreach (var keyb in row)
                        {
                            buttons.Add(keyb.buttonRef);
                        }
                    }
                    return buttons;
                }
            }
            /// <summary>
            /// The outer list holds rows from top to bottom and each inner list keys from left to
            /// right, in the order GenerateLayout renders them.
            /// </summary>
            public List<List<KeyboardKey>> Layout { get; set; }

            public Keyboard(List<List<KeyboardKey>> KeyboardLayout)
            {
                // Layout is stored before Shift is set, because the Shift setter walks the rows;
                // setting Shift makes the first typed letter upper case.
                Layout = KeyboardLayout;

                //Set shift enabled as default, generally the case when using a virtual keyboard
                Shift = true;
            }

            /// <summary>
            /// Searches row by row for the key whose buttonRef is this exact button and returns
            /// null when none matches. SingleOrDefault throws if one row holds two keys with the
            /// same button.
            /// </summary>
            public KeyboardKey GetKey(Button button)
            {
                KeyboardKey result = null;

                foreach (var row in Layout)
                {
                    var r = row.Where(x => x.buttonRef == button).SingleOrDefault();
                    if (r != null)
                    {
                        result = r;
                        break;
                    }
                }

                return result;
            }
            public bool Shift
            {
                get { return _shift; }
                set
                {
                    _shift = value;

                    //Update all fields
                    foreach (var row in Layout)
                    {
                        foreach (var keyb in row)
                        {
                            if (keyb.Type == KeyboardKeyType.Letter)
                            {
                                // Shift changes case only while CapsLock is off; with Caps Lock
                                // on, the Letter keys stay upper case and only the flag is stored.
                                if (!CapsLock)
                                {
                                    if (_shift)
                                    {
                                        keyb.Caption = keyb.Caption.ToUpper();
                                        keyb.Value = keyb.Value.ToUpper();
                                    }
                                    else
                                    {
                                        keyb.Caption = keyb.Caption.ToLower();
                                        keyb.Value = keyb.Value.ToLower();
                                    }

                                    if (keyb.buttonRef != null) keyb.buttonRef.Content = keyb.Caption;
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Shift state; it starts false, but the constructor sets it to true.
            /// </summary>
            private bool _shift;
        }
        #endregion
    }
}
