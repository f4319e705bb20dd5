// Stand-in for Android.Content.Context and ContextWrapper: resources, services, preferences and activity start of the host.
using System;
using Android.App;
using Android.Content.Res;

namespace Android.Content
{
    /// <summary>Access to the app's environment.</summary>
    public abstract partial class Context : Java.Lang.Object
    {
        public const string VibratorService = "vibrator";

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

        /// <summary>A system service by name, or null.</summary>
        public virtual Java.Lang.Object GetSystemService(string name) =>
            AppHost.SystemServices.TryGetValue(name, out var make) ? make(this) : null;

        /// <summary>A context whose resources follow the given configuration.</summary>
        public virtual Context CreateConfigurationContext(Configuration overrideConfiguration) =>
            new ContextWrapper(this, new Resources(overrideConfiguration));

        /// <summary>Registers a receiver; returns the last sticky intent of the filter (the battery state), else null.</summary>
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) =>
            filter.HasAction(Intent.ActionBatteryChanged) ? Intent.BatteryState() : null;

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
