/*
 * Flattens an exception chain into one text block for the log. The outer exception's message and
 * stack trace come first, followed by each inner exception in order, numbered by depth.
 */
using System;

namespace Logging
{
    public static class LogHelpers
    {
        public static String ExceptionMessagesAndStackTraces(Exception exception)
        {
            var exMsg = "\nException: " + exception.Message +
                "\nException StackTrace: " + exception.StackTrace;

            var innerException = exception.InnerException;
            // Numbers inner exceptions by depth: with two nested inners, lines read "1. Inner
            // Exception" and "2. Inner Exception", ending when InnerException is null.
            var increment = 1;

            while (innerException != null)
            {
                exMsg = exMsg + String.Format("\n{0}. Inner Exception: {1}", increment, innerException.Message) +
                    String.Format("\n{0}. Inner Exception StackTrace: {1}", increment, innerException.StackTrace);

                innerException = innerException.InnerException;
                increment = increment + 1;
            }

            return exMsg;
        }
    }
}
