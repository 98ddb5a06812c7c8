using System;
using System.Collections.Generic;

namespace ALNEVIO.RSProduction.Framework.Infrastructure
{
    /// <summary>
    /// The logger every part writes to; section names the class or job that writes.
    /// </summary>
    public interface ILog
    {
        bool DiagnosticMode { get; set; }

        /// <summary>
        /// Whether information entries are kept; on by default.
        /// </summary>
        bool ShowInformation { get; set; }

        /// <summary>
        /// The latest entries, oldest first.
        /// </summary>
        IList<ILogItem> Items { get; }

        void Write(LogItemType type, string message, string section = "");
        void Write(LogItemType type, Exception exception, string section = "");
        void Debug(string message, string section = "");
        void Information(string message, string section = "");
        void Warning(string message, string section = "");
        void Warning(string message, Exception exception, string section = "");
        void Error(string message, string section = "");
        void Error(string message, Exception exception, string section = "");
        void UnhandledException(Exception exception, string section = "");
        void UnhandledException(string message, Exception exception, string section = "");
        void SevereUnhandledException(string message, Exception exception, string section = "");
    }

    /// <summary>
    /// One written log entry.
    /// </summary>
    public interface ILogItem
    {
        DateTime Date { get; }
        LogItemType Type { get; }
        string Message { get; }
        string Section { get; }
    }
}
