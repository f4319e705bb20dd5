// Stand-in for Android.Content.PM.PackageManager: this app's package (version from its AndroidManifest.xml); no other apps are installed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Android.App;

namespace Android.Content.PM
{
    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1,
        Signatures = 64,
        MetaData = 128
    }

    /// <summary>Facts about installed packages.</summary>
    public partial class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager App = new PackageManager();

        private PackageManager()
        {
        }

        /// <summary>The package's facts; only this app is installed.</summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != AppHost.PackageName) throw new NameNotFoundException(packageName);
            var manifest = System.IO.Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml");
            XNamespace android = "http://schemas.android.com/apk/res/android";
            var root = File.Exists(manifest) ? XDocument.Load(manifest).Root : null;
            return new PackageInfo
            {
                PackageName = packageName,
                VersionName = (string) root?.Attribute(android + "versionName") ?? "1.0",
                Signatures = flags.HasFlag(PackageInfoFlags.Signatures) ? new List<Signature>() : null
            };
        }

        /// <summary>The facts of a package archive; archives can't be read here, so null.</summary>
        public PackageInfo GetPackageArchiveInfo(string archiveFilePath, PackageInfoFlags flags) => null;

        /// <summary>The activities that handle the intent: the app's own classes, and for an action the outside app that Activity records.</summary>
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags) =>
            intent.ComponentType != null || intent.Action != null ? new List<ResolveInfo> { new ResolveInfo() } : new List<ResolveInfo>();

        public partial class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }

    /// <summary>A package's name, version and signatures.</summary>
    public partial class PackageInfo : Java.Lang.Object
    {
        public string PackageName;
        public string VersionName;
        public IList<Signature> Signatures;
    }

    /// <summary>A signing certificate.</summary>
    public partial class Signature : Java.Lang.Object
    {
        private readonly string _chars;

        public Signature(string text) => _chars = text;

        public string ToCharsString() => _chars;
    }

    /// <summary>An activity that handles an intent.</summary>
    public partial class ResolveInfo : Java.Lang.Object
    {
    }
}
