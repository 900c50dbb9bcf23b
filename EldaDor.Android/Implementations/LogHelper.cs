/*
 * Sends each log message to Android logcat at Info level, tagged EldaDorDroid.
 */
using EldaDor.Interfaces;

namespace EldaDor.Droid.Implementations
{
    public class LogHelper : ILogHelper
    {
        public void WriteLine(string message)
        {
            global::Android.Util.Log.Info("EldaDorDroid", message);
        }
    }
}
