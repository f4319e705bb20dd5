// Stand-in for Java.Lang.StringBuilder: text built by appending.
// Inside the stand-in, a plain StringBuilder stays .NET's, also in files that import Java.Lang.
global using StringBuilder = System.Text.StringBuilder;

namespace Java.Lang
{
    /// <summary>A growing string.</summary>
    public sealed partial class StringBuilder : Object
    {
        private readonly System.Text.StringBuilder _text = new System.Text.StringBuilder();

        public StringBuilder()
        {
        }

        public StringBuilder(string str) => _text.Append(str);

        public StringBuilder Append(string str)
        {
            _text.Append(str ?? "null");
            return this;
        }

        public int Length() => _text.Length;

        public override string ToString() => _text.ToString();
    }
}
