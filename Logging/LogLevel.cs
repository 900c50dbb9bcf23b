/*
 * Severity levels, ordered from least to most severe.
 */
namespace Logging
{
    internal enum LogLevel
    {
        Trace,
        Debug,
        Info,
        Warn,
        Error,
        Fatal
    }
}
