/*
 * Shows an A-scan plot with an optional companion view, keeps a top bar of amplitude and time
 * readouts, and passes configuration changes on to both views. Each frame arrives through DoShot:
 * in envelope mode the raw samples are first replaced by their envelope, then handed to the plot
 * and, when enabled, to the companion view. The two views mirror each other's zoom through paired
 * handlers that detach themselves while they apply the mirrored change. Strobe index and touch
 * mode are kept in step: index -1 means Plot touch mode, and 0 or 1 means Cursor mode. FFTW is set
 * up for 4096 points at construction, before any frame can reach ProcessEnvelope.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Jalbetor.Classes;
using Jalbetor.UI.Controls;
using Jalbetor.UI.Plots;
using Jalbetor.Utils;
using Org.Fftw;

namespace Jalbetor.UI.Pages
{
    public class AscanPage : APage
    {
        private ArableView _arable;
        private AscanView _plot;
        private LinearLayout _topBarView;
        private TopBarItem _ampItem1, _timeItem1;
        private TopBarItem _ampItem2, _timeItem2;
        private TopBarItem _dAmpItem, _dTimeItem;
        /// <summary>
        /// Reentrancy guard for DoShot: a frame that arrives while the previous one is still being
        /// processed is dropped.
        /// </summary>
        private bool _processing;

        public AscanPage(Context context)
            : base(context)
        {
            InitLayout();
            InitParams();
        }

        /// <summary>
        /// Builds six equal-width readouts (weight 1, width 0) inside a horizontal bar that
        /// TopBarContent hands to the host. Each readout starts at zero, which with ShowLabelOnZero
        /// displays its dash placeholder until a real value is set.
        /// </summary>
        private void InitLayout()
        {
            Inflate(Context, Resource.Layout.Page_Ascan, this);
            _plot = FindViewById<AscanView>(Resource.Id.PageAscan_Plot);
            _arable = FindViewById<ArableView>(Resource.Id.PageAscan_Arable);

            _topBarView = new LinearLayout(Context)
            {
                Orientation = Orientation.Horizontal,
                ShowDividers = ShowDividers.Middle
            };
            _topBarView.SetDividerDrawable(Context.GetDrawable(Resource.Drawable.Utils_Divider));

            _ampItem1 = new TopBarItem(Context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent) { Weight = 1 },
                TitleLabel = Context.GetText(Resource.String.Common_Amplitude) + " 1",
                UnitLabel = Context.GetText(Resource.String.Common_Decibel),
                ShowLabelOnZero = true,
                ZeroLabel = "--"
            };
            _ampItem1.SetValue(0, 0);

            _timeItem1 = new TopBarItem(Context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent) { Weight = 1 },
                TitleLabel = Context.GetText(Resource.String.Common_Time) + " 1",
                UnitLabel = Context.GetText(Resource.String.Common_Microseconds),
                ShowLabelOnZero = true,
                ZeroLabel = "---"
            };
            _timeItem1.SetValue(0, 0);

            _ampItem2 = new TopBarItem(Context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent) { Weight = 1 },
                TitleLabel = Context.GetText(Resource.String.Common_Amplitude) + " 2",
                UnitLabel = Context.GetText(Resource.String.Common_Decibel),
                ShowLabelOnZero = true,
                ZeroLabel = "--"
            };
            _ampItem2.SetValue(0, 0);

            _timeItem2 = new TopBarItem(Context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent) { Weight = 1 },
                TitleLabel = Context.GetText(Resource.String.Common_Time) + " 2",
                UnitLabel = Context.GetText(Resource.String.Common_Microseconds),
                ShowLabelOnZero = true,
                ZeroLabel = "---"
            };
            _timeItem2.SetValue(0, 0);

            _dAmpItem = new TopBarItem(Context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent) { Weight = 1 },
                TitleLabel = "∆ " + Context.GetText(Resource.String.Common_Amplitude),
                UnitLabel = Context.GetText(Resource.String.Common_Decibel),
                ShowLabelOnZero = true,
                ZeroLabel = "--"
            };
            _dAmpItem.SetValue(0, 0);

            _dTimeItem = new TopBarItem(Context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent) { Weight = 1 },
                TitleLabel = "∆ " + Context.GetText(Resource.String.Common_Time),
                UnitLabel = Context.GetText(Resource.String.Common_Microseconds),
                ShowLabelOnZero = true,
                ZeroLabel = "---"
            };
            _dTimeItem.SetValue(0, 0);

            _topBarView.AddView(_ampItem1);
            _topBarView.AddView(_timeItem1);

            _topBarView.AddView(_ampItem2);
            _topBarView.AddView(_timeItem2);

            _topBarView.AddView(_dAmpItem);
            _topBarView.AddView(_dTimeItem);
        }

        /// <summary>
        /// Must run after InitLayout, because it uses the views found there.
        /// </summary>
        private void InitParams()
        {
            var config = MainApplication.ConfigAscan;
            _plot.Create();
            _plot.SelectedStrobe = GetStrobeIndex(config.StrobeSelection);
            _plot.StrobeSelected += PlotOnStrobeSelected;
            _plot.AmplitudeCalculated += PlotOnAmplitudeCalculated;
            _plot.VisualAreaChanged += PlotOnVisualAreaChanged;

            _arable.Create();
            // The companion view starts paused and resumes only when this page is selected or the
            // activity resumes while this page is current.
            _arable.OnPause();
            // Chooses the starting touch mode from the restored strobe: with no strobe (-1)
            // touches pan or zoom the plot, otherwise they move cursors.
            _arable.SetTouchMode(_plot.SelectedStrobe < 0 ? AscanPlotTouchMode.Plot : AscanPlotTouchMode.Cursor);
            _arable.Visibility = config.ArableView ? ViewStates.Visible : ViewStates.Gone;
            _arable.Loaded += ArableOnLoaded;
            _arable.CursorChanged += ArableOnCursorChanged;
            _arable.VisualAreaChanged += ArableOnVisualAreaChanged;
            _arable.TouchModeChanged += ArableOnTouchModeChanged;

            // The transform size has to match the fixed 4096-sample length used by
            // ProcessEnvelope.
            FFTW.Instance.Init(4096, 1);
        }

        public override View TopBarContent => _topBarView;

        /// <summary>
        /// Resuming the companion view shows a loading indicator, which ArableOnLoaded hides once
        /// data has loaded. Any other selected page pauses the view.
        /// </summary>
        public override void OnPageSelected(PageContentType key)
        {
            if (key == PageContentType.Ascan)
            {
                if (MainApplication.ConfigAscan.ArableView)
                {
                    _arable.OnResume();
                    Activity.ShowLoading(Activity.GetString(Resource.String.Common_DataLoading));
                }
            }
            else
                _arable.OnPause();
        }

        public override void OnActivityResume()
        {
            if (Owner.CurrentItem == PageContentType.Ascan && MainApplication.ConfigAscan.ArableView)
            {
                _arable.OnResume();
                Activity.ShowLoading(Activity.GetString(Resource.String.Common_DataLoading));
            }
        }

        public override void OnActivityPause()
        {
            _arable.OnPause();
        }

        /// <summary>
        /// Reapplies the stored receiver after a connection change so that the companion view's
        /// cursor row matches it again.
        /// </summary>
        public void OnConnectionConfigChanged(ConnectionConfig config)
        {
            _arable.RefreshConnection();

            var avgConfig = MainApplication.ConfigAscan;
            OnReceiverChanged(avgConfig.Receiver);
        }

        public void OnAlgorithmChanged(ConfigAscanAlgorithm value)
        {
            _plot.RefreshAmplitudes();
        }

        public void OnRepresentationChanged(ConfigAscanRepresentation value)
        {
            _plot.RefreshRepresentation();
        }

        /// <summary>
        /// StrobeSelected is detached while the configured value is applied, so that if the setter
        /// raises the event, PlotOnStrobeSelected does not report the same change back to the
        /// config manager.
        /// </summary>
        public void OnStrobeChanged(ConfigAscanStrobe value)
        {
            _plot.StrobeSelected -= PlotOnStrobeSelected;
            _plot.SelectedStrobe = GetStrobeIndex(value);
            _arable.SetTouchMode(_plot.SelectedStrobe < 0 ? AscanPlotTouchMode.Plot : AscanPlotTouchMode.Cursor);
            _arable.Refresh();
            _plot.StrobeSelected += PlotOnStrobeSelected;
        }

        public void OnTGCFunctionChanged()
        {
            var config = MainApplication.CurrentConfig;
            _plot.SetTGCOptions(MainApplication.ConfigAscan.TGCEnable, config.AnalogGain, config.TGCDelay, config.TGC);
            _plot.RefreshTGC();
        }

        public void OnAscanSoftwareGainChanged(int gain)
        {
            _arable.Refresh();
        }

        public void OnArableViewChanged(bool enabled)
        {
            if (enabled)
            {
                _arable.Show();
                _plot.Refresh();
            }
            else
            {
                _arable.Hide();
                _plot.Refresh();
            }
        }

        public void OnViewGateChanged(int value)
        {
            _arable.Refresh();
            _plot.Refresh();
        }

        /// <summary>
        /// Receivers are numbered from 1 and cursor rows from 0, so receiver 3 puts the cursor on
        /// row 2; ArableOnCursorChanged adds the 1 back.
        /// </summary>
        public void OnReceiverChanged(int value)
        {
            _arable.UpdateCursors(_arable.CursorX, value - 1, false);
        }

        /// <summary>
        /// Expects ascan to hold at least 4096 samples whenever envelope mode is on, because
        /// ProcessEnvelope indexes that many. In that mode the caller's array is overwritten in
        /// place.
        /// </summary>
        public void DoShot(float[] data, short[] ascan)
        {
            if (_processing) return;
            _processing = true;

            var config = MainApplication.ConfigAscan;

            if (config.Representation == ConfigAscanRepresentation.Envelope)
                ProcessEnvelope(ascan);

            _plot.Shot(ascan);

            if (config.ArableView)
                _arable.Shot(data);

            _processing = false;
        }

        /// <summary>
        /// Replaces the samples with their analytic-signal magnitude. The forward transform output
        /// is read as 4096 interleaved (real, imaginary) pairs. Bins 0 through 2048 are multiplied
        /// by -j, so (a, b) becomes (b, -a), and the remaining bins by +j, so (a, b) becomes (-b,
        /// a). This gives a Hilbert transform once the backward pass runs.
        /// </summary>
        private void ProcessEnvelope(short[] data)
        {
            // Keeps a float copy of the original samples, because the magnitude step below uses it
            // as the real part.
            var dat = new float[ 4096 ];
            for (var i = 0; i < 4096; i++)
                dat[i] = data[i];

            var fft = FFTW.Instance.ExecuteForward(dat);

            for (var i = 0; i < 4096; i++)
            {
                if (i <= 2048)
                {
                    var res = -fft[2 * i];
                    fft[2 * i] = fft[2 * i + 1];
                    fft[2 * i + 1] = res;
                }
                else
                {
                    var res = fft[2 * i];                   
                    fft[2 * i] = -fft[2 * i + 1];
                    fft[2 * i + 1] = res;
                }
            }

            fft = FFTW.Instance.ExecuteBackward(fft);

            // Each output is sqrt(x² + y²) from the original sample x and its transformed
            // counterpart y. For example, x = 3 and y = 4 give 5. The result is capped at
            // short.MaxValue so the cast cannot wrap around.
            for (var i = 0; i < 4096; i++)
            {
                var x = dat[i];
                var y = fft[i];
                data[ i ] = (short)Math.Min(Math.Sqrt(x * x + y * y), short.MaxValue);
            }
        }

        /// <summary>
        /// Converts the configured strobe option to a plot index. Any option other than First or
        /// Second becomes -1, meaning no strobe is selected.
        /// </summary>
        private static int GetStrobeIndex(ConfigAscanStrobe option)
        {
            switch (option)
            {
                case ConfigAscanStrobe.First:
                    return 0;

                case ConfigAscanStrobe.Second:
                    return 1;

                default:
                    return -1;
            }
        }

        private void ArableOnLoaded()
        {
            var context = Activity;
            // Hiding the indicator is marshalled onto the UI thread so the handler still works if
            // Loaded is raised from another thread.
            context.RunOnUiThread(() => { context.HideLoading(); });
        }

        /// <summary>
        /// Reverse of GetStrobeIndex: any index other than 0 or 1 is reported as None. The touch
        /// mode is updated before the config manager is told about the change.
        /// </summary>
        private void PlotOnStrobeSelected(int index)
        {
            ConfigAscanStrobe option = ConfigAscanStrobe.None;
            switch (index)
            {
                case 0:
                    option = ConfigAscanStrobe.First;
                    break;

                case 1:
                    option = ConfigAscanStrobe.Second;
                    break;
            }
            _arable.SetTouchMode(index < 0 ? AscanPlotTouchMode.Plot : AscanPlotTouchMode.Cursor);
            _arable.Refresh();
            Activity.ConfigManager.OnAscanStrobeChanged(option);
        }

        /// <summary>
        /// A missing amplitude is shown as 0, which the readout displays as its dash placeholder.
        /// </summary>
        private void PlotOnAmplitudeCalculated(Amplitude1D a1, Amplitude1D a2)
        {
            var config = MainApplication.ConfigAscan;

            if (a1 != null)
            {
                _ampItem1.Value = MathHelper.AmplitudeToDecibel(a1.Value);
                _timeItem1.Value = a1.X;
            }
            else
            {
                _ampItem1.Value = 0;
                _timeItem1.Value = 0;
            }
            _ampItem1.RefreshValue();
            _timeItem1.RefreshValue();

            if (a2 != null)
            {
                _ampItem2.Value = MathHelper.AmplitudeToDecibel(a2.Value);
                _timeItem2.Value = a2.X;
            }
            else
            {
                _ampItem2.Value = 0;
                _timeItem2.Value = 0;
            }
            _ampItem2.RefreshValue();
            _timeItem2.RefreshValue();

            // Differences are shown only for the two delta algorithms and only when both
            // amplitudes exist. They are taken from the already converted decibel values; for
            // example, 12.5 dB and 8 dB give 4.5 dB.
            if ((config.AmplitudeAlgorithm == ConfigAscanAlgorithm.DeltaFronts ||
                 config.AmplitudeAlgorithm == ConfigAscanAlgorithm.DeltaPeaks) && a1 != null && a2 != null)
            {
                _dAmpItem.Value = Math.Abs(_ampItem1.Value - _ampItem2.Value);
                _dTimeItem.Value = Math.Abs(_timeItem1.Value - _timeItem2.Value);
            }
            else
            {
                _dAmpItem.Value = 0;
                _dTimeItem.Value = 0;
            }
            _dAmpItem.RefreshValue();
            _dTimeItem.RefreshValue();
        }

        /// <summary>
        /// The other view's handler is detached during the mirrored zoom so that the zoom does not
        /// echo back and start an endless back-and-forth between the two views.
        /// </summary>
        private void PlotOnVisualAreaChanged(RectF area)
        {
            _arable.VisualAreaChanged -= ArableOnVisualAreaChanged;
            _arable.Zoom(area.Left, area.Right);
            _arable.VisualAreaChanged += ArableOnVisualAreaChanged;
        }

        private void ArableOnVisualAreaChanged(RectF area)
        {
            _plot.VisualAreaChanged -= PlotOnVisualAreaChanged;
            _plot.Zoom(area.Left, area.Right);
            _plot.VisualAreaChanged += PlotOnVisualAreaChanged;
        }

        /// <summary>
        /// Moving the cursor moves the plot's cursor to the same X position and reports the row as
        /// a 1-based receiver number.
        /// </summary>
        private void ArableOnCursorChanged()
        {
            _plot.UpdateCursors(_arable.CursorX);
            Activity.ConfigManager.OnAscanReceiverChanged(_arable.CursorY + 1);
        }

        /// <summary>
        /// Switching to Plot mode clears the strobe selection. Switching to Cursor mode selects the
        /// first strobe when none is selected, and leaves an existing selection unchanged.
        /// </summary>
        private void ArableOnTouchModeChanged(AscanPlotTouchMode mode)
        {
            switch (mode)
            {
                case AscanPlotTouchMode.Plot:
                    _plot.SelectedStrobe = -1;
                    break;

                case AscanPlotTouchMode.Cursor:
                    if (_plot.SelectedStrobe < 0)
                        _plot.SelectedStrobe = 0;
                    break;
            }
        }
    }
}
