/*
 * Lets shared code check whether Android system settings screens can be opened, and open them: app
 * details, Bluetooth, location and NFC. Each Can method resolves the settings action against the
 * current activity's package manager. Each Open method starts that action and returns false
 * instead of throwing when no activity handles it. Results come back as already completed tasks,
 * so the Can methods read .Result without blocking. On Android 12 (S) and later, Bluetooth
 * settings are reported as unavailable and Bluetooth LE is reported as usable without checking the
 * adapter.
 */
using Android.Content;
using Android.App;
using Android.Net;
using Android.OS;
using Plugin.CurrentActivity;
using System;
using System.Threading.Tasks;
using Plugin.BLE;
using Xamarin.Essentials;
using EldaDor.PlatformInterfaces;
using EldaDor.Droid.Implementations;

[assembly: Xamarin.Forms.Dependency(typeof(External))]
namespace EldaDor.Droid.Implementations
{
    public class External : IExternal
    {
        private const string BluetoothSettings = "android.settings.BLUETOOTH_SETTINGS";
        private const string LocationSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
        private const string AppDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
        private const string NfcSettings = "android.settings.NFC_SETTINGS";

        public bool CanOpenAppDetailsSettings()
        {
            // ResolveActivity returns a completed task, so .Result returns at once.
            return ResolveActivity(AppDetailsSettings).Result;
        }

        public Task<bool> OpenAppDetailsSettings()
        {
            bool started;

            try
            {
                Android.Content.Intent intent = new Android.Content.Intent(AppDetailsSettings);
                // The intent is started from the application context rather than an activity, and
                // Android requires the new-task flag in that case.
                intent.AddFlags(ActivityFlags.NewTask);
                // A "package:" URI carrying this app's package name makes the details screen show
                // this app rather than a list of apps.
                intent.SetData(Android.Net.Uri.FromParts("package", global::Android.App.Application.Context.PackageName, null));
                global::Android.App.Application.Context.StartActivity(intent);
                started = true;
            }
            catch (ActivityNotFoundException)
            {
                started = false;
            }

            return Task.FromResult(started);
        }

        public bool CanOpenBluetoothSettings()
        {
            // The && short-circuits, so on S and later the intent is never resolved and the result
            // is false.
            return Build.VERSION.SdkInt < BuildVersionCodes.S && ResolveActivity(BluetoothSettings).Result;
        }

        public Task<bool> OpenBluetoothSettings()
        {
            return StartActivity(BluetoothSettings);
        }

        public bool CanUseBluetoothLe()
        {
            // On S and later this returns true without reading IsOn; before S it depends on
            // whether the adapter is on.
            return Build.VERSION.SdkInt >= BuildVersionCodes.S || CrossBluetoothLE.Current.IsOn;
        }

        public bool CanOpenLocationSettings()
        {
            return ResolveActivity(LocationSettings).Result;
        }

        public Task<bool> OpenLocationSettings()
        {
            return StartActivity(LocationSettings);
        }

        public bool CanOpenNfcSettings()
        {
            return ResolveActivity(NfcSettings).Result;
        }

        public Task<bool> OpenNfcSettings()
        {
            return StartActivity(NfcSettings);
        }

        private static Task<bool> ResolveActivity(string settingsAction)
        {
            // The using block disposes the intent wrapper once resolution is done.
            using (Intent intent = new Intent(settingsAction))
            {
                // ResolveActivity returns null when no installed activity matches the action,
                // which becomes false here.
                var activity = intent.ResolveActivity(CrossCurrentActivity.Current.Activity.PackageManager);
                return Task.FromResult(activity != null);
            }
        }

        private static Task<bool> StartActivity(string settingsAction)
        {
            bool started;

            try
            {
                Intent intent = new Intent(settingsAction);
                // Started from the current activity, so no new-task flag is needed, unlike
                // OpenAppDetailsSettings.
                CrossCurrentActivity.Current.Activity.StartActivity(intent);
                started = true;
            }
            catch (ActivityNotFoundException)
            {
                started = false;
            }

            return Task.FromResult(started);
        }
    }
}
