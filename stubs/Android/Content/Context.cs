// Stand-in for Android.Content.Context and ContextWrapper: resources, services, broadcasts, preferences and activity start of the host.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;

namespace Android.Content
{
    /// <summary>Access to the app's environment.</summary>
    public abstract partial class Context : Java.Lang.Object
    {
        public const string VibratorService = "vibrator";
        public const string ActivityService = "activity";
        public const string AudioService = "audio";
        public const string DownloadService = "download";
        public const string LocationService = "location";

        /// <summary>Registered receivers and their filters, in order of registration.</summary>
        private static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> Receivers = new List<(BroadcastReceiver, IntentFilter)>();

        private Resources.Theme _theme;

        protected Context()
        {
        }

        protected Context(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        /// <summary>The app's resources.</summary>
        public virtual Resources Resources => Resources.App;

        /// <summary>The package name.</summary>
        public virtual string PackageName => AppHost.PackageName;

        /// <summary>The theme, over this context's resources.</summary>
        public virtual Resources.Theme Theme => _theme ?? (_theme = Resources.NewTheme());

        /// <summary>The app's context.</summary>
        public virtual Context ApplicationContext => Application.Context;

        /// <summary>A string resource.</summary>
        public string GetString(int resId) => Resources.GetString(resId);

        /// <summary>A text resource.</summary>
        public string GetText(int resId) => Resources.GetText(resId);

        /// <summary>The theme resource set for this context (0: the default).</summary>
        internal int ThemeResId { get; private set; }

        /// <summary>Sets the theme resource (styles are not applied here).</summary>
        public virtual void SetTheme(int resid) => ThemeResId = resid;

        /// <summary>A colour resource as an ARGB int.</summary>
        public int GetColor(int id) => Resources.GetColor(id, Theme);

        /// <summary>A drawable resource.</summary>
        public Drawable GetDrawable(int id) => Resources.GetDrawable(id, Theme);

        /// <summary>The app's assets (Assets/ in the output folder).</summary>
        public virtual AssetManager Assets => Resources.Assets;

        /// <summary>The package manager: this app only.</summary>
        public virtual PackageManager PackageManager => PackageManager.App;

        /// <summary>Opens content by URI (files and this app's FileProvider URIs).</summary>
        public virtual ContentResolver ContentResolver => ContentResolver.App;

        /// <summary>A system service by name, or null.</summary>
        public virtual Java.Lang.Object GetSystemService(string name) =>
            AppHost.SystemServices.TryGetValue(name, out var make) ? make(this) : null;

        /// <summary>A context whose resources follow the given configuration.</summary>
        public virtual Context CreateConfigurationContext(Configuration overrideConfiguration) =>
            new ContextWrapper(this, new Resources(overrideConfiguration));

        /// <summary>Registers a receiver for broadcasts; returns the last sticky intent of the filter (the battery state), else null.</summary>
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            if (receiver != null)
            {
                lock (Receivers) Receivers.Add((receiver, filter));
            }
            return filter.HasAction(Intent.ActionBatteryChanged) ? Intent.BatteryState() : null;
        }

        public virtual void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (Receivers)
            {
                if (Receivers.RemoveAll(r => r.Receiver == receiver) == 0) throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
            }
        }

        /// <summary>Delivers the intent on the main thread to each receiver whose filter has its action.</summary>
        public virtual void SendBroadcast(Intent intent)
        {
            var context = ApplicationContext ?? this;
            new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(() =>
            {
                (BroadcastReceiver Receiver, IntentFilter Filter)[] targets;
                lock (Receivers) targets = Receivers.FindAll(r => r.Filter.HasAction(intent.Action)).ToArray();
                foreach (var target in targets)
                {
                    bool registered;
                    lock (Receivers) registered = Receivers.Contains(target);
                    if (registered) target.Receiver.OnReceive(context, intent);
                }
            });
        }

        /// <summary>Starts an activity (see Activity for the lifecycle).</summary>
        public virtual void StartActivity(Intent intent) => Activity.Start(intent, null, -1);
    }

    /// <summary>A context that hands its calls on to a base context.</summary>
    public partial class ContextWrapper : Context
    {
        private Resources _resources;

        public ContextWrapper(Context @base) => BaseContext = @base;

        internal ContextWrapper(Context @base, Resources resources) : this(@base) => _resources = resources;

        protected ContextWrapper(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        /// <summary>The context calls are handed on to (null until attached).</summary>
        public Context BaseContext { get; private set; }

        /// <summary>Sets the base context once.</summary>
        protected virtual void AttachBaseContext(Context @base)
        {
            if (BaseContext != null) throw new Java.Lang.IllegalStateException("Base context already set");
            BaseContext = @base;
        }

        public override Resources Resources => _resources ?? BaseContext?.Resources ?? base.Resources;

        public override string PackageName => BaseContext?.PackageName ?? base.PackageName;

        public override Context ApplicationContext => BaseContext?.ApplicationContext ?? base.ApplicationContext;

        public override Java.Lang.Object GetSystemService(string name) => BaseContext?.GetSystemService(name) ?? base.GetSystemService(name);
    }
}
