// Stand-in for Android.Support.V4.Content.FileProvider: content: URIs for the app's files, read back by the ContentResolver.
using Android.Content;

namespace Android.Support.V4.Content
{
    /// <summary>Shares files through content://authority/files/path URIs.</summary>
    public partial class FileProvider : Java.Lang.Object
    {
        private const string Root = "files";

        /// <summary>A content URI for the file under the authority.</summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) =>
            Android.Net.Uri.Parse("content://" + authority + "/" + Root + new System.Uri(file.AbsolutePath).AbsolutePath);

        /// <summary>The file path of a file: URI or of a URI made here, else null.</summary>
        internal static string PathOf(Android.Net.Uri uri)
        {
            if (uri?.Scheme == "file") return uri.Path;
            if (uri?.Scheme == "content" && uri.Path.StartsWith("/" + Root + "/")) return uri.Path.Substring(Root.Length + 1);
            return null;
        }
    }
}
