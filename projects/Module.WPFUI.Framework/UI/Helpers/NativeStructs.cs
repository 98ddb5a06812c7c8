using System;
using System.Runtime.InteropServices;

namespace Module.WPFUI.Framework.UI.Helpers
{
    /// <summary>
    /// Win32 POINT, as WINDOWPLACEMENT holds it.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int X;
        public int Y;
    }

    /// <summary>
    /// Win32 RECT, as WINDOWPLACEMENT holds it.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }
}
