// Stands in for Plugin.Permissions and Plugin.CurrentActivity (Android only, so for the net10.0 build).
#if NET
namespace Plugin.Permissions
{
    public class PermissionsImplementation
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        /// <summary>
        /// The app asks for permissions through Xamarin.Essentials only, so no request of this
        /// plugin ever waits for a result.
        /// </summary>
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, global::Android.Content.PM.Permission[] grantResults)
        {
        }
    }
}

namespace Plugin.CurrentActivity
{
    public class CrossCurrentActivity
    {
        public static CrossCurrentActivity Current { get; } = new CrossCurrentActivity();

        /// <summary>
        /// The foreground activity; the host sets it when the activity resumes.
        /// </summary>
        public global::Android.App.Activity Activity { get; set; }
    }
}
#endif
