/*
 * Loads the logging configuration from a resource embedded in the app assembly; any failure is
 * written to the console instead of being thrown.
 */
using System;
using System.Reflection;

namespace EldaDor
{
    public static class Logger
    {
        public static void Initialize()
        {
            try
            {
                Logging.Extensions.Initialize(typeof(App).GetTypeInfo()
                        .Assembly.GetManifestResourceStream("EldaDor.NLog.config"));
            }
            catch(Exception)
            {
                Console.WriteLine($"The NLog configuration 'EldaDor.NLog.config' was not loaded properly.");
            }
        }
    }
}
