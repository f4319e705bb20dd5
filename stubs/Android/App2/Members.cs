// Stand-in for the members of the host's classes that the app's own views, pages and helpers call: resources (colours, dimensions, drawables, raw), context services, activity content, intents, images and text of widgets.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;

namespace Android.Content.Res
{
    public partial class Resources
    {
        /// <summary>A colour resource as ARGB ("#RGB", "#ARGB", "#RRGGBB" or "#AARRGGBB").</summary>
        public Color GetColor(int id) => new Color(ParseColor((string) Value(id, "color")));

        internal static int ParseColor(string text)
        {
            var hex = text.Trim().TrimStart('#');
            if (hex.Length <= 4) hex = string.Concat(Array.ConvertAll(hex.ToCharArray(), c => new string(c, 2)));
            var value = uint.Parse(hex, NumberStyles.HexNumber);
            return (int) (hex.Length == 6 ? 0xFF000000 | value : value);
        }

        /// <summary>A dimension resource in pixels ("12dp", "14sp", "3px", "2dip").</summary>
        public float GetDimension(int id) => ParseDimension((string) Value(id, "dimen"), DisplayMetrics.Density);

        public int GetDimensionPixelSize(int id) => (int) Math.Round(GetDimension(id));

        internal static float ParseDimension(string text, float density)
        {
            text = text.Trim();
            var number = text.TrimEnd("abcdefghijklmnopqrstuvwxyz".ToCharArray());
            var value = float.Parse(number, CultureInfo.InvariantCulture);
            return text.EndsWith("px") ? value : value * density;
        }

        /// <summary>A drawable resource: a colour drawable for a colour, else a blank placeholder.</summary>
        public Drawable GetDrawable(int id) => new BlankDrawable(id);

        /// <summary>The bytes of a raw resource, from Resources/raw/name.*.</summary>
        public Stream OpenRawResource(int id)
        {
            var (_, name) = ResourceTable.GetName(id);
            var folder = global::System.IO.Path.Combine(ResourceTable.Root, "raw");
            var files = Directory.Exists(folder) ? Directory.GetFiles(folder, name + ".*") : new string[0];
            if (files.Length == 0) throw new NotFoundException("Raw resource not found: " + name);
            return File.OpenRead(files[0]);
        }
    }

    /// <summary>A drawable resource; nothing is drawn.</summary>
    public sealed class BlankDrawable : Drawable
    {
        public BlankDrawable(int id) => ResourceId = id;

        public int ResourceId { get; }

        public override int Opacity => (int) Format.Transparent;

        public override void Draw(Canvas canvas)
        {
        }

        public override void SetAlpha(int alpha)
        {
        }

        public override void SetColorFilter(ColorFilter colorFilter)
        {
        }
    }

    public partial class TypedArray
    {
        public string GetString(int index) => _values[index];

        public string GetText(int index) => _values[index];

        /// <summary>The items of a string array given as "@array/name".</summary>
        public string[] GetTextArray(int index)
        {
            var text = _values[index];
            if (text == null) return null;
            var value = ResourceTable.GetValue(text.TrimStart('@'), null);
            return value is string[] items ? items : new[] { text };
        }

        /// <summary>The id of a resource reference ("@drawable/name"), else the default.</summary>
        public int GetResourceId(int index, int defValue)
        {
            var text = _values[index];
            if (text == null || !text.StartsWith("@")) return defValue;
            var key = text.Substring(1).Replace("+", "");
            var slash = key.IndexOf('/');
            var id = ResourceTable.GetId(key.Substring(0, slash), key.Substring(slash + 1));
            return id == 0 ? defValue : id;
        }

        public Color GetColor(int index, Color defValue) => _values[index] == null ? defValue : new Color(Resources.ParseColor(_values[index]));

        public int GetDimensionPixelSize(int index, int defValue) =>
            _values[index] == null ? defValue : (int) Math.Round(Resources.ParseDimension(_values[index], Android.App.AppHost.Density));

        public float GetDimension(int index, float defValue) =>
            _values[index] == null ? defValue : Resources.ParseDimension(_values[index], Android.App.AppHost.Density);
    }
}

namespace Android.Content
{
    public abstract partial class Context
    {
        public const string DownloadService = "download";
        public const string LocationService = "location";

        public Color GetColor(int id) => Resources.GetColor(id);

        public Drawable GetDrawable(int id) => Resources.GetDrawable(id);

        public virtual PackageManager PackageManager => new PackageManager(this);

        public virtual ContentResolver ContentResolver => new ContentResolver();

        public virtual void UnregisterReceiver(BroadcastReceiver receiver)
        {
        }
    }

    /// <summary>Opens content addresses (here file paths and file:// or content:// addresses of files).</summary>
    public partial class ContentResolver : Java.Lang.Object
    {
        public Android.OS.ParcelFileDescriptor OpenFileDescriptor(Android.Net.Uri uri, string mode)
        {
            var text = uri.ToString();
            var path = text.StartsWith("file://") ? text.Substring(7) : text.StartsWith("content://") ? "/" + text.Substring(10).Substring(text.Substring(10).IndexOf('/') + 1) : text;
            if (!File.Exists(path)) throw new Java.IO.FileNotFoundException(path);
            return new Android.OS.ParcelFileDescriptor(path);
        }
    }

    /// <summary>Flags of an intent that starts an activity.</summary>
    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        ClearTop = 0x4000000,
        NewTask = 0x10000000
    }

    public partial class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionOpenDocument = "android.intent.action.OPEN_DOCUMENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraIntent = "android.intent.extra.INTENT";

        /// <summary>The data address, or null.</summary>
        public Android.Net.Uri Data { get; set; }

        public string Type { get; private set; }

        public ActivityFlags Flags { get; private set; }

        public List<string> Categories { get; } = new List<string>();

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent AddCategory(string category)
        {
            Categories.Add(category);
            return this;
        }

        public Intent PutExtra(string name, bool value)
        {
            Extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, long value)
        {
            Extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            Extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, Android.OS.IParcelable value)
        {
            Extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, Java.Lang.Object value)
        {
            Extras[name] = value;
            return this;
        }

        public long GetLongExtra(string name, long defaultValue) => Extras.TryGetValue(name, out var v) && v is long l ? l : defaultValue;

        public string GetStringExtra(string name) => Extras.TryGetValue(name, out var v) ? v as string : null;

        /// <summary>An intent that lets the user pick the app for the target.</summary>
        public static Intent CreateChooser(Intent target, string title) =>
            new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);
    }
}

namespace Android.Content.PM
{
    /// <summary>What package information to give.</summary>
    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1,
        Signatures = 64
    }

    /// <summary>A package signature.</summary>
    public partial class Signature : Java.Lang.Object
    {
        public Signature(string chars) => Chars = chars;

        private string Chars { get; }

        public string ToCharsString() => Chars;
    }

    /// <summary>Facts about a package.</summary>
    public partial class PackageInfo : Java.Lang.Object
    {
        public string PackageName;
        public string VersionName;
        public IList<Signature> Signatures;
    }

    /// <summary>Activity found for an intent.</summary>
    public partial class ResolveInfo : Java.Lang.Object
    {
    }

    /// <summary>The installed packages: only this app, version from the manifest; archives are not read.</summary>
    public partial class PackageManager : Java.Lang.Object
    {
        private readonly Context _context;

        internal PackageManager(Context context) => _context = context;

        /// <summary>No package of that name is installed.</summary>
        public partial class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != _context.PackageName) throw new NameNotFoundException(packageName);
            return new PackageInfo { PackageName = packageName, VersionName = Android.App.AppHost.VersionName, Signatures = new List<Signature>() };
        }

        public PackageInfo GetPackageInfo(string packageName, int flags) => GetPackageInfo(packageName, (PackageInfoFlags) flags);

        /// <summary>The package of an archive file: none can be read here.</summary>
        public PackageInfo GetPackageArchiveInfo(string archiveFilePath, PackageInfoFlags flags) => null;

        /// <summary>The activities that take an intent: none outside the app.</summary>
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, int flags) => new List<ResolveInfo>();
    }
}

namespace Android.App
{
    internal static partial class AppHost
    {
        /// <summary>The app's version from the manifest (android:versionName), else "1.0".</summary>
        public static string VersionName
        {
            get
            {
                var manifest = System.IO.Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml");
                var version = File.Exists(manifest)
                    ? (string) System.Xml.Linq.XDocument.Load(manifest).Root?.Attribute(System.Xml.Linq.XName.Get("versionName", "http://schemas.android.com/apk/res/android"))
                    : null;
                return version ?? "1.0";
            }
        }
    }

    /// <summary>A background part of the app.</summary>
    public abstract partial class Service : Android.Content.ContextWrapper
    {
        protected Service() : base((Android.Content.Context) null)
        {
        }
    }

    /// <summary>Downloads files; nothing is fetched outside this machine, so a download never completes.</summary>
    public partial class DownloadManager : Java.Lang.Object
    {
        public const string ActionDownloadComplete = "android.intent.action.DOWNLOAD_COMPLETE";
        public const string ExtraDownloadId = "extra_download_id";

        private long _next;

        /// <summary>The requests queued.</summary>
        public List<Request> Requests { get; } = new List<Request>();

        public long Enqueue(Request request)
        {
            Requests.Add(request);
            return ++_next;
        }

        /// <summary>Lists a file that the app made in the downloads.</summary>
        public long AddCompletedDownload(string title, string description, bool isMediaScannerScannable, string mimeType, string path, long length, bool showNotification) => ++_next;

        public partial class Request : Java.Lang.Object
        {
            public Request(Android.Net.Uri uri) => Uri = uri;

            public Android.Net.Uri Uri { get; }
            public string MimeType { get; private set; }
            public string Title { get; private set; }
            public string Description { get; private set; }
            public Android.Net.Uri Destination { get; private set; }

            public Request SetMimeType(string mimeType)
            {
                MimeType = mimeType;
                return this;
            }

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

            public Request SetDestinationUri(Android.Net.Uri uri)
            {
                Destination = uri;
                return this;
            }
        }
    }

    public partial class Activity
    {
        public LayoutInflater LayoutInflater => LayoutInflater.From(this);

        /// <summary>The theme style id set last.</summary>
        public int ThemeResId { get; private set; }

        public virtual void SetTheme(int resid) => ThemeResId = resid;

        public void OverridePendingTransition(int enterAnim, int exitAnim)
        {
        }

        /// <summary>Finishes this activity and the ones below it.</summary>
        public void FinishAffinity()
        {
            foreach (var activity in Stack.ToArray()) activity.Finish();
        }
    }
}

namespace Android
{
    public sealed partial class Resource
    {
        /// <summary>Framework animations.</summary>
        public sealed partial class Animation
        {
            public const int FadeIn = 17432576;
            public const int FadeOut = 17432577;
        }
    }
}

namespace Android.OS
{
    /// <summary>The shared storage: a folder "storage" in the data folder.</summary>
    public static partial class Environment
    {
        public static Java.IO.File ExternalStorageDirectory
        {
            get
            {
                var dir = System.IO.Path.Combine(Android.App.AppHost.DataDir, "storage");
                Directory.CreateDirectory(dir);
                return new Java.IO.File(dir);
            }
        }
    }

    public sealed partial class Parcel
    {
        public void WriteString(string val) => _values.Add(val);

        public string ReadString() => (string) _values[_position++];

        public void WriteDouble(double val) => _values.Add(val);

        public double ReadDouble() => (double) _values[_position++];

        public void WriteFloat(float val) => _values.Add(val);

        public float ReadFloat() => (float) _values[_position++];

        public void WriteFloatArray(float[] val) => _values.Add(val);

        public float[] CreateFloatArray() => (float[]) _values[_position++];
    }

    public partial class Vibrator
    {
        public void Cancel()
        {
        }
    }
}

namespace Android.Locations
{
    public partial class LocationManager
    {
        /// <summary>Location is off on this machine.</summary>
        public bool IsLocationEnabled => false;
    }
}

namespace Java.IO
{
    /// <summary>A file was not found.</summary>
    public partial class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message) : base(message) { }
    }
}

namespace Android.Graphics
{
    /// <summary>A point with integer coordinates.</summary>
    public partial class Point : Java.Lang.Object
    {
        public int X;
        public int Y;

        public Point()
        {
        }

        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }
    }
}

namespace Java.Lang
{
    public partial class Object
    {
        /// <summary>This object as another host type, or null.</summary>
        public T JavaCast<T>() where T : class => this as T;
    }
}

namespace Android.Net
{
    public abstract partial class Uri
    {
        /// <summary>An address from its text.</summary>
        public static Uri Parse(string uriString) => new StringUri(uriString);

        private sealed class StringUri : Uri
        {
            private readonly string _text;

            public StringUri(string text) => _text = text;

            public override string ToString() => _text;
        }
    }
}

namespace Android.Views
{
    public partial class Display
    {
        /// <summary>The whole screen's size in pixels.</summary>
        public void GetRealSize(Point outSize)
        {
            outSize.X = Android.App.AppHost.WindowWidth;
            outSize.Y = Android.App.AppHost.WindowHeight;
        }
    }
}

namespace Android.Widget
{
    public partial class TextView
    {
        /// <summary>The face of the text.</summary>
        public Typeface Typeface { get; private set; } = Typeface.Default;

        public void SetTypeface(Typeface tf) => Typeface = tf;

        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = Typeface.DefaultFromStyle(style);
    }
}
