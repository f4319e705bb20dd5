// Stand-in for Android.Widget.EditText: an editable text field with a cursor.
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>an editable text field with a cursor.</summary>
    public partial class EditText : TextView
    {
        public EditText(Context context) : base(context) => MakeEditable();

        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) => MakeEditable();

        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) => MakeEditable();

        public EditText(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) => MakeEditable();

        protected EditText(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) => MakeEditable();

        /// <summary>A text field takes touches and the focus.</summary>
        private void MakeEditable() => Clickable = Focusable = FocusableInTouchMode = true;

        /// <summary>Whether taking the focus shows the soft keyboard (there is none here).</summary>
        public bool ShowSoftInputOnFocus { get; set; } = true;

        /// <summary>The cursor position (0 after the text is set).</summary>
        public int SelectionStart { get; private set; }

        /// <summary>The end of the selection.</summary>
        public int SelectionEnd => SelectionStart;

        /// <summary>Moves the cursor.</summary>
        public void SetSelection(int index) => SelectionStart = index;

        internal override void OnTextSet() => SelectionStart = 0;
    }
}
