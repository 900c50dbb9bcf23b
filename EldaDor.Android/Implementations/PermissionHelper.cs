/*
 * Asks for Android runtime permissions through Xamarin.Essentials, picking the permission by OS
 * version. Each method checks the status first and shows a request only when it is not already
 * granted. For Bluetooth, Android 12 and later use BluetoothSPermission (scan and connect), while
 * earlier versions ask for location while in use, which Bluetooth LE scanning needed there.
 * Storage read is treated as granted on Android 13 and later without asking.
 */
using System;
using Android.Bluetooth;
using Android.OS;
using Xamarin.Essentials;
using Android;
using System.Collections.Generic;
using static Xamarin.Essentials.Permissions;
using Java.Lang;
using System.Threading.Tasks;
using EldaDor.PlatformInterfaces;
using Xamarin.Forms;
using EldaDor.Droid.Implementations;

[assembly: Dependency(typeof(PermissionHelper))]
namespace EldaDor.Droid.Implementations
{
    public class PermissionHelper : IPermissionHelper
    {
        public async Task<PermissionStatus> CheckAndRequestBluetoothPermissions()
        {
            PermissionStatus status;
            if (Build.VERSION.SdkInt >= BuildVersionCodes.S)
            {
                status = await CheckStatusAsync<BluetoothSPermission>();
                if (status == PermissionStatus.Granted)
                    return status;

                // The returned status may still be Denied or another non-granted value; the caller
                // decides what to do with it.
                status = await RequestAsync<BluetoothSPermission>();
            }
            else
            {
                status = await CheckStatusAsync<Permissions.LocationWhenInUse>();
                if (status == PermissionStatus.Granted)
                    return status;

                status = await RequestAsync<Permissions.LocationWhenInUse>();
            }
            return status;
        }

        public async Task<bool> CheckAndRequestStorageReadAsync()
        {
            // From Tiramisu (Android 13) on, the method returns true without checking or
            // requesting.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
                return true;

            var status = await CheckStatusAsync<Permissions.StorageRead>();

            if (status != PermissionStatus.Granted)
                status = await RequestAsync<Permissions.StorageRead>();

            return status == PermissionStatus.Granted;
        }
    }

    public class BluetoothSPermission : BasePlatformPermission
    {
        /// <summary>
        /// Each tuple is marked runtime, so both permissions are requested from the user. The
        /// property builds a new array on every read.
        /// </summary>
        public override (string androidPermission, bool isRuntime)[]
          RequiredPermissions =>
          new List<(string androidPermission, bool isRuntime)>
          {
                    (
                        "android.permission.BLUETOOTH_SCAN",
                        true
                    ),
                    (
                        "android.permission.BLUETOOTH_CONNECT",
                        true
                    )
          }.ToArray();
    }
}
