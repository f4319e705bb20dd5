// Stand-in for Android.Content.ContentResolver: opens file: URIs and this app's FileProvider content: URIs as files.
using Android.OS;

namespace Android.Content
{
    /// <summary>Access to content by URI.</summary>
    public partial class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver App = new ContentResolver();

        private ContentResolver()
        {
        }

        /// <summary>A descriptor of the file behind the URI; Java.IO.FileNotFoundException when there is none.</summary>
        public ParcelFileDescriptor OpenFileDescriptor(Android.Net.Uri uri, string mode)
        {
            var path = Android.Support.V4.Content.FileProvider.PathOf(uri);
            if (path == null || (mode.StartsWith("r") && !System.IO.File.Exists(path))) throw new Java.IO.FileNotFoundException("No content provider: " + uri);
            return new ParcelFileDescriptor(new Java.IO.FileDescriptor(path));
        }
    }
}
