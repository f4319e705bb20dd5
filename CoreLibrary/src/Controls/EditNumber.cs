/*
 * Numeric text field that rewrites its text after every edit. The text before each change is
 * saved. After the change, stray dots are cleaned up, a dot is inserted when decimals are
 * required, and the text is parsed with invariant culture. The value is clamped to
 * MinValue–MaxValue, stored in Value, reformatted and written back with the caret restored. If the
 * text does not parse, the previous text is put back.
 */
using System;
using System.Globalization;
using Android.Content;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Util;
using Android.Widget;
using Java.Lang;
using String = System.String;

namespace CoreLibrary.Controls
{
    public class EditNumber : AppCompatEditText
    {
        private const float DEFAULT_MIN = float.MinValue;

        private const float DEFAULT_MAX = float.MaxValue;

        /// <summary>
        /// Caret position carried from the edit handler into SetTextInternal.
        /// </summary>
        private int _selectionPos;

        /// <summary>
        /// Text before the most recent edit, restored when the new text does not parse.
        /// </summary>
        private string _oldText = "";

        public EditNumber(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public EditNumber(Context context) : base(context)
        {
        }

        public EditNumber(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            var a = context.Theme.ObtainStyledAttributes(
                attrs,
                Resource.Styleable.EditNumber,
                0,
                0);

            try
            {
                MinValue = a.GetFloat(Resource.Styleable.EditNumber_minValue, DEFAULT_MIN);
                MaxValue = a.GetFloat(Resource.Styleable.EditNumber_maxValue, DEFAULT_MAX);
                // -1 means no fixed decimal count, so the general number format is used.
                Decimals = a.GetInt(Resource.Styleable.EditNumber_decimals, -1);
                _oldText = Text;
            }
            finally
            {
                a.Recycle();
            }

            // Only this constructor subscribes the handlers. The other constructors give an
            // unfiltered field.
            AfterTextChanged += OnAfterTextChanged;
            BeforeTextChanged += OnBeforeTextChanged;
        }

        public EditNumber(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public float MaxValue { get; set; }
        public float MinValue { get; set; }

        public float Value { get; protected set; }

        public int Decimals { get; set; }

        protected void SetTextInternal(string text)
        {
            // Unsubscribing keeps the assignment below from re-entering the handlers recursively.
            AfterTextChanged -= OnAfterTextChanged;
            BeforeTextChanged -= OnBeforeTextChanged;

            Text = text;
            // Clamps the caret because the reformatted text can be shorter than the old caret
            // position.
            SetSelection(_selectionPos > text.Length ? text.Length : _selectionPos);

            AfterTextChanged += OnAfterTextChanged;
            BeforeTextChanged += OnBeforeTextChanged;
        }

        private void OnAfterTextChanged(object sender, AfterTextChangedEventArgs afterTextChangedEventArgs)
        {
            var text = afterTextChangedEventArgs.Editable.ToString();

            // A lone minus sign, or empty text, is treated as zero.
            if (text == "-")
            {
                text = "";
            }

            text = text.Length > 0 ? text : "0";

            var indexOfDot = text.LastIndexOf('.');

            // A second dot typed before the existing one wins, and the old dot is removed. For
            // example, typing '.' after '1' in "12.5" gives "1.2.5", which becomes "1.25".
            if (SelectionStart > 0 && text[SelectionStart - 1] == '.' && indexOfDot >= SelectionStart)
            {
                text = text.Remove(indexOfDot, 1);
            }


            // When decimals are required and the dot was deleted, it is put back at the caret.
            if (Decimals > 0 && !text.Contains("."))
            {
                text = text.Insert(SelectionStart, ".");
            }

            var leftText = text.Substring(SelectionStart);

            // Drops a lone placeholder zero right of the caret. For example, typing 5 in front of
            // "0" gives "50", which becomes "5".
            if (SelectionStart > 0 && leftText == "0")
            {
                text = text.Remove(SelectionStart);
            }

            _selectionPos = SelectionStart;
            if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var f))
            {
                if (f > MaxValue)
                {
                    f = MaxValue;
                }

                if (f < MinValue)
                {
                    f = MinValue;
                }

                

                Value = f;
                // "F" with Decimals fixes the digit count. An empty format gives the general form.
                var t = f.ToString(Decimals >= 0 ? "F"+Decimals : "", CultureInfo.InvariantCulture).Replace(",", ".");
                // Keep typed trailing fraction zeros that the general format dropped, so "1.0" stays "1.0".
                var zeros = text.Length - text.TrimEnd('0').Length;
                if (Decimals < 0 && text.Contains(".") && !t.Contains("E") && zeros > 0)
                {
                    t += (t.Contains(".") ? "" : ".") + new String('0', zeros);
                }
                // A trailing dot the user just typed is kept, so "3." is not cut back to "3".
                SetTextInternal(t + (!t.Contains(".") && text[text.Length - 1] == '.' ? "." : ""));
            }
            else
            {
                // Parsing failed, so the text reverts and the caret moves back over the rejected
                // character.
                _selectionPos--;
                SetTextInternal(_oldText);
            }
        }

        private void OnBeforeTextChanged(object sender, TextChangedEventArgs textChangedEventArgs)
        {
            _oldText = textChangedEventArgs.Text.ToString();
        }
    
    }
}
