using Android.App;
using Android.Content;
using Android.OS;

namespace EldaDor.Droid
{
    /// <summary>
    /// The launcher activity; a tag with one of the sensors' NDEF record types starts it or reaches it.
    /// </summary>
    [Activity(MainLauncher = true, Exported = true, LaunchMode = LaunchMode.SingleTop)]
    [IntentFilter(new[] { "android.nfc.action.NDEF_DISCOVERED" }, Categories = new[] { "android.intent.category.DEFAULT" },
        DataScheme = "vnd.android.nfc", DataHost = "ext", DataPathPrefix = "/belmetec.de:logger:g-log")]
    [IntentFilter(new[] { "android.nfc.action.NDEF_DISCOVERED" }, Categories = new[] { "android.intent.category.DEFAULT" },
        DataScheme = "vnd.android.nfc", DataHost = "ext", DataPathPrefix = "/belmetec.de:logv02:glog2")]
    public class MainActivity : FormsAppOemActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState, App.OemAppType.BelmetecGlog);
        }
    }
}
