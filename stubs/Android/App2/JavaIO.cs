// Stand-in for Java.IO (File, readers, IOException): thin wrappers over System.IO.
using System;
using System.IO;

namespace Java.IO
{
    /// <summary>An input or output failed.</summary>
    public partial class IOException : Java.Lang.Exception
    {
        public IOException() { }
        public IOException(string message) : base(message) { }
    }

    /// <summary>A path of the file system.</summary>
    public partial class File : Java.Lang.Object
    {
        public File(string path) => Path = path;

        public string Path { get; }

        public string AbsolutePath => System.IO.Path.GetFullPath(Path);

        /// <summary>Last change in milliseconds since 1970, 0 when the file is missing.</summary>
        public long LastModified() => System.IO.File.Exists(Path) || Directory.Exists(Path)
            ? new DateTimeOffset(System.IO.File.GetLastWriteTimeUtc(Path)).ToUnixTimeMilliseconds()
            : 0;
    }

    /// <summary>Reads characters.</summary>
    public abstract partial class Reader : Java.Lang.Object
    {
        internal abstract TextReader Text { get; }

        public virtual void Close() => Text.Dispose();

        protected override void Dispose(bool disposing)
        {
            if (disposing) Close();
            base.Dispose(disposing);
        }
    }

    /// <summary>Reads the characters of a byte stream as UTF-8.</summary>
    public partial class InputStreamReader : Reader
    {
        private readonly StreamReader _reader;

        public InputStreamReader(Stream stream) => _reader = new StreamReader(stream);

        internal override TextReader Text => _reader;
    }

    /// <summary>Reads lines of another reader.</summary>
    public partial class BufferedReader : Reader
    {
        private readonly Reader _reader;

        public BufferedReader(Reader reader) => _reader = reader;

        internal override TextReader Text => _reader.Text;

        /// <summary>The next line without its end, null at the end.</summary>
        public string ReadLine() => Text.ReadLine();
    }
}
