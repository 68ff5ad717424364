using System;

namespace Velvivio.Toolkit.Logging
{
    /// <summary>
    /// One recorded line. ToString gives the form written to the log file.
    /// </summary>
    public class LogEntry
    {
        public LogEntry(DateTime date, LogLevelEnum level, string message)
        {
            Date = date;
            Level = level;
            Message = message;
        }

        public DateTime Date { get; }
        public LogLevelEnum Level { get; }
        public string Message { get; }

        public override string ToString() => $"{Date:yyyy-MM-dd HH:mm:ss} [{Level}] {Message}";
    }
}
