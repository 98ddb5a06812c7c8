using System;

namespace Library.Utils
{
    /// <summary>
    /// The command-line parameters the program was started with (a parent process that waits for
    /// the framework passes the name of its wait handle among them).
    /// </summary>
    public static class ParameterHolder
    {
        public static string[] Parameters { get; set; } = Environment.GetCommandLineArgs();
    }
}
