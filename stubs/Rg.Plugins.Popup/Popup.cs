// Stands in for Rg.Plugins.Popup.Popup on Android: the activity sets up the popup layer.
#if NET
namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        /// <summary>The popups are drawn by the phone over whatever activity is shown: nothing to set up.</summary>
        public static void Init(global::Android.Content.Context context, global::Android.OS.Bundle bundle)
        {
        }
    }
}
#endif
