// Stand-in for Android.Widget.TextView: text with the before/on/after text-changed events.
using System;
using Android.Content;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>A view that shows text.</summary>
    public partial class TextView : View
    {
        private string _text = "";

        public TextView(Context context) : base(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected TextView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>Raised before the text changes, with the old text.</summary>
        public event EventHandler<TextChangedEventArgs> BeforeTextChanged;

        /// <summary>Raised when the text has changed, with the new text.</summary>
        public event EventHandler<TextChangedEventArgs> TextChanged;

        /// <summary>Raised after the text has changed, with the editable text.</summary>
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        /// <summary>The text; setting it raises the text-changed events.</summary>
        public string Text
        {
            get => _text;
            set
            {
                var old = _text;
                value = value ?? "";
                BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(new Java.Lang.String(old), 0, old.Length, value.Length));
                _text = value;
                OnTextSet();
                TextChanged?.Invoke(this, new TextChangedEventArgs(new Java.Lang.String(value), 0, old.Length, value.Length));
                AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(new SpannableStringBuilder(value)));
            }
        }

        /// <summary>Called when the text was replaced, before the change events that follow.</summary>
        internal virtual void OnTextSet()
        {
        }
    }
}
