/*
 * Reports whether the device's Android API level is at least a given release, each check comparing
 * Build.VERSION.SdkInt with a version code, so later releases also pass.
 */
using Android.OS;


namespace CoreLibrary.Utils
{
    public class BuildHelper
    {
        public static bool IsAtLeastAPI28()
        {
            return Build.VERSION.SdkInt >= BuildVersionCodes.P; // 28
        }

        public static bool IsAtLeastAPI26()
        {
            return Build.VERSION.SdkInt >= BuildVersionCodes.O; // 26
        }

        public static bool IsAtLeastAPI25()
        {
            return Build.VERSION.SdkInt >= BuildVersionCodes.NMr1; // 25
        }

        public static bool IsAtLeastAPI24()
        {
            return Build.VERSION.SdkInt >= BuildVersionCodes.N; // 24
        }

        public static bool IsAtLeastAPI23()
        {
            // Permissions and Helper branch on this check.
            return Build.VERSION.SdkInt >= BuildVersionCodes.M; // 23
        }
    }
}
