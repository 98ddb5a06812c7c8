/*
 * Declares the window placement record passed to native Win32 calls.
 */
using System;
using System.Windows;
using Module.WPFUI.Framework.UI.Helpers;
using System.Runtime.InteropServices;
using System.Windows.Interop;
namespace Module.WPFUI.Framework.UI.Helpers {
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct WINDOWPLACEMENT {
        /// <summary>
        /// In the Win32 API this field holds the size of the structure in bytes.
        /// </summary>
        public int length;
        public int flags;
        public int showCmd;
        public POINT minPosition;
        public POINT maxPosition;
        public RECT normalPosition;
    }
}
