using System;
using System.Windows;
using Telerik.Windows;
using Telerik.Windows.Controls;


namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
  /// <summary>
  /// Event Arguments defining how the Keyboard should open.
  /// </summary>
  public class OpenKeyboardEventArgs : RadRoutedEventArgs
  {
    /// <summary>
    /// Default constructor for OpenKeyboardEventArgs.
    /// </summary>
    public OpenKeyboardEventArgs()
    {
      // Popup is false in both constructors, here explicitly and in the other by the bool default.
      Popup = false;
    }
    /// <summary>
    /// Routed event and source go to the base so the args can be raised as a routed event. Text and
    /// TextChanged start as null.
    /// </summary>
    public OpenKeyboardEventArgs(RoutedEvent routedEvent, object source)
    : base(routedEvent, source)
    {
    }
    /// <summary>
    /// Type of the Keyboard
    /// </summary>
    public KeyboardType KeyboardType { get; set; }
    /// <summary>
    /// Does the Keypad open in a Popup?
    /// </summary>
    public bool Popup { get; set; }
    /// <summary>
    /// The Text to load into the keyboard.
    /// </summary>
    public string Text { get; set; }
    /// <summary>
    /// The delegate to call to Update the Source
    /// </summary>
    public Action<string> TextChanged { get; set; }


  }
}
