/*
 * Android application subclass the runtime can build from a Java handle.
 */
namespace CoreLibrary
{
    public class Application : Android.App.Application
    {
        /// <summary>
        /// Passes the JNI handle and ownership unchanged to the base.
        /// </summary>
        public Application(System.IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer) { }
    }
}
