// Stand-in for Android.Widget.TextView: text (plain or spanned) with the before/on/after text-changed events, colour, size and gravity.
using System;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;
using Java.Lang;

namespace Android.Widget
{
    /// <summary>A view that shows text.</summary>
    public partial class TextView : View
    {
        private string _text = "";

        public TextView(Context context) : base(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
        {
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            var text = AttributeValues.Get(attrs, "text");
            if (text != null) Text = AttributeValues.Text(context, text);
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
            set => SetText(value == null ? null : new Java.Lang.String(value), BufferType.Normal);
        }

        /// <summary>The text with its spans (as last set).</summary>
        public ICharSequence TextFormatted { get; private set; } = new Java.Lang.String("");

        /// <summary>Sets the text (and its spans); raises the text-changed events.</summary>
        public void SetText(ICharSequence text, BufferType type)
        {
            var old = _text;
            var value = text?.ToString() ?? "";
            BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(new Java.Lang.String(old), 0, old.Length, value.Length));
            _text = value;
            TextFormatted = text ?? new Java.Lang.String("");
            OnTextSet();
            TextChanged?.Invoke(this, new TextChangedEventArgs(new Java.Lang.String(value), 0, old.Length, value.Length));
            AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(new SpannableStringBuilder(value)));
        }

        public void SetText(string text, BufferType type) => SetText(text == null ? null : new Java.Lang.String(text), type);

        /// <summary>Sets a string resource as the text.</summary>
        public void SetText(int resid) => Text = Context.GetText(resid);

        /// <summary>Called when the text was replaced, before the change events that follow.</summary>
        internal virtual void OnTextSet()
        {
        }

        /// <summary>The text colour.</summary>
        public Color CurrentTextColor { get; private set; } = new Color(unchecked((int) 0xff000000));

        public void SetTextColor(Color color) => CurrentTextColor = color;

        /// <summary>The text size in pixels.</summary>
        public float TextSize { get; set; } = 28f;

        /// <summary>Sets the text size in scaled points (density 2).</summary>
        public void SetTextSize(float size) => SetTextSize(ComplexUnitType.Sp, size);

        /// <summary>Sets the text size in the given unit.</summary>
        public void SetTextSize(ComplexUnitType unit, float size)
        {
            var metrics = Resources.DisplayMetrics;
            switch (unit)
            {
                case ComplexUnitType.Dip: TextSize = size * metrics.Density; break;
                case ComplexUnitType.Sp: TextSize = size * metrics.ScaledDensity; break;
                case ComplexUnitType.Pt: TextSize = size * metrics.DensityDpi / 72f; break;
                case ComplexUnitType.In: TextSize = size * metrics.DensityDpi; break;
                case ComplexUnitType.Mm: TextSize = size * metrics.DensityDpi / 25.4f; break;
                default: TextSize = size; break;
            }
        }

        /// <summary>The typeface of the text.</summary>
        public Typeface Typeface { get; set; }

        /// <summary>The typeface style asked for with the typeface.</summary>
        internal TypefaceStyle TypefaceStyle { get; private set; }

        public void SetTypeface(Typeface tf) => Typeface = tf;

        public void SetTypeface(Typeface tf, TypefaceStyle style)
        {
            Typeface = tf;
            TypefaceStyle = style;
        }

        /// <summary>How the text sits in the view.</summary>
        public GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Start;

        public void SetGravity(GravityFlags gravity) => Gravity = gravity;

        /// <summary>How the text is aligned.</summary>
        public TextAlignment TextAlignment { get; set; }

        /// <summary>Greatest number of lines shown.</summary>
        public void SetMaxLines(int maxLines) => MaxLines = maxLines;

        public int MaxLines { get; private set; } = int.MaxValue;

        /// <summary>How text is kept.</summary>
        public enum BufferType
        {
            Normal = 0,
            Spannable = 1,
            Editable = 2
        }
    }
}

namespace Android.Util
{
    /// <summary>Units of a dimension (Android's values).</summary>
    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
        Pt = 3,
        In = 4,
        Mm = 5
    }
}
