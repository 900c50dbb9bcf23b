// Stands in for Android.Bluetooth, Android.Net.Uri and Android.Util of Mono.Android.
using System;
using System.IO;

namespace Android.Bluetooth
{
    /// <summary>
    /// EldaDor.Android imports the namespace; the radio itself is Plugin.BLE's.
    /// </summary>
    public sealed class BluetoothAdapter : Java.Lang.Object
    {
    }
}

namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object
    {
        private readonly String _text;

        private Uri(String text)
        {
            _text = text;
        }

        public static Uri Parse(String text) => new Uri(text);

        /// <summary>
        /// "scheme:ssp#fragment", the scheme-specific part and fragment percent-encoded.
        /// </summary>
        public static Uri FromParts(String scheme, String ssp, String fragment)
        {
            String text = scheme + ":" + System.Uri.EscapeDataString(ssp ?? "");
            return new Uri(fragment == null ? text : text + "#" + System.Uri.EscapeDataString(fragment));
        }

        public override String ToString() => _text;
    }
}

namespace Android.Util
{
    public class AndroidRuntimeException : Exception
    {
        public AndroidRuntimeException(String message) : base(message)
        {
        }
    }

    public static class Log
    {
        /// <summary>
        /// Where the log lines go (logcat); the phone chooses, none by default.
        /// </summary>
        public static TextWriter Logcat { get; set; } = TextWriter.Null;

        public static Int32 Info(String tag, String msg)
        {
            String line = "I/" + tag + ": " + msg;
            lock (Logcat)
                Logcat.WriteLine(line);
            return line.Length;
        }
    }
}
