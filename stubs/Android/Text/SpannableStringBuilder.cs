// Stand-in for Android.Text.IEditable and SpannableStringBuilder: changeable text.
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Java.Lang;

namespace Android.Text
{
    /// <summary>Text that can be changed.</summary>
    public partial interface IEditable : ICharSequence
    {
    }

    /// <summary>Changeable text.</summary>
    public partial class SpannableStringBuilder : Java.Lang.Object, IEditable
    {
        private readonly StringBuilder _text;

        public SpannableStringBuilder() => _text = new StringBuilder();

        public SpannableStringBuilder(string text) => _text = new StringBuilder(text);

        public char CharAt(int index) => _text[index];

        public int Length() => _text.Length;

        public IEnumerator<char> GetEnumerator() => _text.ToString().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => _text.ToString();
    }
}
