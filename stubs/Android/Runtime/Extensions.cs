// Stand-in for Android.Runtime's GeneratedEnumAttribute and ResourceIdManager: markers, no JNI.
using System;

namespace Android.Runtime
{
    /// <summary>Marks a parameter or return value as a bound Java enum.</summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed partial class GeneratedEnumAttribute : Attribute
    {
    }

    /// <summary>Keeps library resource ids in step with the app's (they already are here).</summary>
    public static partial class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}
