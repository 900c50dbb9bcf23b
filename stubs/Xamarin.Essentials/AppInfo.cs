// Stands in for Xamarin.Essentials.AppInfo: the name and version of the installed app's assembly.
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        /// <summary>The app's own assembly; the phone sets it to the app it starts.</summary>
        public static Assembly AppAssembly { get; set; } = Assembly.GetEntryAssembly();

        public static string Name =>
            AppAssembly?.GetCustomAttribute<AssemblyTitleAttribute>()?.Title ?? AppAssembly?.GetName().Name;

        public static string VersionString =>
            AppAssembly?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion.Split('+')[0]
            ?? AppAssembly?.GetName().Version?.ToString(3);
    }
}
