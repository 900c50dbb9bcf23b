/*
 * Hides the soft keyboard for the current activity and clears window focus, so no view keeps the
 * keyboard attached.
 */
using System;
using Android.Content;
using Android.Views.InputMethods;
using EldaDor.Droid.Implementations;
using EldaDor.PlatformInterfaces;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(KeyboardHelper))]
namespace EldaDor.Droid.Implementations
{
    [Android.Runtime.PreserveAttribute(AllMembers = true)]
    class KeyboardHelper : IKeyboardHelper
    {
        public void HideKeyboard()
        {
            // Any exception is swallowed, for example when there is no current activity, so hiding
            // is best effort.
            try
            {
                var activity = Platform.CurrentActivity;

                var inputManager = activity.GetSystemService(Context.InputMethodService) as InputMethodManager;
                if (inputManager == null) return;
                // The token is null when no view has focus.
                var windowToken = activity.CurrentFocus?.WindowToken;
                inputManager.HideSoftInputFromWindow(windowToken, HideSoftInputFlags.None);
                activity.Window?.DecorView.ClearFocus();
            }
            catch (Exception) { }
        }
    }
}
