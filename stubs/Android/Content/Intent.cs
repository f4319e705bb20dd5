// Stand-in for Android.Content.Intent, IntentFilter and BroadcastReceiver: an action, a target activity and extras.
using System;
using System.Collections.Generic;
using System.IO;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        GrantWriteUriPermission = 0x2,
        NoHistory = 0x40000000,
        SingleTop = 0x20000000,
        NewTask = 0x10000000,
        ClearTop = 0x04000000,
        ClearTask = 0x00008000
    }

    /// <summary>A request to start an activity or a broadcast.</summary>
    public partial class Intent : Java.Lang.Object
    {
        public const string ActionBatteryChanged = "android.intent.action.BATTERY_CHANGED";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionOpenDocument = "android.intent.action.OPEN_DOCUMENT";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        public const string ExtraIntent = "android.intent.extra.INTENT";

        private readonly List<string> _categories = new List<string>();

        /// <summary>The extras, by name.</summary>
        internal readonly Dictionary<string, object> Extras = new Dictionary<string, object>();

        public Intent()
        {
        }

        public Intent(string action) => Action = action;

        /// <summary>An intent for an activity class.</summary>
        public Intent(Context packageContext, Type type) => ComponentType = type;

        /// <summary>The action, or null.</summary>
        public string Action { get; set; }

        /// <summary>The activity class to start, or null.</summary>
        internal Type ComponentType { get; set; }

        /// <summary>The data URI, or null.</summary>
        public Android.Net.Uri Data { get; set; }

        /// <summary>The MIME type, or null.</summary>
        public string Type { get; set; }

        public ActivityFlags Flags { get; set; }

        /// <summary>
        /// In this stub this is a list that is empty when no category was added, unlike Android,
        /// whose getCategories gives null then.
        /// </summary>
        public ICollection<string> Categories => _categories;

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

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

        public Intent AddCategory(string category)
        {
            // A list keeps a category added twice, unlike Android, which stores categories in a
            // set.
            _categories.Add(category);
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

        /// <summary>An intent that lets the user choose an app for the target.</summary>
        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.Extras[ExtraIntent] = target;
            chooser.Extras[ExtraTitle] = title;
            return chooser;
        }

        public Intent PutExtra(string name, int value) => Put(name, value);

        public Intent PutExtra(string name, long value) => Put(name, value);

        public Intent PutExtra(string name, bool value) => Put(name, value);

        public Intent PutExtra(string name, string value) => Put(name, value);

        public Intent PutExtra(string name, Android.OS.IParcelable value) => Put(name, value);

        public int GetIntExtra(string name, int defaultValue) => Extras.TryGetValue(name, out var v) && v is int i ? i : defaultValue;

        public long GetLongExtra(string name, long defaultValue) => Extras.TryGetValue(name, out var v) && v is long l ? l : defaultValue;

        private Intent Put(string name, object value)
        {
            Extras[name] = value;
            return this;
        }

        /// <summary>The sticky battery intent: the machine's battery level if it has one, else full.</summary>
        internal static Intent BatteryState()
        {
            // In this stub the level comes from the host's /sys power-supply files, where the last
            // BAT* folder with a readable capacity wins, or is 100 when none is found. On Android
            // the sticky battery broadcast reports the device's own battery.
            var level = 100;
            var supplies = "/sys/class/power_supply";
            if (Directory.Exists(supplies))
            {
                foreach (var dir in Directory.GetDirectories(supplies, "BAT*"))
                {
                    var file = Path.Combine(dir, "capacity");
                    if (File.Exists(file) && int.TryParse(File.ReadAllText(file).Trim(), out var capacity)) level = capacity;
                }
            }
            return new Intent(ActionBatteryChanged).PutExtra("level", level).PutExtra("scale", 100);
        }
    }

    /// <summary>The actions a receiver listens for.</summary>
    public partial class IntentFilter : Java.Lang.Object
    {
        private readonly List<string> _actions = new List<string>();

        public IntentFilter()
        {
        }

        public IntentFilter(string action) => AddAction(action);

        public void AddAction(string action) => _actions.Add(action);

        public bool HasAction(string action) => _actions.Contains(action);
    }

    /// <summary>Receives broadcast intents.</summary>
    public abstract partial class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }
}
