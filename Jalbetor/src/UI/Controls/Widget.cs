/*
 * Base for compound controls with an optional title. Subclasses build the layout in InitLayout and
 * apply the enabled state in ApplyEnabled. This class reads title and hint attributes from XML,
 * bolds the title on request, and shows the hints in an Alert when the title is tapped.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Widget;

namespace Jalbetor.UI.Controls {
    public abstract class Widget : RelativeLayout {
        protected TextView TitleField;

        protected Widget(Context context) : base(context) {
            // InitLayout runs inside the base constructor, before any subclass constructor body,
            // and must assign TitleField if a title is wanted.
            InitLayout();
        }

        protected Widget(Context context, IAttributeSet attrs) : base(context, attrs) {
            InitLayout();
            // The indices are positions in the Widget styleable array: 0 title, 1 disabled hint, 2
            // highlight flag, 3 hint. Title is set before HighlightTitle, whose setter applies the
            // title again with bold.
            var attributes = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.Widget, 0, 0);
            try {
                Title = attributes.GetString(0);
                HighlightTitle = attributes.GetBoolean(2, false);
                HintText = attributes.GetString(3);
                DisabledHintText = attributes.GetString(1);
            } finally {
                attributes.Recycle();
            }
            // The title click handler is wired only when the control is built from XML attributes.
            if (TitleField != null) TitleField.Click += TitleFieldOnClick;
        }

        protected abstract void InitLayout();
        protected abstract void ApplyEnabled(bool enabled);

        public override bool Enabled {
            get => base.Enabled;
            set {
                base.Enabled = value;
                ApplyEnabled(value);
            }
        }

        private string _title;

        public string Title {
            get => _title;
            set {
                _title = value;
                if (TitleField == null) return;
                if (HighlightTitle && !string.IsNullOrEmpty(_title)) {
                    var text = new SpannableString(_title);
                    text.SetSpan(new StyleSpan(TypefaceStyle.Bold), 0, _title.Length, SpanTypes.ExclusiveExclusive);
                    TitleField.SetText(text, TextView.BufferType.Spannable);
                } else TitleField.Text = _title;
            }
        }

        private bool _highlightTitle;

        public bool HighlightTitle {
            get => _highlightTitle;
            set {
                _highlightTitle = value;
                // Reassigning Title redraws the current title with or without bold.
                Title = Title;
            }
        }

        public string HintText { get; set; }
        public string DisabledHintText { get; set; }

        private void TitleFieldOnClick(object sender, EventArgs e) {
            var text = !string.IsNullOrEmpty(HintText) ? HintText : "";
            // When the control is disabled, the disabled hint is appended on a new line. With no
            // hint, the result starts with a newline followed by the disabled hint.
            if (!Enabled && !string.IsNullOrEmpty(DisabledHintText)) text += Environment.NewLine + DisabledHintText;
            if (string.IsNullOrEmpty(text)) return;
            // The static Alert.Show requires Context to be a FragmentActivity.
            Alert.Show(Context, text);
        }
    }
}
