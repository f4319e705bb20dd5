// Stand-in for the packaged resource files: drawable and raw files found by resource id in Resources/<type>*/ of the output folder.
using System.IO;
using System.Linq;

namespace Android.Content.Res
{
    internal static partial class ResourceTable
    {
        /// <summary>The file of a file resource (e.g. Resources/raw/click.wav for Raw.click), or null.</summary>
        public static string FindFile(int id)
        {
            var (type, name) = GetName(id);
            if (type == null || !Directory.Exists(Root)) return null;
            return Directory.GetDirectories(Root, type + "*").OrderBy(d => d.Length)
                .SelectMany(d => Directory.GetFiles(d, name + ".*")).FirstOrDefault();
        }
    }
}
