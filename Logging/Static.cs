using System;

namespace Logging
{
    /// <summary>
    /// Logging entry points for code that has only a Type and no instance, such as static members.
    /// They pass through the same LogManager path as the extension methods.
    /// </summary>
    public static class Static
    {
        public static void LogError(Type objType, Exception exception)
        {
            LogManager.DoLog(objType, LogLevel.Error, exception);
        }

        public static void LogError(Type objType, String format, params Object[] parameter)
        {
            // Unlike the extension methods, this always calls String.Format, even with no
            // parameters, so a literal "{x}" in the text raises FormatException to the caller.
            LogManager.DoLog(objType, LogLevel.Error, String.Format(format, parameter));
        }

        public static void LogWarn(Type objType, String format, params Object[] parameter)
        {
            LogManager.DoLog(objType, LogLevel.Warn, String.Format(format, parameter));
        }

        public static void LogInfo(Type objType, String format, params Object[] parameter)
        {
            LogManager.DoLog(objType, LogLevel.Info, String.Format(format, parameter));
        }

        public static void LogDebug(Type objType, String format, params Object[] parameter)
        {
            LogManager.DoLog(objType, LogLevel.Debug, String.Format(format, parameter));
        }

        public static void LogTrace(Type objType, String format, params Object[] parameter)
        {
            LogManager.DoLog(objType, LogLevel.Trace, String.Format(format, parameter));
        }
    }
}
