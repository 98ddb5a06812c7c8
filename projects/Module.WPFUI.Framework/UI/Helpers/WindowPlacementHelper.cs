using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Xml.Serialization;

namespace Module.WPFUI.Framework.UI.Helpers
{
    /// <summary>
    /// Saves a window's size, position and state as an XML string (the WINDOWPLACEMENT that Win32
    /// reports) and puts a window back where such a string says.
    /// </summary>
    public static class WindowPlacementHelper
    {
        const int SW_SHOWNORMAL = 1;
        const int SW_SHOWMINIMIZED = 2;

        static readonly XmlSerializer serializer = new XmlSerializer(typeof(WINDOWPLACEMENT));

        [DllImport("user32.dll")]
        static extern bool SetWindowPlacement(IntPtr hWnd, [In] ref WINDOWPLACEMENT lpwndpl);

        [DllImport("user32.dll")]
        static extern bool GetWindowPlacement(IntPtr hWnd, out WINDOWPLACEMENT lpwndpl);

        /// <summary>
        /// Restores the placement; an empty or unreadable string leaves the window as it is. A
        /// window saved minimized comes back in its normal state.
        /// </summary>
        public static void SetPlacement(Window window, string placementXml)
        {
            if (string.IsNullOrEmpty(placementXml))
                return;
            try
            {
                WINDOWPLACEMENT placement;
                using (var reader = new StringReader(placementXml))
                    placement = (WINDOWPLACEMENT)serializer.Deserialize(reader);

                placement.length = Marshal.SizeOf(typeof(WINDOWPLACEMENT));
                placement.flags = 0;
                placement.showCmd = placement.showCmd == SW_SHOWMINIMIZED ? SW_SHOWNORMAL : placement.showCmd;
                SetWindowPlacement(new WindowInteropHelper(window).Handle, ref placement);
            }
            catch (InvalidOperationException)
            {
            }
        }

        public static string GetPlacement(Window window)
        {
            WINDOWPLACEMENT placement;
            GetWindowPlacement(new WindowInteropHelper(window).Handle, out placement);
            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, placement);
                return writer.ToString();
            }
        }
    }
}
