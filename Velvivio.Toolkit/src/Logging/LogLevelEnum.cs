/*
 * Severity of a log entry, shown in brackets in each written line.
 */
namespace Velvivio.Toolkit.Logging
{
    public enum LogLevelEnum
    {
        Info,
        Warning,
        Error
    }
}
