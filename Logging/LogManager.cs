/*
 * Internal facade through which every public logging call reaches the single LogWriter instance.
 */
using System;

namespace Logging
{
    internal static class LogManager
    {
        /// <summary>
        /// Captured once at type initialization, so all calls share the same writer and its lock.
        /// </summary>
        private static readonly LogWriter LogWriter = LogWriter.Instance();

        internal static void DoLog(Type objType, LogLevel level, String message)
        {
            LogWriter.DoLog(objType, level, message);
        }

        internal static void DoLog(Type objType, LogLevel level, Exception exception)
        {
            LogWriter.DoLog(objType, level, exception);
        }
    }
}
