// Stand-in for Java.IO.File, FileDescriptor, IOException and FileNotFoundException: a path on this machine's file system.
using System;

namespace Java.IO
{
    /// <summary>A file or folder path.</summary>
    public partial class File : Java.Lang.Object
    {
        public File(string pathname) => Path = pathname;

        public string Path { get; }

        public string AbsolutePath => System.IO.Path.GetFullPath(Path);

        public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);

        /// <summary>Milliseconds since 1970 of the last write, 0 when missing.</summary>
        public long LastModified() =>
            Exists() ? new DateTimeOffset(System.IO.File.GetLastWriteTimeUtc(Path)).ToUnixTimeMilliseconds() : 0;

        public override string ToString() => Path;
    }

    /// <summary>An open file, known here by its path.</summary>
    public sealed partial class FileDescriptor : Java.Lang.Object
    {
        internal FileDescriptor(string path) => Path = path;

        internal string Path { get; }
    }

    public partial class IOException : Java.Lang.Exception
    {
        public IOException()
        {
        }

        public IOException(string message) : base(message)
        {
        }
    }

    public partial class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message) : base(message)
        {
        }
    }
}
