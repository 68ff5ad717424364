using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xamarin.Essentials;

namespace Velvivio.Toolkit.Logging
{
    /// <summary>
    /// App-wide log. Each entry is kept in memory, newest last, and appended to velvivio.log in the
    /// app data folder, so the logs page can show this session's entries and earlier ones.
    /// Logging never throws: when the file cannot be written, the entry stays in memory only.
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// Older entries are dropped from memory beyond this count; the file keeps them all.
        /// </summary>
        private const int MaxEntriesInMemory = 1000;

        private const string FileName = "velvivio.log";

        private static readonly object Lock = new object();
        private static readonly List<LogEntry> LogEntries = new List<LogEntry>();
        private static string? _filePath;

        /// <summary>
        /// Full path of the log file, or empty when the app data folder cannot be reached.
        /// </summary>
        public static string FilePath
        {
            get
            {
                if (_filePath == null)
                {
                    try
                    {
                        _filePath = Path.Combine(FileSystem.AppDataDirectory, FileName);
                    }
                    catch (Exception)
                    {
                        _filePath = string.Empty;
                    }
                }

                return _filePath;
            }
        }

        /// <summary>
        /// A copy, so the caller may enumerate it while other threads keep logging.
        /// </summary>
        public static IList<LogEntry> Entries
        {
            get
            {
                lock (Lock)
                {
                    return LogEntries.ToList();
                }
            }
        }

        public static void Info(string message) => Log(LogLevelEnum.Info, message);

        public static void Warning(string message) => Log(LogLevelEnum.Warning, message);

        /// <summary>
        /// The exception's type and message follow the text on the same line.
        /// </summary>
        public static void Error(string message, Exception? exception = null)
            => Log(LogLevelEnum.Error, exception == null ? message : $"{message}: {exception.GetType().Name}: {exception.Message}");

        public static void Log(LogLevelEnum level, string message)
        {
            var entry = new LogEntry(DateTime.Now, level, message);

            lock (Lock)
            {
                LogEntries.Add(entry);

                if (LogEntries.Count > MaxEntriesInMemory)
                {
                    LogEntries.RemoveAt(0);
                }

                var filePath = FilePath;

                if (filePath.Length == 0)
                {
                    return;
                }

                try
                {
                    File.AppendAllText(filePath, entry + System.Environment.NewLine);
                }
                catch (Exception)
                {
                    // The entry is still kept in memory.
                }
            }
        }
    }
}
