/*
 * Shows a full-window message dialog as a support DialogFragment, set up through the nested
 * Builder. Builder.Create looks up the activity's SupportFragmentManager for a fragment already
 * registered under TAG and reuses it unless force is set. Otherwise it makes a new Alert and
 * defers all configuration to the Ready event, which OnViewCreated raises once the views have been
 * found; a reused Alert is configured at once. Show and Hide guard a local _showing flag, while
 * the buttons, the overlay and the choice list route user input into the Action properties that
 * Create fills in.
 */
using System;
using Dialog = Android.App.Dialog;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Jalbetor.Adapters;

namespace Jalbetor.UI.Controls {
    /// <summary>
    /// Its views and actions are protected, so they are set from inside the class, from the nested
    /// Builder or from subclasses, not by other callers.
    /// </summary>
    public class Alert : DialogFragment {
        /// <summary>
        /// The tag under which the fragment is shown, and under which Builder.Create looks for an
        /// instance to reuse.
        /// </summary>
        public const string TAG = "toast";

        /// <summary>
        /// Set only by the protected constructor that Builder.Create uses; Show passes it to the
        /// framework's Show.
        /// </summary>
        private readonly FragmentManager _manager;
        public override bool Cancelable { get; set; } = true;

        /// <summary>
        /// These view references stay null until OnViewCreated finds them, so any code that touches
        /// them must wait for Ready or run on an instance whose view already exists.
        /// </summary>
        protected SingleIconButton PositiveBtn;
        protected SingleIconButton NegativeBtn;
        protected ViewGroup ButtonsGroup;
        protected ViewGroup ViewGroup;
        protected ViewGroup TextGroup;
        protected TextView TextField;
        protected View Divider;
        protected ListView List;
        /// <summary>
        /// Set by Show and cleared by Hide, so repeated calls to either do not show or dismiss
        /// twice.
        /// </summary>
        private bool _showing;

        /// <summary>
        /// Raised at the end of OnViewCreated, after every view field is assigned. Builder.Create
        /// hooks its configuration for new instances here.
        /// </summary>
        protected event Action Ready;

        /// <summary>
        /// The fragment framework uses this parameterless constructor when it recreates the
        /// fragment; it leaves _manager unset.
        /// </summary>
        public Alert() {
        }

        protected Alert(FragmentManager manager) {
            _manager = manager;
        }

        public bool IsShowing => _showing;
        protected Action PositiveAction { get; set; }
        protected Action NegativeAction { get; set; }
        /// <summary>
        /// Receives the zero-based position of the list row the user picked.
        /// </summary>
        protected Action<int> ChoiceAction { get; set; }

        public override void OnCreate(Bundle savedInstanceState) {
            // The style is set here so it is in place before OnCreateDialog builds the dialog.
            SetStyle(StyleNormal, Resource.Style.AppTheme);
            base.OnCreate(savedInstanceState);
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState) {
            var dialog = base.OnCreateDialog(savedInstanceState);
            // The no-title feature has to be requested before the window gets any content, which
            // is added later when the view is attached.
            dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            // The dialog window does not take input focus.
            dialog.Window.SetFlags(WindowManagerFlags.NotFocusable, WindowManagerFlags.NotFocusable);
            return dialog;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            return inflater.Inflate(Resource.Layout.dialog_message, container);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState) {
            base.OnViewCreated(view, savedInstanceState);
            ButtonsGroup = view.FindViewById<ViewGroup>(Resource.Id.buttons_group);
            ViewGroup = view.FindViewById<ViewGroup>(Resource.Id.view_group);
            PositiveBtn = view.FindViewById<SingleIconButton>(Resource.Id.dialog_positive);
            NegativeBtn = view.FindViewById<SingleIconButton>(Resource.Id.dialog_negative);
            TextField = view.FindViewById<TextView>(Resource.Id.dialog_text);
            TextGroup = view.FindViewById<ViewGroup>(Resource.Id.dialog_text_group);
            Divider = view.FindViewById<View>(Resource.Id.divider);
            // The list is built in code rather than inflated. It appears only when Builder places
            // it into ViewGroup for a single-choice dialog.
            List = new ListView(Context) { ChoiceMode = ChoiceMode.Single };
            List.ItemClick += (sender, e) => {
                // Unchecking the previously checked row before checking the new one keeps a single
                // row marked. For example, tapping row 2 after row 0 unchecks 0, checks 2 and
                // calls ChoiceAction(2).
                List.SetItemChecked(List.CheckedItemPosition, false);
                List.SetItemChecked(e.Position, true);
                ChoiceAction?.Invoke(e.Position);
            };
            // Taps on the surrounding overlay close the dialog only when Cancelable is true.
            view.FindViewById<ViewGroup>(Resource.Id.dialog_overlay).Click += (sender, args) => {
                if (Cancelable) Hide();
            };
            // The positive button only runs its action; closing the dialog is left to that action.
            PositiveBtn.Click += (sender, args) => { PositiveAction?.Invoke(); };
            // With no negative action this button just closes the dialog. With an action, that
            // action has to close the dialog itself if it should go away.
            NegativeBtn.Click += (sender, args) => {
                if (NegativeAction == null) Hide();
                else NegativeAction();
            };
            // Raised last so that handlers can use every view found above.
            Ready?.Invoke();
        }

        public void Show() {
            if (_showing) return;
            Show(_manager, TAG);
            _showing = true;
        }

        /// <summary>
        /// A null or empty message shows nothing. TextField comes from OnViewCreated, so this needs
        /// an instance whose view already exists.
        /// </summary>
        public void Show(string message){
            if (string.IsNullOrEmpty(message)) return;
            TextField.Text = message;
            Show();
        }

        public void Hide() {
            if (!_showing) return;
            Dismiss();
            _showing = false;
        }

        /// <summary>
        /// Shorthand for a cancelable, text-only dialog. It calls Builder.Create without force, so
        /// an Alert already under TAG is reconfigured and reused. The context must be a
        /// FragmentActivity.
        /// </summary>
        public static void Show(Context context, string message) {
            var builder = new Builder(context);
            builder.SetCancelable(true).SetText(message);
            builder.Create().Show();
        }


        /// <summary>
        /// Stores settings in fields and applies them in Create; each setter returns the builder so
        /// calls can be chained.
        /// </summary>
        public class Builder {
            private readonly Context _context;
            private bool _cancelable;
            private string _text;
            private bool _showDivider;
            private GravityFlags _textAlign;
            private string _positiveText;
            private string _negativeText;
            private Action<Alert> _positiveAction;
            private Action<Alert> _negativeAction;
            private View _view;
            private bool _singleChoice;
            private ArrayAdapter _adapter;
            private Action<Alert, int> _choiceAction;
            /// <summary>
            /// -1 means no row is checked at first; Create checks a row only when this value is
            /// above -1.
            /// </summary>
            private int _checkedChoice;

            public Builder(Context context) {
                _context = context;
                // By default the text sits at the top edge, centered horizontally.
                _textAlign = GravityFlags.Top | GravityFlags.CenterHorizontal;
                _cancelable = true;
                _text = null;
                _showDivider = false;
                _positiveText = null;
                _negativeText = null;
                _positiveAction = null;
                _negativeAction = null;
                _view = null;
                _singleChoice = false;
                _adapter = null;
                _choiceAction = null;
                _checkedChoice = -1;
            }

            public Alert Create(bool force = false) {
                // The context must be a FragmentActivity, or this cast throws.
                var manager = ((FragmentActivity) _context).SupportFragmentManager;
                Alert dialog = null;
                // Without force, an Alert already under TAG is reused and reconfigured; with
                // force, a new one is always made.
                if (!force) dialog = manager.FindFragmentByTag(TAG) as Alert;
                if (dialog == null) {
                    dialog = new Alert(manager);
                    // The handler reads the builder's fields when Ready fires, not when Create
                    // runs. Builder changes made after Create, but before the view is built,
                    // therefore still take effect.
                    dialog.Ready += () => {
                        dialog.Cancelable = _cancelable;
                        dialog.Divider.Visibility = _showDivider ? ViewStates.Visible : ViewStates.Gone;
                        dialog.TextField.Gravity = _textAlign;
                        dialog.TextField.Text = _text;
                        // The text area is hidden when the text is null or empty.
                        dialog.TextGroup.Visibility = !string.IsNullOrEmpty(_text) ? ViewStates.Visible : ViewStates.Gone;
                        // A button is shown only when it has a title. Its action is wrapped so the
                        // callback receives this Alert.
                        if (!string.IsNullOrEmpty(_positiveText)) {
                            dialog.PositiveBtn.Visibility = ViewStates.Visible;
                            dialog.PositiveBtn.SetText(_positiveText);
                            if (_positiveAction != null) dialog.PositiveAction = () => { _positiveAction(dialog); };
                        } else dialog.PositiveBtn.Visibility = ViewStates.Gone;
                        if (!string.IsNullOrEmpty(_negativeText)) {
                            dialog.NegativeBtn.Visibility = ViewStates.Visible;
                            dialog.NegativeBtn.SetText(_negativeText);
                            if (_negativeAction != null) dialog.NegativeAction = () => { _negativeAction(dialog); };
                        } else dialog.NegativeBtn.Visibility = ViewStates.Gone;
                        // The button row is hidden only when both buttons are Gone. For example,
                        // setting only a negative title leaves positive Gone and negative Visible,
                        // so the row stays Visible.
                        dialog.ButtonsGroup.Visibility = dialog.NegativeBtn.Visibility != ViewStates.Gone ||
                                                         dialog.PositiveBtn.Visibility != ViewStates.Gone
                            ? ViewStates.Visible
                            : ViewStates.Gone;
                        // Single choice replaces any view given to SetView, because _view is
                        // overwritten with the dialog's own list.
                        if (_singleChoice) {
                            dialog.List.Adapter = _adapter;
                            if (_checkedChoice > -1) dialog.List.SetItemChecked(_checkedChoice, true);
                            if (_choiceAction != null) dialog.ChoiceAction = i => { _choiceAction(dialog, i); };
                            _view = dialog.List;
                        }
                        if (_view != null) {
                            // Old content is removed first so a reused dialog does not stack
                            // views. The new view fills the width and takes its own height.
                            dialog.ViewGroup.RemoveAllViews();
                            dialog.ViewGroup.AddView(_view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
                            dialog.ViewGroup.Visibility = ViewStates.Visible;
                        } else dialog.ViewGroup.Visibility = ViewStates.Gone;
                    };
                } else {
                    // A reused fragment already has its views, so the same settings as in the
                    // Ready handler are applied right away.
                    dialog.Cancelable = _cancelable;
                    dialog.Divider.Visibility = _showDivider ? ViewStates.Visible : ViewStates.Gone;
                    dialog.TextField.Gravity = _textAlign;
                    dialog.TextField.Text = _text;
                    dialog.TextGroup.Visibility = !string.IsNullOrEmpty(_text) ? ViewStates.Visible : ViewStates.Gone;
                    if (!string.IsNullOrEmpty(_positiveText)) {
                        dialog.PositiveBtn.Visibility = ViewStates.Visible;
                        dialog.PositiveBtn.SetText(_positiveText);
                        if (_positiveAction != null) dialog.PositiveAction = () => { _positiveAction(dialog); };
                    } else dialog.PositiveBtn.Visibility = ViewStates.Gone;
                    if (!string.IsNullOrEmpty(_negativeText)) {
                        dialog.NegativeBtn.Visibility = ViewStates.Visible;
                        dialog.NegativeBtn.SetText(_negativeText);
                        if (_negativeAction != null) dialog.NegativeAction = () => { _negativeAction(dialog); };
                    } else dialog.NegativeBtn.Visibility = ViewStates.Gone;
                    dialog.ButtonsGroup.Visibility = dialog.NegativeBtn.Visibility != ViewStates.Gone ||
                                                     dialog.PositiveBtn.Visibility != ViewStates.Gone
                        ? ViewStates.Visible
                        : ViewStates.Gone;
                    if (_singleChoice) {
                        dialog.List.Adapter = _adapter;
                        if (_checkedChoice > -1) dialog.List.SetItemChecked(_checkedChoice, true);
                        if (_choiceAction != null) dialog.ChoiceAction = i => { _choiceAction(dialog, i); };
                        _view = dialog.List;
                    }
                    if (_view != null) {
                        dialog.ViewGroup.RemoveAllViews();
                        dialog.ViewGroup.AddView(_view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
                        dialog.ViewGroup.Visibility = ViewStates.Visible;
                    } else dialog.ViewGroup.Visibility = ViewStates.Gone;
                }
                return dialog;
            }

            public Builder SetCancelable(bool value) {
                _cancelable = value;
                return this;
            }

            public Builder SetShowDivider(bool value) {
                _showDivider = value;
                return this;
            }

            public Builder SetText(string value) {
                _text = value;
                return this;
            }

            public Builder SetTextAlign(GravityFlags value) {
                _textAlign = value;
                return this;
            }

            public Builder SetView(View value) {
                _view = value;
                return this;
            }

            public Builder SetPositiveButton(string title, Action<Alert> action) {
                _positiveText = title;
                _positiveAction = action;
                return this;
            }

            /// <summary>
            /// action may be null, in which case the negative button simply closes the dialog.
            /// </summary>
            public Builder SetNegativeButton(string title, Action<Alert> action = null) {
                _negativeText = title;
                _negativeAction = action;
                return this;
            }

            /// <summary>
            /// The strings are wrapped in a TextAdapter. selected is the zero-based row to check at
            /// first, or -1 for none.
            /// </summary>
            public Builder SetSingleChoiceItems(string[] items, int selected, Action<Alert, int> action) {
                _singleChoice = true;
                _adapter = new TextAdapter(_context, items);
                _choiceAction = action;
                _checkedChoice = selected;
                return this;
            }

            public Builder SetSingleChoiceItems(ArrayAdapter adapter, int selected, Action<Alert, int> action) {
                _singleChoice = true;
                _adapter = adapter;
                _choiceAction = action;
                _checkedChoice = selected;
                return this;
            }
        }
    }
}
