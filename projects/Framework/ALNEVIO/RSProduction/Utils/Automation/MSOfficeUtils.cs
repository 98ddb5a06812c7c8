using System.Diagnostics;

namespace ALNEVIO.RSProduction.Utils.Automation
{
    /// <summary>
    /// Opens exported documents in the office program. Throws when the program can't be started,
    /// so callers can fall back to the file's default program.
    /// </summary>
    public static class MSOfficeUtils
    {
        public static void OpenExcelDocument(string fileName)
        {
            Process.Start("excel.exe", "\"" + fileName + "\"");
        }
    }
}
