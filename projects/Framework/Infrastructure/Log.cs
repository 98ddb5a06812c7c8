/*
 * Every public method ends in Write(type, message, section). Write filters by kind, appends the
 * entry to a bounded in-memory list under a lock, then passes the message to an NLog logger named
 * by the section. Overloads that take an exception turn it into text, either alone or as message +
 * ": " + exception, before calling Write.
 */
using System;
using System.Collections.Generic;
using NLog;

namespace ALNEVIO.RSProduction.Framework.Infrastructure
{
    /// <summary>
    /// Writes through NLog (one logger per section, configured by the program's NLog.config) and
    /// keeps the latest entries in memory for the log view.
    /// </summary>
    public class Log : ILog
    {
        /// <summary>
        /// Once the list passes 1000 entries, each new entry removes the oldest, so Items never
        /// holds more than 1000.
        /// </summary>
        private const int MaxItems = 1000;

        /// <summary>
        /// Shared by writing threads and readers of Items; every access to it is under a lock on
        /// this list.
        /// </summary>
        private readonly List<ILogItem> items = new List<ILogItem>();

        public bool DiagnosticMode { get; set; }

        public bool ShowInformation { get; set; } = true;

        public IList<ILogItem> Items
        {
            get
            {
                lock (items)
                {
                    // Returns an array copy, so callers can enumerate it while other threads
                    // write. Because it is a fixed-size array, Add or Remove on the returned IList
                    // throws.
                    return items.ToArray();
                }
            }
        }

        public void Write(LogItemType type, string message, string section = "")
        {
            // ShowInformation filters only LogItemType.Information. Info, Message, Notification
            // and ConnectionMessage entries always pass.
            if ((type == LogItemType.Trace || type == LogItemType.Debug) && !DiagnosticMode)
                return;
            if (type == LogItemType.Information && !ShowInformation)
                return;

            // A null section is stored as empty, and an empty section goes to the NLog logger
            // named RSProduction.
            var item = new LogItem(DateTime.Now, type, message, section ?? "");
            lock (items)
            {
                items.Add(item);
                if (items.Count > MaxItems)
                    items.RemoveAt(0);
            }
            // Called outside the lock, so a slow NLog target does not hold up other threads adding
            // entries.
            LogManager.GetLogger(string.IsNullOrEmpty(item.Section) ? "RSProduction" : item.Section).Log(ToLevel(type), message);
        }

        public void Write(LogItemType type, Exception exception, string section = "")
        {
            // A null exception gives a null message, which is still stored and logged.
            Write(type, exception?.ToString(), section);
        }

        public void Debug(string message, string section = "")
        {
            Write(LogItemType.Debug, message, section);
        }

        public void Information(string message, string section = "")
        {
            Write(LogItemType.Information, message, section);
        }

        public void Warning(string message, string section = "")
        {
            Write(LogItemType.Warning, message, section);
        }

        public void Warning(string message, Exception exception, string section = "")
        {
            // Concatenation uses the exception's ToString, stack trace included; a null exception
            // leaves just message plus ": ".
            Write(LogItemType.Warning, message + ": " + exception, section);
        }

        public void Error(string message, string section = "")
        {
            Write(LogItemType.Error, message, section);
        }

        public void Error(string message, Exception exception, string section = "")
        {
            Write(LogItemType.Error, message + ": " + exception, section);
        }

        public void UnhandledException(Exception exception, string section = "")
        {
            Write(LogItemType.UnhandledException, exception, section);
        }

        public void UnhandledException(string message, Exception exception, string section = "")
        {
            Write(LogItemType.UnhandledException, message + ": " + exception, section);
        }

        public void SevereUnhandledException(string message, Exception exception, string section = "")
        {
            Write(LogItemType.Critical, message + ": " + exception, section);
        }

        /// <summary>
        /// Failure and UnhandledException map to Error and Critical maps to Fatal. Info,
        /// Information, Message, Notification and ConnectionMessage all fall to the default Info.
        /// </summary>
        private static LogLevel ToLevel(LogItemType type)
        {
            switch (type)
            {
                case LogItemType.Trace: return LogLevel.Trace;
                case LogItemType.Debug: return LogLevel.Debug;
                case LogItemType.Warning: return LogLevel.Warn;
                case LogItemType.Error:
                case LogItemType.Failure:
                case LogItemType.UnhandledException: return LogLevel.Error;
                case LogItemType.Critical: return LogLevel.Fatal;
                default: return LogLevel.Info;
            }
        }

        /// <summary>
        /// Immutable once built, so a copy handed out by Items can't change afterwards.
        /// </summary>
        private class LogItem : ILogItem
        {
            public LogItem(DateTime time, LogItemType type, string message, string section)
            {
                Date = time;
                Type = type;
                Message = message;
                Section = section;
            }

            public DateTime Date { get; }
            public LogItemType Type { get; }
            public string Message { get; }
            public string Section { get; }
        }
    }
}
