// Stand-in for the host process: package name, data folder, window size, the activity stack and system services.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Android.Content;

namespace Android.App
{
    /// <summary>What the Android system keeps for the running app.</summary>
    internal static partial class AppHost
    {
        /// <summary>Window size in pixels (a landscape tablet) and its density.</summary>
        public const int WindowWidth = 1920, WindowHeight = 1200;
        public const float Density = 2f;

        private static string _packageName;

        /// <summary>The package from the app's AndroidManifest.xml in the output folder, else the entry assembly's name.</summary>
        public static string PackageName
        {
            get
            {
                if (_packageName == null)
                {
                    var manifest = Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml");
                    _packageName = File.Exists(manifest) ? (string) XDocument.Load(manifest).Root?.Attribute("package") : null;
                    _packageName = _packageName ?? System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name ?? "app";
                }
                return _packageName;
            }
        }

        /// <summary>The data folder: ANDROID_DATA_DIR, else a folder under the system temp folder.</summary>
        public static string DataDir
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("ANDROID_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "android-data");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>System services by name (Context.GetSystemService); other parts add theirs.</summary>
        public static readonly Dictionary<string, Func<Context, Java.Lang.Object>> SystemServices = new Dictionary<string, Func<Context, Java.Lang.Object>>
        {
            [Context.VibratorService] = c => new Android.OS.Vibrator(),
        };
    }
}
