// Stand-in for Android.App.ActivityManager: memory facts of this machine (total memory from /proc/meminfo).
using System;
using System.IO;
using System.Linq;

namespace Android.App
{
    /// <summary>Facts about the system's memory.</summary>
    public partial class ActivityManager : Java.Lang.Object
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register() => AppHost.SystemServices[Android.Content.Context.ActivityService] = c => new ActivityManager();

        /// <summary>Fills in the machine's total memory in bytes.</summary>
        public void GetMemoryInfo(MemoryInfo outInfo) => outInfo.TotalMem = MemInfo("MemTotal") ?? GC.GetGCMemoryInfo().TotalAvailableMemoryBytes;

        /// <summary>A /proc/meminfo entry in bytes, or null.</summary>
        private static long? MemInfo(string key)
        {
            const string file = "/proc/meminfo";
            if (!File.Exists(file)) return null;
            var line = File.ReadLines(file).FirstOrDefault(l => l.StartsWith(key + ":"));
            var parts = line?.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            return parts != null && parts.Length >= 2 && long.TryParse(parts[1], out var kb) ? kb * 1024 : (long?) null;
        }

        /// <summary>Memory figures in bytes.</summary>
        public partial class MemoryInfo : Java.Lang.Object
        {
            public long TotalMem;
        }
    }
}
