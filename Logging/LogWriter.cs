/*
 * Serializes all log writes and dispatches each one by level to the matching NlogLogger method.
 * One lazily created instance exists, and both its creation and every write take the same static
 * lock. Exceptions are turned into text before dispatch, and any error raised while writing is
 * swallowed so logging never throws to its caller.
 */
using System;
using System.Threading;

namespace Logging
{
    internal class LogWriter
    {
        private static LogWriter _logWriter;
        private static readonly Object LogLock = new Object();

        private LogWriter()
        {
        }

        /// <summary>
        /// Double-checked creation: the unlocked test skips the lock once the instance exists, and
        /// the second test inside the lock stops two racing threads from each building one.
        /// </summary>
        internal static LogWriter Instance()
        {
            if (_logWriter != null)
                return _logWriter;

            lock (LogLock)
            {
                if (_logWriter != null)
                    return _logWriter;

                var logWriter = new LogWriter();

                // Keeps the constructor's writes from being reordered after the publishing store,
                // so a thread reading the field without the lock never sees an incompletely built
                // object.
                Thread.MemoryBarrier();

                _logWriter = logWriter;
            }

            return _logWriter;
        }

        private void DoLog(Type objType, LogLevel level, Object message)
        {
            // Holding the lock during dispatch means only one thread at a time reaches NlogLogger,
            // whose shared logger field is overwritten on each call.
            lock (LogLock)
            {
                try
                {
                    switch (level)
                    {
                        case LogLevel.Trace:
                            NlogLogger.DoLogTrace(objType, message);
                            break;
                        case LogLevel.Debug:
                            NlogLogger.DoLogDebug(objType, message);
                            break;
                        case LogLevel.Info:
                            NlogLogger.DoLogInfo(objType, message);
                            break;
                        case LogLevel.Warn:
                            NlogLogger.DoLogWarn(objType, message);
                            break;
                        case LogLevel.Error:
                            NlogLogger.DoLogError(objType, message);
                            break;
                        case LogLevel.Fatal:
                            NlogLogger.DoLogFatal(objType, message);
                            break;
                    }
                }
                catch
                {
                    // ignored
                }
            }
        }

        internal void DoLog(Type objType, LogLevel level, String message)
        {
            DoLog(objType, level, (Object)message);
        }

        internal void DoLog(Type objType, LogLevel level, Exception exception)
        {
            // The exception is reduced to its messages and stack traces first, so the lower layers
            // only ever handle text.
            DoLog(objType, level, LogHelpers.ExceptionMessagesAndStackTraces(exception));
        }
    }
}
