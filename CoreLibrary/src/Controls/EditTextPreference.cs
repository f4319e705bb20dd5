/*
 * Edit-text preference whose summary is a format template filled with the current text. The
 * summary from XML is kept as the template. The getter formats the template with Text, and a
 * change handler formats it with the incoming value. Setting SummaryFormatted replaces the
 * template.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Java.Lang;
using Exception = System.Exception;
using String = System.String;

namespace CoreLibrary.Controls
{
    public class EditTextPreference : Android.Support.V7.Preferences.EditTextPreference
    {
        /// <summary>
        /// Template passed as the format string to Java String.Format. A %s in it receives the
        /// text.
        /// </summary>
        private ICharSequence _summary;

        public EditTextPreference(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public EditTextPreference(Context context) : base(context)
        {
        }

        public EditTextPreference(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            PreferenceChange += OnPreferenceChange;
            // The XML summary becomes the template. Only this constructor captures it and hooks
            // the change handler.
            _summary = new Java.Lang.String(Summary);
        }

        public EditTextPreference(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
            defStyleAttr)
        {
        }

        public EditTextPreference(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(
            context, attrs, defStyleAttr, defStyleRes)
        {
        }

        public override ICharSequence SummaryFormatted
        {
            // For example, a template of "%s cm" and Text "5" produce "5 cm". With no template,
            // the base summary is returned unchanged.
            get => _summary == null ? base.SummaryFormatted : new Java.Lang.String(Java.Lang.String.Format(_summary.ToString(), Text));
            set
            {
                base.SummaryFormatted = value;
                // A null value clears the template, and a different non-null value replaces it.
                if (value == null && _summary != null)
                {
                    _summary = null;
                }
                else if (value != null && !value.Equals(_summary))
                {
                    _summary = value;
                }
            }
        }

        private void OnPreferenceChange(object sender, PreferenceChangeEventArgs preferenceChangeEventArgs)
        {
            // The handler formats the incoming value rather than Text, because the listener runs
            // before the new value is stored.
            var summary = ((Java.Lang.Object) preferenceChangeEventArgs.NewValue).ToString();
            // Writing to the base property bypasses the override's setter, so the template itself
            // is left unchanged.
            base.SummaryFormatted = new Java.Lang.String(Java.Lang.String.Format(_summary.ToString(), summary));
        }
    }
}
