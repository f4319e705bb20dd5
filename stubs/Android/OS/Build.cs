// Stand-in for Android.OS.Build: the host reports API level 28.
namespace Android.OS
{
    /// <summary>API levels.</summary>
    public enum BuildVersionCodes
    {
        M = 23,
        N = 24,
        NMr1 = 25,
        O = 26,
        OMr1 = 27,
        P = 28
    }

    /// <summary>Information about the host build.</summary>
    public static partial class Build
    {
        /// <summary>Version information.</summary>
        public static partial class VERSION
        {
            /// <summary>The API level of the host.</summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }
}
