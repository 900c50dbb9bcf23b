/*
 * Reads one named manifest resource of an assembly into a single string.
 */
using System.IO;
using System.Reflection;
using System.Text;

namespace EldaDor.Helpers
{
    public static class ResourceLoader
    {
        /// <summary>
        /// The embedded resource as UTF-8 text.
        /// </summary>
        public static string GetEmbeddedResourceString(Assembly assembly, string resourceName)
        {
            // An unknown resource name gives a null stream, and the StreamReader constructor
            // throws ArgumentNullException for it.
            using (var stream = assembly.GetManifestResourceStream(resourceName))
            using (var reader = new StreamReader(stream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
