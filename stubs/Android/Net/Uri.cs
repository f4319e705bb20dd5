// Stand-in for Android.Net.Uri: a resource address (file:, content:, http: ...).
using Android.OS;

namespace Android.Net
{
    /// <summary>An address parsed into scheme, authority and path.</summary>
    public abstract partial class Uri : Java.Lang.Object, IParcelable
    {
        public abstract string Scheme { get; }

        public abstract string Authority { get; }

        /// <summary>The decoded path.</summary>
        public abstract string Path { get; }

        /// <summary>Parses an address; nothing is checked.</summary>
        public static Uri Parse(string uriString) => new StringUri(uriString);

        /// <summary>A file: URI for the file's absolute path.</summary>
        public static Uri FromFile(Java.IO.File file) => new StringUri(new System.Uri(file.AbsolutePath).AbsoluteUri);

        public int DescribeContents() => 0;

        public void WriteToParcel(Parcel dest, ParcelableWriteFlags flags) => dest.WriteString(ToString());

        public override bool Equals(object obj) => obj is Uri other && other.ToString() == ToString();

        public override int GetHashCode() => ToString().GetHashCode();

        private sealed class StringUri : Uri
        {
            private readonly string _text;
            private readonly System.Uri _uri;

            public StringUri(string text)
            {
                _text = text;
                System.Uri.TryCreate(text, System.UriKind.Absolute, out _uri);
            }

            public override string Scheme => _uri?.Scheme;

            public override string Authority => _uri?.Authority;

            public override string Path => _uri == null ? _text : System.Uri.UnescapeDataString(_uri.AbsolutePath);

            public override string ToString() => _text;
        }
    }
}
