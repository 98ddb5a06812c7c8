using System;

namespace UnManaged
{
    /// <summary>
    /// The enumeration of possible modifiers.
    /// </summary>
    [Flags]
    public enum KeyModifier
    {
        /// <summary>
        /// Flag values combine bitwise, for example Ctrl | Shift is 6.
        /// </summary>
        None = 0,
        Alt = 1,
        Ctrl = 2,
        /// <summary>
        /// Out of numeric order but still a separate bit from the others.
        /// </summary>
        NoRepeat = 0x4000,
        Shift = 4,
        Win = 8
    }
}
