// Stand-in for Android.App.DownloadManager: downloads over the loopback-only HTTP stand-in to the request's file, then broadcasts completion.
using System.IO;
using System.Threading;
using Android.Content;

namespace Android.App
{
    /// <summary>Downloads files in the background.</summary>
    public partial class DownloadManager : Java.Lang.Object
    {
        public const string ActionDownloadComplete = "android.intent.action.DOWNLOAD_COMPLETE";
        public const string ExtraDownloadId = "extra_download_id";

        private static long _lastId;

        /// <summary>The paths of the files listed as finished downloads, oldest first.</summary>
        private static readonly System.Collections.Generic.List<string> Completed = new System.Collections.Generic.List<string>();

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register() => AppHost.SystemServices[Context.DownloadService] = c => new DownloadManager();

        /// <summary>Starts the download on a pool thread; ActionDownloadComplete with its id is broadcast when it ends, written or failed.</summary>
        public long Enqueue(Request request)
        {
            var id = Interlocked.Increment(ref _lastId);
            ThreadPool.QueueUserWorkItem(_ =>
            {
                var target = request.Destination?.Path;
                try
                {
                    var connection = (Java.Net.HttpURLConnection) new Java.Net.URL(request.Source.ToString()).OpenConnection();
                    using (var input = connection.InputStream)
                    {
                        if (target != null)
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(target));
                            using (var output = File.Create(target)) input.CopyTo(output);
                        }
                    }
                }
                catch (Java.IO.IOException e)
                {
                    Android.Util.Log.Warn("DownloadManager", "Download " + id + " failed: " + e.Message);
                }
                Application.Context.SendBroadcast(new Intent(ActionDownloadComplete).PutExtra(ExtraDownloadId, id));
            });
            return id;
        }

        /// <summary>Lists a file that is already there as a finished download; returns its id.</summary>
        public long AddCompletedDownload(string title, string description, bool isMediaScannerScannable, string mimeType, string path, long length, bool showNotification)
        {
            if (!File.Exists(path)) throw new Java.Lang.IllegalArgumentException("Invalid path: " + path);
            lock (Completed) Completed.Add(path);
            return Interlocked.Increment(ref _lastId);
        }

        /// <summary>What to download and where to.</summary>
        public partial class Request : Java.Lang.Object
        {
            public Request(Android.Net.Uri uri) => Source = uri;

            internal Android.Net.Uri Source { get; }

            internal Android.Net.Uri Destination { get; private set; }

            public string Title { get; private set; }

            public string Description { get; private set; }

            public string MimeType { get; private set; }

            public Request SetTitle(string title)
            {
                Title = title;
                return this;
            }

            public Request SetDescription(string description)
            {
                Description = description;
                return this;
            }

            public Request SetMimeType(string mimeType)
            {
                MimeType = mimeType;
                return this;
            }

            public Request SetDestinationUri(Android.Net.Uri uri)
            {
                Destination = uri;
                return this;
            }
        }
    }
}
