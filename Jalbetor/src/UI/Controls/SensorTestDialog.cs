/*
 * Shows a dialog with a grid of 32 sensor items and lets callers update each item's status and
 * readings. Builder.Create reuses a fragment already registered under TAG unless force is set. A
 * reused instance gets the cancelable setting at once; a new one gets it through Ready, which
 * fires after OnViewCreated has filled the grid. Show and Hide guard a local flag and raise Shown
 * and Hidden.
 */
using System;
using Dialog = Android.App.Dialog;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;

namespace Jalbetor.UI.Controls {
    public class SensorTestDialog : DialogFragment {
        public const string TAG = "test_sensors";
        public override bool Cancelable { get; set; } = true;

        private readonly FragmentManager _manager;
        private GridLayout _sensorsGrid;
        private bool _showing;

        public event Action Shown;
        public event Action Hidden;
        protected event Action Ready;

        public SensorTestDialog() {
        }

        /// <summary>
        /// Used by Builder.Create; the parameterless constructor above leaves _manager unset.
        /// </summary>
        protected SensorTestDialog(FragmentManager manager) {
            _manager = manager;
        }

        public override void OnCreate(Bundle savedInstanceState) {
            SetStyle(StyleNormal, Resource.Style.AppTheme);
            base.OnCreate(savedInstanceState);
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState) {
            var dialog = base.OnCreateDialog(savedInstanceState);
            dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            // The window has no title and does not take input focus.
            dialog.Window.SetFlags(WindowManagerFlags.NotFocusable, WindowManagerFlags.NotFocusable);
            return dialog;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            return inflater.Inflate(Resource.Layout.dialog_sensor_test, container);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState) {
            base.OnViewCreated(view, savedInstanceState);
            // Overlay taps close the dialog only when Cancelable is true.
            view.FindViewById<ViewGroup>(Resource.Id.dialog_overlay).Click += (sender, args) => {
                if (Cancelable) Hide();
            };
            _sensorsGrid = view.FindViewById<GridLayout>(Resource.Id.grid_sensors);
            var margin = Resources.GetDimensionPixelSize(Resource.Dimension.sensor_item_margin);
            // Adds 32 items with indices 0 to 31 in order, so grid child i is sensor i. Every side
            // of each item gets the same margin, taken from sensor_item_margin.
            for (var i = 0; i < 32; i++) {
                var item = new SensorItem(Context, i);
                _sensorsGrid.AddView(item, new GridLayout.LayoutParams {
                    LeftMargin = margin, RightMargin = margin, TopMargin = margin, BottomMargin = margin
                });
            }
            Ready?.Invoke();
        }

        public void Show() {
            if (_showing) return;
            ((DialogFragment) this).Show(_manager, TAG);
            _showing = true;
            // Shown and Hidden fire only through Show and Hide, not on other dismissals.
            Shown?.Invoke();
        }

        public void Hide() {
            if (!_showing) return;
            Dismiss();
            _showing = false;
            Hidden?.Invoke();
        }

        public void UpdateSensor(int index, bool status, int amplitude, float probability) {
            // index must lie in 0 to 31, and the grid must already exist. A true status shows
            // Success and a false one shows Error.
            var sensor = (SensorItem) _sensorsGrid.GetChildAt(index);
            sensor.SetStatus(status ? SensorItem.Status.Success : SensorItem.Status.Error);
            sensor.SetAmplitudeAndProbability(amplitude, probability);
        }

        public class Builder {
            private readonly Context _context;
            private bool _cancelable;

            public Builder(Context context) {
                _context = context;
                _cancelable = true;
            }

            /// <summary>
            /// The context must be a FragmentActivity. Only the cancelable setting is carried over;
            /// for a new instance it is applied when Ready fires.
            /// </summary>
            public SensorTestDialog Create(bool force = false) {
                var manager = ((FragmentActivity) _context).SupportFragmentManager;
                SensorTestDialog dialog = null;
                if (!force) dialog = manager.FindFragmentByTag(TAG) as SensorTestDialog;
                if (dialog == null) {
                    dialog = new SensorTestDialog(manager);
                    dialog.Ready += () => {
                        dialog.Cancelable = _cancelable;
                    };
                } else {
                    dialog.Cancelable = _cancelable;
                }
                return dialog;
            }

            public Builder SetCancelable(bool value) {
                _cancelable = value;
                return this;
            }
        }
    }
}
