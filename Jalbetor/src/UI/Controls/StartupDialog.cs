/*
 * Shows a startup dialog with license text, a version line that can announce an update, and an
 * optional advanced section. Builder.Create reuses the fragment under TAG unless force is set. A
 * new instance waits for Ready, raised once OnViewCreated has found the views, before its settings
 * are applied; a reused one is set up at once. _showing is set by Show, cleared by Hide and
 * OnDismiss, and set again when the fragment is recreated from saved state.
 */
using System;
using Dialog = Android.App.Dialog;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Jalbetor.Utils;

namespace Jalbetor.UI.Controls {
    public class StartupDialog : DialogFragment {
        public const string TAG = "startup";
        public override bool Cancelable { get; set; } = true;

        private readonly FragmentManager _manager;
        private ViewGroup _advancedContainer;
        private TextView _licenseText;
        private TextView _versionText;
        private ImageView _updateIcon;
        private bool _showing;

        public event Action Shown;
        public event Action Hidden;
        protected event Action Ready;

        /// <summary>
        /// The framework uses this constructor when it recreates the fragment. _manager stays null,
        /// and Show then falls back to the fragment's own FragmentManager.
        /// </summary>
        public StartupDialog() {
        }

        protected StartupDialog(FragmentManager manager) {
            _manager = manager;
        }

        public bool IsShowing => _showing;

        public override void OnCreate(Bundle savedInstanceState) {
            SetStyle(StyleNormal, Resource.Style.AppTheme);
            base.OnCreate(savedInstanceState);
            // A saved state means the fragment is being recreated, which is treated here as the
            // dialog still being on screen.
            if (savedInstanceState != null) _showing = true;
        }

        public override void OnDismiss(IDialogInterface dialog) {
            base.OnDismiss(dialog);
            // Clearing the flag here also covers dismissals that do not go through Hide.
            _showing = false;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState) {
            var dialog = base.OnCreateDialog(savedInstanceState);
            dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            dialog.Window.SetFlags(WindowManagerFlags.NotFocusable, WindowManagerFlags.NotFocusable);
            return dialog;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            return inflater.Inflate(Resource.Layout.dialog_startup, container);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState) {
            base.OnViewCreated(view, savedInstanceState);
            view.FindViewById<ViewGroup>(Resource.Id.dialog_overlay).Click += (sender, args) => {
                if (Cancelable) Hide();
            };
            _advancedContainer = view.FindViewById<ViewGroup>(Resource.Id.advanced_container);
            _licenseText = view.FindViewById<TextView>(Resource.Id.text_license);
            _versionText = view.FindViewById<TextView>(Resource.Id.text_version);
            _updateIcon = view.FindViewById<ImageView>(Resource.Id.icon_update);
            Ready?.Invoke();
        }

        public void Show() {
            if (_showing) return;
            ((DialogFragment) this).Show(_manager ?? FragmentManager, TAG);
            _showing = true;
            Shown?.Invoke();
        }

        public void Hide() {
            if (!_showing) return;
            Dismiss();
            _showing = false;
            // Hidden fires only through Hide; OnDismiss on its own does not raise it.
            Hidden?.Invoke();
        }

        /// <summary>
        /// Needs the view to exist. It fills the version into the startup_update_info format string
        /// and swaps the icon.
        /// </summary>
        public void SetUpdateFound(string version) {
            _versionText.Text = string.Format(GetString(Resource.String.startup_update_info), version);
            _updateIcon.SetImageResource(Resource.Drawable.ic_cloud_download_black_32dp);
        }

        protected void SetLicenseType(LicenseType type, string date = null) {
            // Only SW1 and SW2 change the license text, and date is used only by SW2. Other values
            // leave the text as it was.
            switch (type) {
                case LicenseType.SW1:
                    _licenseText.Text = GetText(Resource.String.startup_sw_warning_build_san);
                    break;
                case LicenseType.SW2:
                    _licenseText.Text = string.Format(GetText(Resource.String.startup_sw_info_build), date);
                    break;
            }
        }

        protected void EnableAdvancedView(bool advanced) {
            _advancedContainer.Visibility = advanced ? ViewStates.Visible : ViewStates.Gone;
        }

        public class Builder {
            private readonly Context _context;
            private bool _cancelable;
            private bool _advanced;
            private LicenseType _type;
            private string _date;

            public Builder(Context context) {
                _context = context;
                _cancelable = true;
                _advanced = false;
                // With the default None, the license text stays as the layout sets it unless
                // SetLicenseType picks another type.
                _type = LicenseType.None;
            }

            public StartupDialog Create(bool force = false) {
                var manager = ((FragmentActivity) _context).SupportFragmentManager;
                StartupDialog dialog = null;
                if (!force) dialog = manager.FindFragmentByTag(TAG) as StartupDialog;
                if (dialog == null) {
                    dialog = new StartupDialog(manager);
                    // The handler reads the builder's fields when Ready fires, so builder changes
                    // made after Create still reach a new instance.
                    dialog.Ready += () => {
                        dialog.Cancelable = _cancelable;
                        dialog.EnableAdvancedView(_advanced);
                        dialog.SetLicenseType(_type, _date);
                    };
                } else {
                    dialog.Cancelable = _cancelable;
                    dialog.EnableAdvancedView(_advanced);
                    dialog.SetLicenseType(_type, _date);
                }
                return dialog;
            }

            public Builder SetCancelable(bool value) {
                _cancelable = value;
                return this;
            }

            public Builder SetAdvanced(bool value) {
                _advanced = value;
                return this;
            }

            public Builder SetLicenseType(LicenseType type, string date) {
                _type = type;
                _date = date;
                return this;
            }
        }
    }
}
