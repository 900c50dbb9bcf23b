/*
 * Offers the public entry points for loading an NLog configuration and for logging against any
 * object, plus a small mapping helper. Every log call takes the runtime type of the receiver as
 * the logger identity, builds the text and hands it to LogManager.DoLog, which routes it through
 * the shared LogWriter. Initialize must run before logging for the configured targets and levels
 * to apply.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;
using NLog;
using NLog.Config;

namespace Logging
{
    public static class Extensions
    {
        /// <summary>
        /// Reads the stream as an NLog XML configuration and installs it globally; any failure
        /// while parsing or applying is swallowed and reported only as false.
        /// </summary>
        public static Boolean Initialize(Stream stream)
        {
            try
            {
                NLog.LogManager.Configuration = new XmlLoggingConfiguration(XmlReader.Create(stream), null);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The source must be non-null because its GetType supplies the logger name; the exception
        /// is flattened to text, including every inner exception, further down.
        /// </summary>
        public static void LogError<T>(this T source, Exception exception)
        {
            Logging.LogManager.DoLog(source.GetType(), Logging.LogLevel.Error, exception);
        }

        public static void LogError<T>(this T source, String message, params Object[] parameters)
        {
            Logging.LogManager.DoLog(source.GetType(), Logging.LogLevel.Error, message.WithParameters(parameters));
        }

        public static void LogWarn<T>(this T source, String message, params Object[] parameters)
        {
            Logging.LogManager.DoLog(source.GetType(), Logging.LogLevel.Warn, message.WithParameters(parameters));
        }

        public static void LogInfo<T>(this T source, String message, params Object[] parameters)
        {
            Logging.LogManager.DoLog(source.GetType(), Logging.LogLevel.Info, message.WithParameters(parameters));
        }

        /// <summary>
        /// Without a text the calling member's name is logged.
        /// </summary>
        public static void LogInfo<T>(this T source, [CallerMemberName] String callerName = "")
        {
            Logging.LogManager.DoLog(source.GetType(), Logging.LogLevel.Info, callerName);
        }

        public static void LogDebug<T>(this T source, String message, params Object[] parameters)
        {
            Logging.LogManager.DoLog(source.GetType(), Logging.LogLevel.Debug, message.WithParameters(parameters));
        }

        public static void LogTrace<T>(this T source, String message, params Object[] parameters)
        {
            Logging.LogManager.DoLog(source.GetType(), Logging.LogLevel.Trace, message.WithParameters(parameters));
        }

        /// <summary>
        /// Applies the mapper to the receiver and returns its result, so s.With(v =&gt; v.Length)
        /// on "abc" yields 3.
        /// </summary>
        public static TResult With<TBasis, TResult>(this TBasis basis, Func<TBasis, TResult> mapper)
        {
            return mapper(basis);
        }

        /// <summary>
        /// With no parameters the message is returned untouched, so braces such as "{x}" stay
        /// literal; with parameters String.Format runs, and its FormatException reaches the caller
        /// before LogWriter's catch.
        /// </summary>
        private static String WithParameters(this String message, params Object[] parameters)
        {
            return parameters.Length == 0 ? message : String.Format(message, parameters);
        }
    }
}
