using System.Drawing;

namespace RSButlerTrayApplication.Properties
{
    /// <summary>
    /// The tray icons, read from the icon embedded in the program (a blank placeholder for each).
    /// </summary>
    internal static class Resources
    {
        internal static Icon AppIcon { get { return Load(); } }

        internal static Icon ReadyIcon { get { return Load(); } }

        internal static Icon NotReadyIcon { get { return Load(); } }

        internal static Icon IsExecutingIcon { get { return Load(); } }

        private static Icon Load()
        {
            using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("RSButlerTrayApplication.Resources.Blank.ico"))
            {
                return new Icon(stream);
            }
        }
    }
}
