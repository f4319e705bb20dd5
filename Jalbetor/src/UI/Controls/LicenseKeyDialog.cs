/*
 * Runs a license key entry dialog whose own on-screen letter and digit keys edit the key, and
 * reports the result through the Done event. The key is kept in _key without separators, while the
 * text field shows it in dash-separated groups of four. Cursor positions are converted between the
 * two forms by GetKeySelectionStart, which goes from field to key, and by FormatKey of a key
 * prefix, which goes back. Show and Hide are guarded by the _showing flag. Text and errors passed
 * before the view exists are stored and applied in OnViewCreated, and Ready then fires so that
 * Builder can set Cancelable.
 */
using System;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using CoreLibrary.Utils;
using Math = System.Math;

namespace Jalbetor.UI.Controls
{
    public class LicenseKeyDialog : DialogFragment
    {
        /// <summary>
        /// The same tag is used when showing the fragment and when Builder.Create looks up an
        /// existing instance.
        /// </summary>
        public const string TAG = "license_keyboard";

        /// <summary>
        /// Together these give a display such as "ABCD-EFGH-IJKL-MNOP" at the 16-character limit.
        /// </summary>
        private const string KEY_SEPARATOR = "-";
        private const int KEY_CHUNK_LENGTH = 4;
        private const int MAX_KEY_LENGTH = 16;

        private readonly FragmentManager _manager;
        /// <summary>
        /// The raw key without separators; every cursor index used by the button handlers is an
        /// index into this string, not into the field text.
        /// </summary>
        private string _key = "";
        private ViewGroup _errorBlock;
        private TextView _errorText;
        private KeyboardImageButton _insBtn;
        private EditText _field;
        private bool _showing;
        
        /// <summary>
        /// Values passed to Show and SetError before the view exists, applied later in
        /// OnViewCreated.
        /// </summary>
        private string _initDisplayText = "";
        private string _initErrorText = "";
        /// <summary>
        /// Raised at the end of OnViewCreated, after all views and handlers are set up.
        /// </summary>
        protected event Action Ready;

        public event Action<string> Done;
        public event Action Shown;
        public event Action Hidden;

        /// <summary>
        /// Read by the background tap handler to decide whether tapping outside the keyboard closes
        /// the dialog.
        /// </summary>
        public override bool Cancelable { get; set; } = true;

        protected LicenseKeyDialog(FragmentManager manager)
        {
            _manager = manager;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            // SetStyle is called before base.OnCreate because the dialog it builds uses the style
            // that is set at that point.
            SetStyle(StyleNormal, Resource.Style.AppTheme);
            base.OnCreate(savedInstanceState);
        }

        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            Android.App.Dialog dialog = base.OnCreateDialog(savedInstanceState);
            dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            // The dialog window is flagged as not focusable, so the on-screen buttons here remain
            // the only input source.
            dialog.Window.SetFlags(WindowManagerFlags.NotFocusable, WindowManagerFlags.NotFocusable);
            return dialog;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.FragmentLicenseKey, container);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Tapping the background goes through Hide so that _showing and the Hidden event stay
            // in step with the dialog.
            view.FindViewById<ViewGroup>(Resource.Id.background).Click += (a, b) =>
            {
                if (Cancelable)
                {
                    Hide();
                }
            };

            _errorBlock = view.FindViewById<ViewGroup>(Resource.Id.errorBlock);
            _errorText = view.FindViewById<TextView>(Resource.Id.errorText);
            
            // FinishAffinity closes this activity and the activities below it in the task.
            view.FindViewById<KeyboardImageButton>(Resource.Id.btnClose).Click += (a, b) => { Activity.FinishAffinity(); };
            // Shows any error set through SetError before the view existed.
            SetError(_initErrorText);

            _field = view.FindViewById<EditText>(Resource.Id.licField);
            // Stops the system keyboard from opening when the field gains focus, while the field
            // still shows a cursor.
            _field.ShowSoftInputOnFocus = false;

            view.FindViewById(Resource.Id.doneBtn).Click += (a, b) => { Done?.Invoke(_key); };

            view.FindViewById(Resource.Id.prevBtn).Click += (a, b) =>
            {
                // Moves one key character left; the value passes through MathHelper.Clamp with
                // bounds 0 and the key length before it is used as a Substring length.
                var pos = GetKeySelectionStart() - 1;
                pos = MathHelper.Clamp(pos, 0, _key.Length);
                _field.SetSelection(FormatKey(_key.Substring(0, pos)).Length);
            };

            view.FindViewById(Resource.Id.nextBtn).Click += (a, b) =>
            {
                var pos = GetKeySelectionStart() + 1;
                pos = MathHelper.Clamp(pos, 0, _key.Length);
                _field.SetSelection(FormatKey(_key.Substring(0, pos)).Length);
            };

            // BACKSPACE
            var backBtn = view.FindViewById(Resource.Id.backBtn);
            backBtn.Click += (a, b) =>
            {
                // Backspace with key "ABCDE" and cursor after "E" (key index 5) removes "E" and
                // places the cursor at FormatKey("ABCD").Length = 4.
                var pos = GetKeySelectionStart();
                if (pos > 0)
                {
                    SetKey(_key.Remove(pos - 1, 1));
                    _field.SetSelection(FormatKey(_key.Substring(0, pos - 1)).Length);
                }
            };
            backBtn.LongClick += (a, b) => { ClearKey(); };

            // DELETE
            var delBtn = view.FindViewById(Resource.Id.delBtn);
            delBtn.Click += (a, b) =>
            {
                var pos = GetKeySelectionStart();
                // Delete removes the character after the cursor and leaves the cursor at the same
                // key index; it does nothing at the end of the key.
                if (_key.Length > 0 && pos < _key.Length)
                {
                    SetKey(_key.Remove(pos, 1));
                    _field.SetSelection(FormatKey(_key.Substring(0, pos)).Length);
                }
            };
            delBtn.LongClick += (a, b) => { ClearKey(); };

            // INSERT
            _insBtn = view.FindViewById<KeyboardImageButton>(Resource.Id.insBtn);
            // The checked state switches letter and digit keys between inserting and overwriting,
            // as read in TextBtnOnClick.
            _insBtn.Click += (a, b) => { _insBtn.Checked = !_insBtn.Checked; };

            // LETTERS
            view.FindViewById<KeyboardTextButton>(Resource.Id.keyQ).Click += TextBtnOnClick;
            view.FindViewById<KeyboardTextButton>(Resource.Id.keyW).Click += TextBtnOnClick;
            view.FindViewById<KeyboardTextButton>(Resource.Id.keyE).Click += TextBtnOnClick;
            view.FindViewById<KeyboardTextButton>(Resource.Id.keyR).Click += TextBtnOnClick;
            view.FindViewById<KeyboardTextButton>(Resource.Id.keyT).Click += TextBtnOnClick;
            view.FindViewById<KeyboardTextButton>(Resource.Id.keyY).Click += TextBtnOnClick;
            view.FindViewById<KeyboardTextButton>(Resource.Id.keyU).Click += TextBtnOnClick;
            view.FindViewById<KeyboardTextButton>(Resource.Id.keyI).Click += TextBtnOnClick;
            view.FindViewById<KeyboardTextButton>(Resource.Id.keyO).Click += TextBtnOnClick;
            view.FindViewById<KeyboardTextButton>(Resource.Id.keyP).Click += TextBtnOnClick;
            view.FindViewById<KeyboardTextButton>(Resource.Id.keyA).Click += TextBtnOnClick;
            view.FindViewById<KeyboardTextButton>(Resource.Id.keyS).Click += TextBtnOnClick;
            view.FindViewById<KeyboardTextButton>(Resource.Id.keyD).Click += TextBtnOnClick;
            view.FindViewById<KeyboardTextButton>(Resource.Id.keyF).Click += TextBtnOnClick;
            view.FindViewById<KeyboardTextButton>(Resource.Id.keyG).Click += TextBtnOnClick;
            view.FindViewById<KeyboardTextButton>(Resource.Id.keyH).Click += TextBtnOnClick;
            view.FindViewById<KeyboardTextButton>(Resource.Id.keyJ).Click += TextBtnOnClick;
            view.FindViewById<KeyboardTextButton>(Resource.Id.keyK).Click += TextBtnOnClick;
            view.FindViewById<KeyboardTextButton>(Resource.Id.keyL).Click += TextBtnOnClick;
            view.FindViewById<KeyboardTextButton>(Resource.Id.keyZ).Click += TextBtnOnClick;
            view.FindViewById<KeyboardTextButton>(Resource.Id.keyX).Click += TextBtnOnClick;
            view.FindViewById<KeyboardTextButton>(Resource.Id.keyC).Click += TextBtnOnClick;
            view.FindViewById<KeyboardTextButton>(Resource.Id.keyV).Click += TextBtnOnClick;
            view.FindViewById<KeyboardTextButton>(Resource.Id.keyB).Click += TextBtnOnClick;
            view.FindViewById<KeyboardTextButton>(Resource.Id.keyN).Click += TextBtnOnClick;
            view.FindViewById<KeyboardTextButton>(Resource.Id.keyM).Click += TextBtnOnClick;

            // NUMERIC KEYPAD
            view.FindViewById<KeyboardTextButton>(Resource.Id.key0).Click += TextBtnOnClick;
            view.FindViewById<KeyboardTextButton>(Resource.Id.key1).Click += TextBtnOnClick;
            view.FindViewById<KeyboardTextButton>(Resource.Id.key2).Click += TextBtnOnClick;
            view.FindViewById<KeyboardTextButton>(Resource.Id.key3).Click += TextBtnOnClick;
            view.FindViewById<KeyboardTextButton>(Resource.Id.key4).Click += TextBtnOnClick;
            view.FindViewById<KeyboardTextButton>(Resource.Id.key5).Click += TextBtnOnClick;
            view.FindViewById<KeyboardTextButton>(Resource.Id.key6).Click += TextBtnOnClick;
            view.FindViewById<KeyboardTextButton>(Resource.Id.key7).Click += TextBtnOnClick;
            view.FindViewById<KeyboardTextButton>(Resource.Id.key8).Click += TextBtnOnClick;
            view.FindViewById<KeyboardTextButton>(Resource.Id.key9).Click += TextBtnOnClick;
            
            // Show's text is taken as the key as given, with no length check or separator removal.
            _key = !string.IsNullOrEmpty(_initDisplayText) ? _initDisplayText : "";
            _field.Text = FormatKey(_key);
            _field.SetSelection(_field.Text.Length);
            _field.RequestFocus();

            Ready?.Invoke();
        }

        public void Show(string text = "")
        {
            // A second Show while visible is ignored, so the fragment is not added twice and Shown
            // fires once.
            if (_showing)
            {
                return;
            }

            _initDisplayText = text;
            Show(_manager, TAG);
            _showing = true;

            Shown?.Invoke();
        }

        public void Hide()
        {
            if (!_showing)
            {
                return;
            }

            // Hide only acts while _showing is set, so calling it again does not dismiss twice or
            // fire Hidden again.
            Dismiss();

            _showing = false;
            Hidden?.Invoke();
        }

        public void SetError(string msg)
        {
            // The message is stored first so a view created later still shows it; null or empty
            // hides the error block.
            _initErrorText = msg;
            
            if (_errorBlock != null)
            {
                _errorBlock.Visibility = string.IsNullOrEmpty(msg) ? ViewStates.Gone : ViewStates.Visible;
                _errorText.Text = msg;
            }
        }

        private void SetKey(string key)
        {
            _key = key;
            _field.Text = FormatKey(_key);
        }

        private void ClearKey()
        {
            _key = "";
            _field.Text = "";
        }

        private int GetKeySelectionStart()
        {
            // Counts non-separator characters before the field cursor, e.g. field "ABCD-EF" with
            // the cursor at 6 gives "ABCD-E", which is key index 5.
            var sel = _field.SelectionStart;
            var textStr = _field.Text.Substring(0, sel).Replace(KEY_SEPARATOR, "");
            return textStr.Length;
        }

        private static string FormatKey(string key)
        {
            var res = new System.Collections.Generic.List<string>();
            // Splits the key into groups of four with a shorter last group, e.g. "ABCDEFGHI"
            // becomes "ABCD-EFGH-I"; an empty key gives "".
            for (var i = 0; i < key.Length; i += KEY_CHUNK_LENGTH)
            {
                res.Add(key.Substring(i, Math.Min(KEY_CHUNK_LENGTH, key.Length - i)));
            }

            return string.Join(KEY_SEPARATOR, res);
        }

        private void TextBtnOnClick(object sender, EventArgs e)
        {
            var btn = (KeyboardTextButton) sender;

            var pos = GetKeySelectionStart();
            // In overwrite mode the character at the cursor is removed first, so a full
            // 16-character key can still be overwritten before the length check.
            if (_insBtn.Checked && pos < _key.Length)
            {
                _key = _key.Remove(pos, 1);
            }

            // Without overwrite, input stops once the key has MAX_KEY_LENGTH characters.
            if (_key.Length >= MAX_KEY_LENGTH)
            {
                return;
            }

            SetKey(_key.Insert(pos, btn.Text));
            // Puts the cursor after the new character, e.g. key "ABCDX" with "X" inserted at 4
            // gives FormatKey("ABCDX").Length = 6, past the dash.
            _field.SetSelection(FormatKey(_key.Substring(0, pos + 1)).Length);
        }

        public class Builder
        {
            private readonly Android.Content.Context _context;

            private bool _cancelable;

            public Builder(Android.Content.Context context)
            {
                _context = context;
                _cancelable = true;
            }

            /// <summary>
            /// Returns the fragment already registered under TAG unless force is true; the context
            /// must be a FragmentActivity for the cast to succeed.
            /// </summary>
            public LicenseKeyDialog Create(bool force = false)
            {
                var manager = ((FragmentActivity) _context).SupportFragmentManager;

                LicenseKeyDialog dialog = null;

                if (!force)
                {
                    dialog = manager.FindFragmentByTag(TAG) as LicenseKeyDialog;
                }

                if (dialog == null)
                {
                    dialog = new LicenseKeyDialog(manager);
                    // A new dialog has no view yet, so Cancelable is applied once OnViewCreated
                    // raises Ready; a reused one gets it directly.
                    dialog.Ready += () => dialog.Cancelable = _cancelable;
                }
                else
                {
                    dialog.Cancelable = _cancelable;
                }

                return dialog;
            }

            public Builder SetCancelable(bool value)
            {
                _cancelable = value;
                return this;
            }
        }
    }
}
