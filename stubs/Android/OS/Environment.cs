// Stand-in for Android.OS.Environment: the external storage folder, under the data folder.
namespace Android.OS
{
    /// <summary>Where shared storage lives.</summary>
    public partial class Environment : Java.Lang.Object
    {
        /// <summary>The data folder's "storage" subfolder (created when asked for).</summary>
        public static Java.IO.File ExternalStorageDirectory
        {
            get
            {
                var dir = System.IO.Path.Combine(Android.App.AppHost.DataDir, "storage");
                System.IO.Directory.CreateDirectory(dir);
                return new Java.IO.File(dir);
            }
        }
    }
}
