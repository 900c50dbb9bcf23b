/*
 * Shows a message as an Android toast on the application context, with either a long or a short
 * display time.
 */
using Android.App;
using Android.Widget;
using EldaDor.Droid.Implementations;
using EldaDor.PlatformInterfaces;

[assembly: Xamarin.Forms.Dependency(typeof(Message))]
namespace EldaDor.Droid.Implementations
{
    public class Message : IMessage
    {
        public void ShowAlertLong(string message)
        {
            // The ?. skips Show if MakeText returns null.
            Toast.MakeText(Application.Context, message, ToastLength.Long)?.Show();
        }

        public void ShowAlertShort(string message)
        {
            Toast.MakeText(Application.Context, message, ToastLength.Short)?.Show();
        }
    }
}
