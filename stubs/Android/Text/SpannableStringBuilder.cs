// Stand-in for Android.Text's spanned text: IEditable, ISpannable, SpanTypes, SpannableString and SpannableStringBuilder (text with spans kept over ranges).
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Java.Lang;

namespace Android.Text
{
    /// <summary>How a span grows when text is inserted at its ends.</summary>
    public enum SpanTypes
    {
        ExclusiveExclusive = 33,
        ExclusiveInclusive = 34,
        InclusiveExclusive = 17,
        InclusiveInclusive = 18
    }

    /// <summary>Text with spans over ranges.</summary>
    public partial interface ISpannable : ICharSequence
    {
        void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);

        void RemoveSpan(Java.Lang.Object what);
    }

    /// <summary>Text that can be changed.</summary>
    public partial interface IEditable : ISpannable
    {
    }

    /// <summary>Spans of a text: each with its range and flags.</summary>
    internal sealed class SpanList
    {
        public readonly List<(Java.Lang.Object What, int Start, int End, SpanTypes Flags)> Items = new List<(Java.Lang.Object, int, int, SpanTypes)>();

        public void Set(Java.Lang.Object what, int start, int end, SpanTypes flags, int length)
        {
            // Out-of-range spans throw System.IndexOutOfRangeException here, where Android throws
            // IndexOutOfBoundsException. A zero-length ExclusiveExclusive span is accepted here,
            // though Android's SpannableStringBuilder rejects it.
            if (start < 0 || end < start || end > length) throw new System.IndexOutOfRangeException("setSpan (" + start + " ... " + end + ") ends beyond length " + length);
            Remove(what);
            Items.Add((what, start, end, flags));
        }

        public void Remove(Java.Lang.Object what) => Items.RemoveAll(s => s.What == what);
    }

    /// <summary>Text whose characters are fixed and whose spans can change.</summary>
    public partial class SpannableString : Java.Lang.Object, ISpannable
    {
        private readonly string _text;
        internal readonly SpanList Spans = new SpanList();

        /// <summary>
        /// A null source gives empty text in this stub, unlike Android, which throws
        /// NullPointerException.
        /// </summary>
        public SpannableString(string source) => _text = source ?? "";

        public SpannableString(ICharSequence source) : this(source?.ToString())
        {
        }

        public char CharAt(int index) => _text[index];

        public int Length() => _text.Length;

        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) => Spans.Set(what, start, end, flags, _text.Length);

        public void RemoveSpan(Java.Lang.Object what) => Spans.Remove(what);

        public IEnumerator<char> GetEnumerator() => _text.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => _text;
    }

    /// <summary>Changeable text with spans.</summary>
    public partial class SpannableStringBuilder : Java.Lang.Object, IEditable
    {
        private readonly StringBuilder _text;
        internal readonly SpanList Spans = new SpanList();

        public SpannableStringBuilder() => _text = new StringBuilder();

        /// <summary>
        /// A null text gives an empty builder here and in the next constructor, whereas Android
        /// throws NullPointerException.
        /// </summary>
        public SpannableStringBuilder(string text) => _text = new StringBuilder(text);

        public SpannableStringBuilder(ICharSequence text) : this(text?.ToString() ?? "")
        {
        }

        public char CharAt(int index) => _text[index];

        public int Length() => _text.Length;

        /// <summary>Adds text at the end; a span ending there grows only if its end is inclusive.</summary>
        public SpannableStringBuilder Append(string text)
        {
            var at = _text.Length;
            _text.Append(text);
            for (var i = 0; i < Spans.Items.Count; i++)
            {
                var span = Spans.Items[i];
                var inclusiveEnd = span.Flags == SpanTypes.ExclusiveInclusive || span.Flags == SpanTypes.InclusiveInclusive;
                if (span.End == at && inclusiveEnd) Spans.Items[i] = (span.What, span.Start, _text.Length, span.Flags);
            }
            return this;
        }

        public SpannableStringBuilder Append(ICharSequence text) => Append(text?.ToString() ?? "null");

        public SpannableStringBuilder Append(char text) => Append(text.ToString());

        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) => Spans.Set(what, start, end, flags, _text.Length);

        public void RemoveSpan(Java.Lang.Object what) => Spans.Remove(what);

        public IEnumerator<char> GetEnumerator() => _text.ToString().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => _text.ToString();
    }
}
