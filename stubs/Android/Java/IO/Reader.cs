// Stand-in for Java.IO.Reader, InputStreamReader and BufferedReader: text read from a stream, line by line.
using System.IO;

namespace Java.IO
{
    /// <summary>Reads characters.</summary>
    public abstract partial class Reader : Java.Lang.Object
    {
        internal abstract TextReader Text { get; }

        public virtual void Close() => Text.Dispose();

        protected override void Dispose(bool disposing)
        {
            if (disposing) Text.Dispose();
        }
    }

    /// <summary>Reads the characters of a byte stream (UTF-8).</summary>
    public partial class InputStreamReader : Reader
    {
        private readonly StreamReader _reader;

        public InputStreamReader(Stream @in) => _reader = new StreamReader(@in);

        internal override TextReader Text => _reader;
    }

    /// <summary>Reads text by lines.</summary>
    public partial class BufferedReader : Reader
    {
        private readonly Reader _in;

        public BufferedReader(Reader @in) => _in = @in;

        internal override TextReader Text => _in.Text;

        /// <summary>The next line without its end, or null at the end.</summary>
        public virtual string ReadLine() => Text.ReadLine();
    }
}
