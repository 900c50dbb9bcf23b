// Stands in for Android.Runtime of Mono.Android: binding attributes and the resource id manager.
using System;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public Boolean AllMembers { get; set; }
    }

    public static class ResourceIdManager
    {
        /// <summary>
        /// Resource ids of libraries are fixed at build time here, so there is nothing to update.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}
