// Stand-in for Android.Text's text-changed event arguments.
using System;
using System.Collections.Generic;

namespace Android.Text
{
    /// <summary>Arguments of the before/on text-changed events.</summary>
    public partial class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int beforeCount, int afterCount)
        {
            Text = text;
            Start = start;
            BeforeCount = beforeCount;
            AfterCount = afterCount;
        }

        /// <summary>The text (old before the change, new on it).</summary>
        public IEnumerable<char> Text { get; }

        public int Start { get; }

        public int BeforeCount { get; }

        public int AfterCount { get; }
    }

    /// <summary>Arguments of the after text-changed event.</summary>
    public partial class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable) => Editable = editable;

        /// <summary>The new text.</summary>
        public IEditable Editable { get; }
    }
}
