using EldaDor.PlatformInterfaces;
using Language;
using Xamarin.Forms;

namespace EldaDor.Helpers
{
    /// <summary>
    /// Toasts through the platform's IMessage, dialogs on the main page.
    /// </summary>
    public static class AlertMessage
    {
        /// <summary>
        /// How long a short toast stays on screen.
        /// </summary>
        public const int ShortDelayInMilliseconds = 2000;

        public static void ShowLong(string message)
        {
            Device.BeginInvokeOnMainThread(() => App.GetService<IMessage>().ShowAlertLong(message));
        }

        public static void ShowShort(string message)
        {
            Device.BeginInvokeOnMainThread(() => App.GetService<IMessage>().ShowAlertShort(message));
        }

        public static void ShowInfoDialog(string message)
        {
            ShowDialog(message);
        }

        public static void ShowErrorDialog(string message)
        {
            ShowDialog(message);
        }

        private static void ShowDialog(string message)
        {
            Device.BeginInvokeOnMainThread(async () => await Application.Current.MainPage.DisplayAlert(string.Empty, message, Strings.Ok));
        }
    }
}
