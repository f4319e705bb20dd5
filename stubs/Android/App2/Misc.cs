// Stand-in for smaller host parts the app uses: HandlerThread, style spans, sound (silent), assets, file provider, drawable tints, ActivityManager, weak references.
using System;
using System.IO;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using Path = System.IO.Path;

namespace Java.Lang
{
    public partial class Thread
    {
        /// <summary>A new thread that runs Run once started.</summary>
        protected Thread(string threadName) => _thread = new System.Threading.Thread(Run) { Name = threadName, IsBackground = true };

        public void Start() => _thread.Start();

        public virtual void Run()
        {
        }
    }
}

namespace Android.OS
{
    /// <summary>Scheduling priorities of threads.</summary>
    public enum ThreadPriority
    {
        Default = 0,
        Background = 10
    }

    /// <summary>A thread that runs a looper.</summary>
    public partial class HandlerThread : Java.Lang.Thread
    {
        private readonly System.Threading.ManualResetEventSlim _ready = new System.Threading.ManualResetEventSlim();
        private Looper _looper;

        public HandlerThread(string name) : base(name)
        {
        }

        public HandlerThread(string name, int priority) : base(name)
        {
        }

        /// <summary>The thread's looper; waits until the thread has made it.</summary>
        public Looper Looper
        {
            get
            {
                _ready.Wait();
                return _looper;
            }
        }

        protected virtual void OnLooperPrepared()
        {
        }

        public override void Run()
        {
            Looper.Prepare();
            _looper = Looper.MyLooper();
            OnLooperPrepared();
            _ready.Set();
            Looper.Loop();
        }

        public bool Quit()
        {
            Looper.Quit();
            return true;
        }
    }
}

namespace Android.Runtime
{
    /// <summary>Marks a parameter that takes an enum of the host.</summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed partial class GeneratedEnumAttribute : Attribute
    {
    }
}

namespace Android.Text.Style
{
    /// <summary>A bold or italic style over a range of text.</summary>
    public partial class StyleSpan : Java.Lang.Object
    {
        public StyleSpan(TypefaceStyle style) => Style = style;

        public TypefaceStyle Style { get; }
    }
}

namespace Android.Media
{
    /// <summary>Audio streams.</summary>
    public enum Stream
    {
        Music = 3
    }

    /// <summary>What a sound is used for.</summary>
    public enum AudioUsageKind
    {
        AssistanceSonification = 13
    }

    /// <summary>What kind of sound it is.</summary>
    public enum AudioContentType
    {
        Sonification = 4
    }

    /// <summary>Volume of the audio streams: a device at half volume.</summary>
    public partial class AudioManager : Java.Lang.Object
    {
        public int GetStreamVolume(Stream streamType) => 7;

        public int GetStreamMaxVolume(Stream streamType) => 15;
    }

    /// <summary>Usage and content of a sound.</summary>
    public partial class AudioAttributes : Java.Lang.Object
    {
        public AudioUsageKind Usage { get; private set; }

        public AudioContentType ContentType { get; private set; }

        public partial class Builder : Java.Lang.Object
        {
            private readonly AudioAttributes _attributes = new AudioAttributes();

            public Builder SetUsage(AudioUsageKind usage)
            {
                _attributes.Usage = usage;
                return this;
            }

            public Builder SetContentType(AudioContentType contentType)
            {
                _attributes.ContentType = contentType;
                return this;
            }

            public AudioAttributes Build() => _attributes;
        }
    }

    /// <summary>Short sounds by id; playing makes no sound here.</summary>
    public partial class SoundPool : Java.Lang.Object
    {
        private int _sounds;

        /// <summary>The number of Play calls.</summary>
        public int PlayCount { get; private set; }

        public int Load(Context context, int resId, int priority) => ++_sounds;

        public int Play(int soundID, float leftVolume, float rightVolume, int priority, int loop, float rate)
        {
            if (soundID <= 0 || soundID > _sounds) return 0;
            return ++PlayCount;
        }

        public void Release() => _sounds = 0;

        public partial class Builder : Java.Lang.Object
        {
            public Builder SetMaxStreams(int maxStreams) => this;

            public Builder SetAudioAttributes(AudioAttributes attributes) => this;

            public SoundPool Build() => new SoundPool();
        }
    }
}

namespace Android.Content.Res
{
    /// <summary>The app's Assets folder in the output folder.</summary>
    public partial class AssetManager : Java.Lang.Object
    {
        public static string Root => Path.Combine(AppContext.BaseDirectory, "Assets");

        public System.IO.Stream Open(string fileName) => File.OpenRead(Path.Combine(Root, fileName));

        public string[] List(string path) => Directory.Exists(Path.Combine(Root, path))
            ? Array.ConvertAll(Directory.GetFileSystemEntries(Path.Combine(Root, path)), System.IO.Path.GetFileName)
            : new string[0];
    }

    /// <summary>A colour for every state.</summary>
    public partial class ColorStateList : Java.Lang.Object
    {
        private ColorStateList(Color color) => DefaultColor = color.ToArgb();

        public int DefaultColor { get; }

        public static ColorStateList ValueOf(Color color) => new ColorStateList(color);
    }
}

namespace Android.Content
{
    public abstract partial class Context
    {
        public const string AudioService = "audio";
        public const string ActivityService = "activity";

        private static readonly AssetManager SharedAssets = new AssetManager();

        public virtual AssetManager Assets => SharedAssets;
    }
}

namespace Android.App
{
    internal static partial class AppHost
    {
        static AppHost()
        {
            SystemServices[Context.AudioService] = c => new Android.Media.AudioManager();
            SystemServices[Context.ActivityService] = c => new ActivityManager();
            SystemServices[Context.WindowService] = c => new Android.Views.WindowManager();
            SystemServices[Context.LocationService] = c => new Android.Locations.LocationManager();
            SystemServices[Context.DownloadService] = c => new DownloadManager();
        }
    }

    /// <summary>Facts about the running system.</summary>
    public partial class ActivityManager : Java.Lang.Object
    {
        /// <summary>Fills in the machine's memory.</summary>
        public void GetMemoryInfo(MemoryInfo outInfo)
        {
            var info = GC.GetGCMemoryInfo();
            outInfo.TotalMem = info.TotalAvailableMemoryBytes;
            outInfo.AvailMem = info.TotalAvailableMemoryBytes - info.MemoryLoadBytes;
        }

        public partial class MemoryInfo : Java.Lang.Object
        {
            public long TotalMem;
            public long AvailMem;
        }
    }
}

namespace Android.Support.V4.Content
{
    /// <summary>Content addresses of the app's files.</summary>
    public partial class FileProvider : Java.Lang.Object
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) =>
            new FileUri("content://" + authority + "/" + file.AbsolutePath.TrimStart('/'));

        private sealed class FileUri : Android.Net.Uri
        {
            private readonly string _text;

            public FileUri(string text) => _text = text;

            public override string ToString() => _text;
        }
    }
}

namespace Android.Support.V4.Graphics.Drawable
{
    /// <summary>Tints of drawables.</summary>
    public static partial class DrawableCompat
    {
        public static Android.Graphics.Drawables.Drawable Wrap(Android.Graphics.Drawables.Drawable drawable) => drawable;

        /// <summary>Recolours a colour drawable (tint as ARGB); other drawables keep their look.</summary>
        public static void SetTint(Android.Graphics.Drawables.Drawable drawable, int tint)
        {
            if (drawable is ColorDrawable color) color.Color = new Color(tint);
        }
    }
}

namespace Android.Support.V4.Widget
{
    /// <summary>Tints of image views.</summary>
    public static partial class ImageViewCompat
    {
        public static void SetImageTintList(ImageView view, ColorStateList tintList) => view.ImageTintList = tintList;
    }
}

namespace Android.Widget
{
    public partial class ImageView
    {
        public ColorStateList ImageTintList { get; set; }
    }
}

// Namespaces the app imports without using a type of them.
namespace Android.Gestures
{
    /// <summary>A drawn gesture.</summary>
    public partial class Gesture : Java.Lang.Object
    {
    }
}

namespace Android.Preferences
{
    /// <summary>Preferences of the platform (the app uses the support library's).</summary>
    public partial class PreferenceManager : Java.Lang.Object
    {
    }
}

namespace Android.Views.InputMethods
{
    /// <summary>The on-screen keyboard.</summary>
    public partial class InputMethodManager : Java.Lang.Object
    {
    }
}

namespace Java.Text
{
    /// <summary>Dates as text.</summary>
    public partial class SimpleDateFormat : Java.Lang.Object
    {
    }
}

namespace Android.Support.V4.Provider
{
    /// <summary>A document of the storage framework.</summary>
    public partial class DocumentFile : Java.Lang.Object
    {
    }
}

namespace Java.Lang.Ref
{
    /// <summary>A reference that does not keep its object alive.</summary>
    public partial class WeakReference : Java.Lang.Object
    {
        private readonly System.WeakReference<Java.Lang.Object> _reference;

        public WeakReference(Java.Lang.Object referent) => _reference = new System.WeakReference<Java.Lang.Object>(referent);

        /// <summary>The object, or null once it was collected.</summary>
        public Java.Lang.Object Get() => _reference.TryGetTarget(out var target) ? target : null;
    }
}

namespace Android.Graphics.Drawables
{
    /// <summary>A drawable of one colour.</summary>
    public partial class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) => Color = color;

        public Color Color { get; set; }

        public override int Opacity => Color.A == 255 ? (int) Format.Opaque : (int) Format.Translucent;

        public override void Draw(Canvas canvas)
        {
        }

        public override void SetAlpha(int alpha) => Color = new Color(Color.R, Color.G, Color.B, alpha);

        public override void SetColorFilter(ColorFilter colorFilter)
        {
        }
    }
}

namespace Android.Runtime
{
    /// <summary>Hands the app's resource ids to its libraries; the ids are read by name here, so there is nothing to do.</summary>
    public static partial class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}
