/*
 * Exposes one fixed, process-wide GUID through the static field InstallationIDSetting.
 */
using Library.Data.Classes.System;

namespace Library.Data.Classes.System
{
    public static class GlobalSettings
    {
        public static global::System.Guid InstallationIDSetting = new global::System.Guid("a2d08181-31d8-4809-b5ca-4e0e0a5d835a");
    }
}
