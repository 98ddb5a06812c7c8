using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
    /// <summary>
    /// Delegate Event for tab function
    /// </summary>
    /// <param name="source">RSKeyboardTouch</param>
    /// <param name="e">Event RSTabEvent</param>
    public delegate void RSTabEventHandler(Object source, RSTabEvent e);

    /// <summary>
    /// The input mode
    /// </summary>
    public enum InputMode : int
    {
        /// <summary>
        /// Touch
        /// </summary>
        Touch,

        /// <summary>
        /// Keyboard
        /// </summary>
        Keyboard,

        /// <summary>
        /// Unset
        /// </summary>
        Unset,
    }

    /// <summary>
    /// The Keyboard Type
    /// </summary>
    public enum KeyboardType : int
    {
        /// <summary>
        /// Long
        /// </summary>
        Long,

        /// <summary>
        /// Double
        /// </summary>
        Double,

        /// <summary>
        /// ULong
        /// </summary>
        ULong,

        /// <summary>
        /// UDouble
        /// </summary>
        UDouble,

        /// <summary>
        /// String
        /// </summary>
        String,
    }

    /// <summary>
    /// Time Format
    /// </summary>
    public enum TimeFormat : int
    {
        /// <summary>
        /// Hour
        /// </summary>
        Hour = 3,

        /// <summary>
        /// Minute
        /// </summary>
        Minute = 2,

        /// <summary>
        /// Second
        /// </summary>
        Second = 1,

        /// <summary>
        /// Millisecond
        /// </summary>
        Millisecond = 0,
    }
}
