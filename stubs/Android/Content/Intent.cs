// Stand-in for Android.Content.Intent, IntentFilter and BroadcastReceiver: an action, a target activity and extras.
using System;
using System.Collections.Generic;
using System.IO;

namespace Android.Content
{
    /// <summary>A request to start an activity or a broadcast.</summary>
    public partial class Intent : Java.Lang.Object
    {
        public const string ActionBatteryChanged = "android.intent.action.BATTERY_CHANGED";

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

        public Intent PutExtra(string name, int value)
        {
            Extras[name] = value;
            return this;
        }

        public int GetIntExtra(string name, int defaultValue) => Extras.TryGetValue(name, out var v) && v is int i ? i : defaultValue;

        /// <summary>The sticky battery intent: the machine's battery level if it has one, else full.</summary>
        internal static Intent BatteryState()
        {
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
