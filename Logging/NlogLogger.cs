/*
 * Writes messages to NLog, one method per severity level. Each call looks up the NLog logger named
 * after the calling type's readable name and stores it in a shared static field. The message is
 * converted to text only after the level is confirmed enabled, so disabled levels skip the
 * ToString work. The callers shown reach these methods only while LogWriter holds its lock.
 */
using System;
using NLog;

namespace Logging
{
    internal static class NlogLogger
    {
        /// <summary>
        /// Overwritten on every call; it holds whichever logger was used last.
        /// </summary>
        private static Logger _logger;

        internal static void DoLogTrace(Type objType, Object message)
        {
            // A null message throws here on ToString; through LogWriter that error is caught and
            // the entry is dropped.
            _logger = NLog.LogManager.GetLogger(objType.GetFriendlyName());

            if (_logger.IsTraceEnabled)
                _logger.Trace(message.ToString());
        }

        internal static void DoLogDebug(Type objType, Object message)
        {
            _logger = NLog.LogManager.GetLogger(objType.GetFriendlyName());

            if (_logger.IsDebugEnabled)
                _logger.Debug(message.ToString());
        }

        internal static void DoLogInfo(Type objType, Object message)
        {
            _logger = NLog.LogManager.GetLogger(objType.GetFriendlyName());

            if (_logger.IsInfoEnabled)
                _logger.Info(message.ToString());
        }

        internal static void DoLogWarn(Type objType, Object message)
        {
            _logger = NLog.LogManager.GetLogger(objType.GetFriendlyName());

            if (_logger.IsWarnEnabled)
                _logger.Warn(message.ToString());
        }

        internal static void DoLogError(Type objType, Object message)
        {
            _logger = NLog.LogManager.GetLogger(objType.GetFriendlyName());

            if (_logger.IsErrorEnabled)
                _logger.Error(message.ToString());
        }

        internal static void DoLogFatal(Type objType, Object message)
        {
            _logger = NLog.LogManager.GetLogger(objType.GetFriendlyName());

            if (_logger.IsFatalEnabled)
                _logger.Fatal(message.ToString());
        }
    }
}
