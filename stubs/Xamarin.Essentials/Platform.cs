// Stands in for Xamarin.Essentials.Platform on Android: the activity in the foreground.
#if NET
namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>The foreground activity; the phone sets it when it starts or resumes one.</summary>
        public static global::Android.App.Activity CurrentActivity { get; set; }
    }
}
#endif
