/*
 * Shows one A-scan frame of 4096 samples in a line chart, together with two adjustable gates
 * (strobes), a cursor and an optional TGC curve, and lets the user pan and zoom the chart or
 * select, move and resize gates by touch. Create must run first. It inflates the layout, builds
 * the colors, strobes and area rectangles, and then InitPlot sets up the axes, renderers and data
 * sets. Shot copies each incoming frame into Data, recalculates the gate amplitudes by a
 * first-crossing or peak search, and schedules a redraw on the UI thread. The maximum and visible
 * ranges live in _maxRect and _visRect. SetVisualLimits and the nested PlotTouchListener change
 * the chart's touch matrix, and StoreAxisTransform then reads the visible range back and raises
 * VisualAreaChanged.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Content;
using Android.Support.V4.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using CoreLibrary.Utils;
using Jalbetor.Classes;
using Jalbetor.Classes.Plot;
using Jalbetor.Classes.Plot.Components;
using Jalbetor.Classes.Plot.Data;
using Jalbetor.Classes.Plot.Renderer;
using MikePhil.Charting.Charts;
using MikePhil.Charting.Components;
using MikePhil.Charting.Data;
using MikePhil.Charting.Interfaces.Datasets;
using MikePhil.Charting.Util;
using System;
using System.Collections.Generic;

namespace Jalbetor.UI.Plots
{
    /// <summary>
    /// RelativeLayout host whose children come from the Ascan layout resource. None of the
    /// constructors builds anything, so Plot, Strobe1, Strobe2, the gate views and both area
    /// rectangles stay null until Create runs.
    /// </summary>
    public class AscanView : RelativeLayout
    {
        /// <summary>
        /// The three widths are in dp and are converted to pixels with ConvertDpToPixel before use.
        /// </summary>
        private const float STROBE_LINE_WIDTH = 1;
        private const float AXIS_LINE_WIDTH = 1;
        private const float GRID_LINE_WIDTH = 0.5F;
        /// <summary>
        /// Assigned straight to the axes' TextSize, with no dp conversion here.
        /// </summary>
        private const float AXIS_TEXT_SIZE = 15;
        /// <summary>
        /// Position of the TGC set in the list built by InitDataSets (data, TGC, cursors, strobe 1,
        /// strobe 2). SetTGCOptions casts the set at this index, so reordering that list breaks the
        /// cast.
        /// </summary>
        private const int TGC_DATASET_INDEX = 1;

        /// <summary>
        /// Plot object.
        /// </summary>
        public AscanChart Plot { get; private set; }

        /// <summary>
        /// Plot colors.
        /// </summary>
        protected Dictionary<string, Color> Colors = new Dictionary<string, Color>();

        /// <summary>
        /// Matrix to store axes transform.
        /// </summary>
        private readonly Matrix _matrix = new Matrix();

        /// <summary>
        /// Visual area limits.
        /// Index 0 is left (X min) value.
        /// Index 1 is top (Y min) value.
        /// Index 2 is right (X max) value.
        /// Index 3 is bottom (Y max) value.
        /// </summary>
        private float[] _visRect;

        /// <summary>
        /// Max area limits.
        /// </summary>
        private int[] _maxRect;

        /// <summary>
        /// Cursor X.
        /// </summary>
        private int _cursorX;

        /// <summary>
        /// Gate texts.
        /// </summary>
        private TextView _gateText1, _gateText2;

        /// <summary>
        /// Gate icons.
        /// </summary>
        private ImageView _gateIcon1, _gateIcon2;

        /// <summary>
        /// Event executed when visual area is changed.
        /// </summary>
        public event Action<RectF> VisualAreaChanged;

        /// <summary>
        /// Event executed when strobe is changed.
        /// </summary>
        public event Action<int> StrobeSelected;

        /// <summary>
        /// Event executed when amplitude values are calculated.
        /// </summary>
        public event Action<Amplitude1D, Amplitude1D> AmplitudeCalculated;

        /// <summary>
        /// Data stored.
        /// </summary>
        public short[] Data { get; protected set; } = new short[4096];

        /// <summary>
        /// JNI constructor that the Xamarin runtime uses when it wraps an existing Java peer.
        /// </summary>
        protected AscanView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer): base(javaReference, transfer)
        {
        }

        public AscanView(Context context) : base(context)
        {
        }

        /// <summary>
        /// Constructor used when the view is inflated from XML. Like the others, it leaves all
        /// setup to Create.
        /// </summary>
        public AscanView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// Ascan configuration.
        /// </summary>
        public AscanConfig Config => MainApplication.ConfigAscan;

        /// <summary>
        /// X-axis value under mouse cursor.
        /// </summary>
        public int CursorX
        {
            get => this._cursorX;
            // Reads MaxArea, so it needs _maxRect, which Create sets.
            protected set
            {
                Rect max = MaxArea;
                // Keeps the cursor on a valid sample index. With the default maximum of 0..4096,
                // any value clamps into 0..4095.
                this._cursorX = MathHelper.Clamp(value, max.Left, max.Right - 1);
            }
        }

        /// <summary>
        /// Current visual area rectangle.
        /// </summary>
        public RectF VisualArea => new RectF(this._visRect[0], this._visRect[1], this._visRect[2], this._visRect[3]);

        /// <summary>
        /// Maximum area rectangle.
        /// </summary>
        public Rect MaxArea => new Rect(this._maxRect[0], this._maxRect[1], this._maxRect[2], this._maxRect[3]);

        /// <summary>
        /// Current gate selection.
        /// -1 = none, 0 = gate1, 1 = gate2.
        /// </summary>
        private int _selectedStrobe = -1;

        /// <summary>
        /// Current gate selection.
        /// -1 = none, 0 = gate1, 1 = gate2.
        /// </summary>
        public int SelectedStrobe
        {
            get => this._selectedStrobe;
            set
            {
                // Re-setting the current value raises no event and causes no redraw. The check
                // runs before clamping, so setting -5 while -1 is current still passes through and
                // fires StrobeSelected again.
                if (value == this._selectedStrobe)
                {
                    return;
                }

                // Any negative value means no selection and any value above 1 means gate 2. For
                // example, 5 becomes 1.
                if (value < 0)
                {
                    value = -1;
                }
                else if (value > 1)
                {
                    value = 1;
                }

                this._selectedStrobe = value;

                // Turns the index into one flag per gate. For -1 both flags stay false.
                bool selected1 = false, selected2 = false;
                switch (this._selectedStrobe)
                {
                    case 0:
                        selected1 = true;
                        break;
                    case 1:
                        selected2 = true;
                        break;
                }

                // Only the selected gate's icon is shown. Gone also removes the icon from the
                // layout pass.
                this._gateIcon1.Visibility = selected1 ? ViewStates.Visible : ViewStates.Gone;
                this._gateIcon2.Visibility = selected2 ? ViewStates.Visible : ViewStates.Gone;
                this.Strobe1.Selected = selected1;
                this.Strobe2.Selected = selected2;

                // Raised after the icons and Selected flags are updated, so handlers see the new
                // state.
                this.StrobeSelected?.Invoke(this._selectedStrobe);

                this.RefreshPlot();
            }
        }

        /// <summary>
        /// Strobe 1.
        /// </summary>
        public Strobe1D Strobe1 { get; private set; }

        /// <summary>
        /// Strobe 2.
        /// </summary>
        public Strobe1D Strobe2 { get; private set; }

        /// <summary>
        /// Flag to indicate if this view was already initiated.
        /// </summary>
        private bool _initiated = false;

        /// <summary>
        /// Remove all the child views.
        /// </summary>
        public override void RemoveAllViews()
        {
            // Children exist only after Create. Clearing the flag lets a later Create inflate the
            // layout again.
            if (this._initiated)
            {
                base.RemoveAllViews();
            }

            this._initiated = false;
        }

        /// <summary>
        /// Execute iconic actions with dispose.
        /// </summary>
        public void Dispose()
        {
            // The chart and gate texts are disposed before the base view.
            this.Plot?.Dispose();
            this._gateText1?.Dispose();
            this._gateText2?.Dispose();

            base.Dispose();
        }

        /// <summary>
        /// Create all the view components and initiate this object.
        /// </summary>
        public void Create()
        {
            // Makes Create idempotent until RemoveAllViews resets the flag.
            if (this._initiated)
            {
                return;
            }

            // Captured once so that Representation and ViewGate are read from a single config
            // object during setup.
            AscanConfig config = this.Config;

            //Inflate the layout of this view
            Inflate(this.Context, Resource.Layout.Ascan, this);

            //Load plot and texts
            Plot = FindViewById<AscanChart>(Resource.Id.chart);
            // These lookups depend on the Inflate call just above, which adds the Ascan layout's
            // views as children of this view.
            _gateText1 = FindViewById<TextView>(Resource.Id.ascan_gate_text_1);
            _gateText2 = FindViewById<TextView>(Resource.Id.ascan_gate_text_2);
            _gateIcon1 = FindViewById<ImageView>(Resource.Id.ascan_gate_icon_1);
            _gateIcon2 = FindViewById<ImageView>(Resource.Id.ascan_gate_icon_2);

            //Gate icons hidden
            this._gateIcon1.Visibility = ViewStates.Gone;
            // Icons start hidden because no gate is selected (_selectedStrobe is -1).
            this._gateIcon2.Visibility = ViewStates.Gone;

            //Create colors
            this.Colors.Clear();
            // Replaces the dictionary. Later code looks up the keys axis, grid, cursor, series,
            // strobe1, strobe2 and tgc by name, so an override of GeneratePlotColors missing any
            // of them fails at the first lookup.
            this.Colors = this.GeneratePlotColors();

            //Create strobes
            this.Strobe1 = new Strobe1D()
            {
                X0 = 100,
                X1 = 250,
                Y = 75,
                Amplitude = null
            };

            // Default gates: gate 1 covers x 100..250 at level 75, and gate 2 covers 400..800 at
            // -50. A null Amplitude means nothing has been detected yet.
            this.Strobe2 = new Strobe1D()
            {
                X0 = 400,
                X1 = 800,
                Y = -50,
                Amplitude = null
            };

            //Setup icon colors
            ImageViewCompat.SetImageTintList(this._gateIcon1, ColorStateList.ValueOf(this.Colors["strobe1"]));
            // Icons and texts take the gate's own color, so each readout matches its gate line.
            ImageViewCompat.SetImageTintList(this._gateIcon2, ColorStateList.ValueOf(this.Colors["strobe2"]));
            this._gateText1.SetTextColor(this.Colors["strobe1"]);
            this._gateText2.SetTextColor(this.Colors["strobe2"]);

            //Update descriptive strobe texts
            this.UpdateStrobeText();

            //Set default values for rectangles
            if (this._maxRect == null)
            {
                // Built only once, so a repeated Create after RemoveAllViews keeps the current
                // limits. X spans 0..4096, one unit per sample. Y spans -100..100 when
                // Representation's underlying value is 0, and 0..100 otherwise.
                this._maxRect = new int[] { 0, (int)config.Representation == 0 ? -100 : 0, 4096, 100 };
            }

            if (this._visRect == null)
            {
                // The initial view shows the full Y range and X from the left limit to
                // config.ViewGate.
                this._visRect = new float[] {this._maxRect[0], this._maxRect[1], config.ViewGate, this._maxRect[3] };
            }

            // InitPlot reads Colors, both strobes and both rectangles, so it must follow their
            // setup.
            this.InitPlot();

            // Set last, so an exception during setup leaves the view uninitiated.
            this._initiated = true;
        }

        /// <summary>
        /// Destroy view and leave memory.
        /// </summary>
        public void Destroy()
        {
            // Children are removed before the view itself is disposed.
            this.RemoveAllViews();
            this.Dispose(true);
        }

        /// <summary>
        /// Refresh display.
        /// </summary>
        public void Refresh()
        {
            // Only schedules a chart redraw. It does not recompute amplitudes.
            this.RefreshPlot();
        }

        //===============================================================//
        //====================INIT METHODS ==============================//
        //===============================================================//

        protected void InitPlot()
        {
            // Colors
            Color axisColor = this.Colors["axis"];
            // Colors must already be filled by GeneratePlotColors.
            Color gridColor = this.Colors["grid"];

            // Dimensions
            Rect max = this.MaxArea;
            // Both areas are read before any axis is changed. The visual area is reapplied by Zoom
            // once the data is attached.
            RectF vis = this.VisualArea;

            // The dash length and the gap are both 2 dp.
            var axisLineWidth = MikePhil.Charting.Util.Utils.ConvertDpToPixel(AXIS_LINE_WIDTH);
            var gridLineWidth = MikePhil.Charting.Util.Utils.ConvertDpToPixel(GRID_LINE_WIDTH);
            var gridDash = MikePhil.Charting.Util.Utils.ConvertDpToPixel(2);

            // Chart behaviour
            var listener = new PlotTouchListener(this, this.Plot.ViewPortHandler.MatrixTouch);
            // The custom listener replaces the chart's default touch handling. It is given the
            // chart's own MatrixTouch, so its edits act on the viewport directly.
            this.Plot.SetOnTouchListener(listener);

            // Setup frame
            this.Plot.SetBorderColor(axisColor);
            // The border uses the axis color and width, forming the plot frame.
            this.Plot.SetBorderWidth(axisLineWidth);

            // Setup data renderer
            this.Plot.Renderer = new AscanDataRenderer(this);

            // Setup Y-axis right
            YAxis yRight = this.Plot.AxisRight;
            // The right axis has a fixed 0..36 range and is used only by the TGC set.
            // SetTGCOptions clips the curve to this maximum.
            yRight.AxisMinimum = 0;
            yRight.AxisMaximum = 36;
            yRight.SetPosition(YAxis.YAxisLabelPosition.InsideChart);
            yRight.TextColor = axisColor;
            yRight.TextSize = AXIS_TEXT_SIZE;
            yRight.SetDrawAxisLine(false);
            yRight.SetDrawGridLines(false);
            yRight.Inverted = false;
            yRight.ValueFormatter = new AxisValueFormatter(0);

            // Custom renderers draw the ticks with major ticks at axis width and minor ticks at
            // grid width.
            this.Plot.RendererRightYAxis = new AscanYRightAxisRenderer(Plot)
            {
                TickColor = axisColor,
                MinorTicksStrokeWidth = gridLineWidth,
                MajorTicksStrokeWidth = axisLineWidth
            };

            // Setup Y-axis left
            YAxis yLeft = this.Plot.AxisLeft;
            // The left axis is the amplitude axis and covers the full maximum range. Zooming works
            // through the touch matrix, not through these limits.
            yLeft.AxisMinimum = max.Top;
            yLeft.AxisMaximum = max.Bottom;
            yLeft.SetPosition(YAxis.YAxisLabelPosition.InsideChart);
            yLeft.TextColor = axisColor;
            yLeft.TextSize = AXIS_TEXT_SIZE;
            yLeft.SetDrawAxisLine(false);
            yLeft.SetDrawGridLines(true);
            yLeft.GridColor = gridColor;
            yLeft.GridLineWidth = gridLineWidth;
            yLeft.EnableGridDashedLine(gridDash, gridDash, 0f);
            yLeft.Inverted = false;
            yLeft.ValueFormatter = new AxisValueFormatter(0);

            this.Plot.RendererLeftYAxis = new AscanYLeftAxisRenderer(Plot)
            {
                TickColor = axisColor,
                MinorTicksStrokeWidth = gridLineWidth,
                MajorTicksStrokeWidth = axisLineWidth
            };

            // Setup X-axis
            XAxis x = this.Plot.XAxis;
            // The X axis spans the whole sample range of the maximum area.
            x.AxisMinimum = max.Left;
            x.AxisMaximum = max.Right;
            x.Position = XAxis.XAxisPosition.BottomInside;
            x.TextColor = axisColor;
            x.TextSize = AXIS_TEXT_SIZE;
            x.SetDrawAxisLine(false);
            x.SetDrawGridLines(true);
            x.GridColor = gridColor;
            x.GridLineWidth = gridLineWidth;
            x.EnableGridDashedLine(gridDash, gridDash, 0f);
            x.ValueFormatter = new AxisValueFormatter(0);

            this.Plot.SetXAxisRenderer(new AscanXAxisRenderer(this.Plot)
            {
                TickColor = axisColor,
                MinorTicksStrokeWidth = gridLineWidth,
                MajorTicksStrokeWidth = axisLineWidth
            });

            // Data sets
            var lineDataSet = this.InitDataSets();
            // The data sets must be attached before Zoom and SetTGCOptions, which read Plot.Data
            // and the viewport.
            this.Plot.Data = new LineData(lineDataSet);

            // Apply visual transform
            this.Zoom(vis.Left, vis.Right);

            // TGC options
            BscanConfig preconfig = MainApplication.CurrentConfig;
            // Runs last because it fetches the TGC data set by index from Plot.Data.
            this.SetTGCOptions(MainApplication.ConfigAscan.TGCEnable, preconfig.AnalogGain, preconfig.TGCDelay, preconfig.TGC);
        }

        protected IList<ILineDataSet> InitDataSets()
        {
            // Every key must exist in Colors. A missing one throws here.
            Color cursorColor = this.Colors["cursor"];
            Color strobe1Color = this.Colors["strobe1"];
            Color strobe2Color = this.Colors["strobe2"];
            Color seriesColor = this.Colors["series"];
            Color tgcColor = this.Colors["tgc"];

            // The trace and the TGC curve share the thin grid width, while the gates use the wider
            // strobe width.
            var strokeWidth = MikePhil.Charting.Util.Utils.ConvertDpToPixel(GRID_LINE_WIDTH);
            var strobeLineWidth = MikePhil.Charting.Util.Utils.ConvertDpToPixel(STROBE_LINE_WIDTH);

            // The sample trace is plotted against the left (amplitude) axis.
            AscanDataDataSet data = new AscanDataDataSet("Data");
            data.SetColor(seriesColor, 255);
            data.AxisDependency = YAxis.AxisDependency.Left;
            data.LineWidth = strokeWidth;

            // The TGC curve is plotted against the right axis, so its 0..36 scale is independent
            // of the amplitude range.
            AscanTgcDataSet tgc = new AscanTgcDataSet("TGC");
            tgc.SetColor(tgcColor, 255);
            tgc.AxisDependency = YAxis.AxisDependency.Right;
            tgc.LineWidth = strokeWidth;

            AscanCursorDataSet cursors = new AscanCursorDataSet("Cursors");
            // Alpha 128 draws the cursor half transparent.
            cursors.SetColor(cursorColor, 128);
            cursors.AxisDependency = YAxis.AxisDependency.Left;

            // Each gate set receives the Strobe1D object itself rather than copies of its values.
            AscanStrobeDataSet strobe1 = new AscanStrobeDataSet(this.Strobe1, "Strobe 1");
            strobe1.SetColor(strobe1Color, 255);
            strobe1.AxisDependency = YAxis.AxisDependency.Left;
            strobe1.LineWidth = strobeLineWidth;

            AscanStrobeDataSet strobe2 = new AscanStrobeDataSet(this.Strobe2, "Strobe 2");
            strobe2.SetColor(strobe2Color, 255);
            strobe2.AxisDependency = YAxis.AxisDependency.Left;
            // Only gate 2 has DrawTwoTicks set.
            strobe2.DrawTwoTicks = true;
            strobe2.LineWidth = strobeLineWidth;

            // The order defines the data set indices. TGC must stay at index 1 for
            // TGC_DATASET_INDEX.
            List<ILineDataSet> result = new List<ILineDataSet>();
            result.Add(data);
            result.Add(tgc);
            result.Add(cursors);
            result.Add(strobe1);
            result.Add(strobe2);
            return result;
        }

        /// <summary>
        /// Virtual so a subclass can supply other colors. It must return the same seven keys.
        /// </summary>
        protected virtual Dictionary<string, Color> GeneratePlotColors()
        {
            Dictionary<string, Color> result = new Dictionary<string, Color>();

            // ContextCompat.GetColor returns a packed ARGB int, which is wrapped in an Android
            // Color.
            result.Add("axis", new Color(ContextCompat.GetColor(Context, Resource.Color.ascan_axis)));
            result.Add("grid", new Color(ContextCompat.GetColor(Context, Resource.Color.ascan_grid)));
            result.Add("cursor", new Color(ContextCompat.GetColor(Context, Resource.Color.ascan_cursor)));
            result.Add("series", new Color(ContextCompat.GetColor(Context, Resource.Color.ascan_wave)));
            result.Add("strobe1", new Color(ContextCompat.GetColor(Context, Resource.Color.ascan_strobe1)));
            result.Add("strobe2", new Color(ContextCompat.GetColor(Context, Resource.Color.ascan_strobe2)));
            result.Add("tgc", new Color(ContextCompat.GetColor(Context, Resource.Color.ascan_tgc)));

            return result;
        }

        //===============================================================//
        //==================== END INIT METHODS =========================//
        //===============================================================//

        //===============================================================//
        //==================== GATE METHODS =============================//
        //===============================================================//

        /// <summary>
        /// Update descriptive gate texts.
        /// </summary>
        private void UpdateStrobeText()
        {
            // Uses the gate levels as stored. X values come straight from the strobes.
            float amp1 = this.Strobe1.Y;
            float amp2 = this.Strobe2.Y;

            // Outside the Normal representation, the level is shown as a magnitude. For example,
            // gate 2's default -50 reads as 50%.
            if (this.Config.Representation != ConfigAscanRepresentation.Normal)
            {
                amp1 = Math.Abs(this.Strobe1.Y);
                amp2 = Math.Abs(this.Strobe2.Y);
            }

            // Builds "[X0 - X1, level%]" for each gate, passing 0 as the precision to
            // MathHelper.FormatNumber.
            this._gateText1.Text = "[" + MathHelper.FormatNumber(this.Strobe1.X0, 0) + " - " + MathHelper.FormatNumber(this.Strobe1.X1, 0) + ", " + MathHelper.FormatNumber(amp1, 0) + "%]";
            this._gateText2.Text = "[" + MathHelper.FormatNumber(this.Strobe2.X0, 0) + " - " + MathHelper.FormatNumber(this.Strobe2.X1, 0) + ", " + MathHelper.FormatNumber(amp2, 0) + "%]";
        }

        //===============================================================//
        //==================== END GATE METHODS =========================//
        //===============================================================//

        //===============================================================//
        //================ DEVICE INTERFACE METHODS =====================//
        //===============================================================//

        public void Shot(short[] data)
        {
            // Only complete frames of exactly 4096 samples are accepted. Anything else is ignored
            // with no redraw.
            if (data == null || data.Length != 4096)
            {
                return;
            }

            // BlockCopy counts bytes, so 4096 samples copy 8192 bytes. Data keeps its own array
            // rather than the caller's.
            Buffer.BlockCopy(data, 0, this.Data, 0, data.Length * sizeof(short));
            // Amplitudes are computed on the calling thread, and the redraw is posted to the UI
            // thread. Context must be an Activity, or the cast throws.
            this.RecalculateAmplitudes();
            ((Activity)this.Context).RunOnUiThread(this.RefreshPlot);
        }

        public void RefreshRepresentation()
        {
            // Recomputes the lower Y limit from the representation in the same way Create does, as
            // -100 or 0.
            int top = (int)this.Config.Representation == 0 ? -100 : 0;
            Rect max = this.MaxArea;

            //Apply new strobe text
            this.UpdateStrobeText();

            // Only the top limit changes. The X range and the bottom limit are carried over from
            // the current maximum area.
            this.SetAbsoluteLimits(max.Left, max.Right, top, max.Bottom);
            this.RefreshPlot();
        }

        public void RefreshAmplitudes()
        {
            // Redraws after recomputing, so the markers match the current data.
            this.RecalculateAmplitudes();
            this.RefreshPlot();
        }

        /// <summary>
        /// Move visual area to a new scroll area.
        /// </summary>
        /// <param name="left">X value in left.</param>
        /// <param name="right">X value in right.</param>
        public void Zoom(float left, float right)
        {
            // Changes only the X window. The current Y range of the visual area is kept.
            RectF vis = this.VisualArea;
            this.SetVisualLimits(left, right, vis.Top, vis.Bottom);
            this.ApplyAxesTransform();
        }

        /// <summary>
        /// Zoom up to zero offset.
        /// </summary>
        protected void ZoomToOrigin()
        {
            // Restores the initial window: X from the left limit to config.ViewGate, and the full
            // Y range.
            Rect max = this.MaxArea;
            this.SetVisualLimits(max.Left, this.Config.ViewGate, max.Top, max.Bottom);
            this.ApplyAxesTransform();
        }

        /// <summary>
        /// Run an invalidation over the plot.
        /// </summary>
        protected void RefreshPlot()
        {
            // Invalidate only schedules a redraw. Nothing is drawn synchronously.
            this.Plot.Invalidate();
        }

        /// <summary>
        /// Setup new range for absolute limits.
        /// </summary>
        /// <param name="left">X value in left.</param>
        /// <param name="right">X value in right.</param>
        /// <param name="top">Y value in left.</param>
        /// <param name="bottom">Y value in right.</param>
        protected void SetAbsoluteLimits(float left, float right, float top, float bottom)
        {
            //Recover the App matrix
            this._matrix.Set(this.Plot.ViewPortHandler.MatrixTouch);

            //Setup new rect
            this._maxRect[0] = (int)Math.Round(left);
            // Stored rounded to int, so fractional limits are lost in MaxArea, while the chart
            // axes below receive the exact floats.
            this._maxRect[1] = (int)Math.Round(top);
            this._maxRect[2] = (int)Math.Round(right);
            this._maxRect[3] = (int)Math.Round(bottom);

            this.Plot.XAxis.AxisMinimum = left;
            this.Plot.XAxis.AxisMaximum = right;
            this.Plot.AxisLeft.AxisMinimum = top;
            this.Plot.AxisLeft.AxisMaximum = bottom;

            // Makes the chart recompute its ranges and offsets from the new axis limits.
            this.Plot.NotifyDataSetChanged();
        }

        /// <summary>
        /// Setup new range for visual limits.
        /// </summary>
        /// <param name="left">X value in left.</param>
        /// <param name="right">X value in right.</param>
        /// <param name="top">Y value in left.</param>
        /// <param name="bottom">Y value in right.</param>
        protected void SetVisualLimits(float left, float right, float top, float bottom)
        {
            // Get zoom vector
            Rect rectMax = this.MaxArea;
            // The zoom factor is maximum span over requested span. With a maximum of 0..4096 and a
            // request of 0..1024, scaleX is 4. With the full 200-unit Y range, scaleY is 1.
            float scaleX = rectMax.Width() / (right - left);
            float scaleY = rectMax.Height() / (bottom - top);

            // Set new zoom
            this.Plot.ViewPortHandler.SetZoom(scaleX, scaleY, this._matrix);
            // The zoomed matrix becomes the chart's touch matrix before the point below is mapped,
            // so the pixel lookup uses the new scale.
            this.Plot.ViewPortHandler.MatrixTouch.Set(this._matrix);

            // Set new transform
            MPPointD touchPoint = this.Plot.GetPixelForValues(left, top, YAxis.AxisDependency.Left);
            // Shifts the matrix by the pixel position of the value (left, top) under the new zoom.
            // The Y component is negated when the left axis is inverted.
            this.Plot.ViewPortHandler.Translate(new float[] { (float)touchPoint.X, this.Plot.AxisLeft.Inverted ? (float)-touchPoint.Y : (float)touchPoint.Y }, this._matrix);
            this.Plot.ViewPortHandler.Refresh(this._matrix, this.Plot, false);
            // MPPointD instances are pooled, so this one is returned after use.
            MPPointD.RecycleInstance(touchPoint);

            // Reads the resulting window back so that _visRect reflects what the chart really
            // shows after its limits are applied.
            this.StoreAxisTransform();
        }

        /// <summary>
        /// Store axis zoom and translated attributes.
        /// </summary>
        protected void StoreAxisTransform()
        {
            // Refresh plot
            this.RefreshPlot();

            // Maps the content rectangle's corners to data values. The top-left pixel gives the
            // minimum X, and the bottom-right pixel gives the maximum X.
            RectF content = this.Plot.ContentRect;
            MPPointD left = this.Plot.GetValuesByTouchPoint(content.Left, content.Top, YAxis.AxisDependency.Left);
            MPPointD right = this.Plot.GetValuesByTouchPoint(content.Right, content.Bottom, YAxis.AxisDependency.Left);

            //Store visual area
            this._visRect[0] = (int)Math.Round(left.X);
            // On a non-inverted axis the bottom corner holds the lowest value, so Y min comes from
            // the bottom-right point. When the axis is inverted, the corners swap. All four values
            // are rounded to whole units.
            this._visRect[1] = (int)Math.Round(!this.Plot.AxisLeft.Inverted ? right.Y : left.Y);
            this._visRect[2] = (int)Math.Round(right.X);
            this._visRect[3] = (int)Math.Round(!this.Plot.AxisLeft.Inverted ? left.Y : right.Y);

            // Raised after all four values are stored, so handlers receive a consistent rectangle.
            this.VisualAreaChanged?.Invoke(this.VisualArea);
        }

        /// <summary>
        /// Apply axes transform over this view.
        /// </summary>
        protected void ApplyAxesTransform()
        {
        }

        //===============================================================//
        //============== END DEVICE INTERFACE METHODS ===================//
        //===============================================================//

        /// <summary>
        /// Update cursors dataset.
        /// </summary>
        /// <param name="cursorX">Cursor X value.</param>
        public void UpdateCursors(int cursorX)
        {
            // Goes through the CursorX setter, so out-of-range values are clamped to the maximum
            // area.
            this.CursorX = cursorX;
            this.RefreshPlot();
        }

        /// <summary>
        /// Return the strobe that is hit by a given center.
        /// </summary>
        /// <param name="xCenter">X center point.</param>
        /// <param name="yCenter">Y center point.</param>
        /// <returns>Hit strobe.</returns>
        public int HitStrobe(double xCenter, double yCenter)
        {
            // The hit tolerance is a tenth of the visible span on each axis. In a view of 0..1024
            // by -100..100, grabX is 102.4 and grabY is 20, so a touch at (90, 60) hits default
            // gate 1 (100..250 at 75).
            RectF vis = this.VisualArea;
            float grabY = vis.Height() / 10;
            float grabX = vis.Width() / 10;

            // Check hit on strobe no.1
            float strobeYValue = this.Config.Representation != ConfigAscanRepresentation.Normal ? Math.Abs(this.Strobe1.Y) : this.Strobe1.Y;
            // Gate 1 is tested first, so where both tolerance zones overlap, gate 1 wins.
            if (yCenter >= strobeYValue - grabY && yCenter <= strobeYValue + grabY && xCenter >= this.Strobe1.X0 - grabX && xCenter <= this.Strobe1.X1 + grabX)
            {
                //Strobe hit!
                return 0;
            }

            // Check hit on strobe no.2
            strobeYValue = this.Config.Representation != ConfigAscanRepresentation.Normal ? Math.Abs(this.Strobe2.Y) : this.Strobe2.Y;
            if (yCenter >= strobeYValue - grabY && yCenter <= strobeYValue + grabY && xCenter >= this.Strobe2.X0 - grabX && xCenter <= this.Strobe2.X1 + grabX)
            {
                //Strobe hit!
                return 1;
            }

            // -1 means neither gate was near the point, the same value SelectedStrobe uses for no
            // selection.
            return -1;
        }

        /// <summary>
        /// Pan the given strobe by a delta.
        /// </summary>
        /// <param name="strobe">Strobe to pan.</param>
        /// <param name="deltaX">Delta X value.</param>
        /// <param name="deltaY">Delta Y value.</param>
        public void PanStrobe(Strobe1D strobe, float deltaX, float deltaY)
        {
            // Outside the Normal representation, a negative level is replaced by its magnitude
            // before the delta is added, so a gate at -50 moves from 50. The level is not clamped
            // here.
            float amplitude = this.Config.Representation != ConfigAscanRepresentation.Normal ? Math.Abs(strobe.Y) : strobe.Y;
            strobe.Y = amplitude + deltaY;

            Rect max = this.MaxArea;
            int maxX1 = max.Right, maxX0 = max.Left;
            // The width is saved so that pinning to an edge keeps the gate's length.
            float width = strobe.X1 - strobe.X0;

            // The gate shifts only if both edges stay inside the maximum area. Otherwise it is
            // pinned to the crossed edge. For example, with 0..4096 and a gate at 100..250, deltaX
            // -150 gives 0..150.
            if (strobe.X0 + deltaX >= maxX0 && strobe.X1 + deltaX <= maxX1)
            {
                strobe.X0 += deltaX;
                strobe.X1 += deltaX;
            }
            else if (strobe.X0 + deltaX < maxX0)
            {
                strobe.X0 = maxX0;
                strobe.X1 = maxX0 + width;
            }
            else if (strobe.X1 + deltaX > maxX1)
            {
                strobe.X1 = maxX1;
                strobe.X0 = maxX1 - width;
            }

            this.ApplyStrobe();
        }

        /// <summary>
        /// Pan the given strobe at a given center.
        /// </summary>
        /// <param name="strobe">Strobe to pan.</param>
        /// <param name="xCenter">X center to pan.</param>
        /// <param name="yValue">Y value assigned to strobe.</param>
        public void PanStrobeAt(Strobe1D strobe, float xCenter, float yValue)
        {
            Rect max = this.MaxArea;
            int maxX1 = max.Right, maxX0 = max.Left;
            float width = strobe.X1 - strobe.X0;
            // g is how far the gate's center lies from the target. For a gate at 100..250 (center
            // 175) and xCenter 500, g is -325, so x0 becomes 425 and x1 becomes 575.
            float g = (strobe.X1 + strobe.X0) * 0.5F - xCenter;
            float x0 = strobe.X0 - g;
            float x1 = strobe.X1 - g;

            // The level is clamped to -100..100 whatever the representation, unlike PanStrobe.
            strobe.Y = MathHelper.Clamp(yValue, -100, 100);

            // Same edge pinning as PanStrobe, with the width preserved.
            if (x0 >= maxX0 && x1 <= maxX1)
            {
                strobe.X0 = x0;
                strobe.X1 = x1;
            }
            else if (x0 < maxX0)
            {
                strobe.X0 = maxX0;
                strobe.X1 = maxX0 + width;
            }
            else if (x1 > maxX1)
            {
                strobe.X1 = maxX1;
                strobe.X0 = maxX1 - width;
            }

            this.ApplyStrobe();
        }

        /// <summary>
        /// Zoom the given strobe at a given center.
        /// </summary>
        /// <param name="strobe">Strobe to pan.</param>
        /// <param name="zoomFactor">Zoom X horizontal bound.</param>
        public void ZoomStrobeAt(Strobe1D strobe, float zoomFactor)
        {
            Rect max = this.MaxArea;
            int maxX1 = max.Right, maxX0 = max.Left;
            // Both edges scale about the gate's center. For a gate at 100..250 with factor 2, the
            // result is 25..325. A factor below 1 narrows the gate.
            float g = (strobe.X1 + strobe.X0) * 0.5F;
            float x0 = (strobe.X0 - g) * zoomFactor + g;
            float x1 = (strobe.X1 - g) * zoomFactor + g;

            // A result that would leave the maximum area is dropped entirely, with no pinning, but
            // the amplitudes and text are still refreshed.
            if (x0 >= maxX0 && x1 <= maxX1)
            {
                strobe.X0 = x0;
                strobe.X1 = x1;
            }

            this.ApplyStrobe();
        }

        /// <summary>
        /// Apply selected strobe parameters.
        /// </summary>
        public void ApplyStrobe()
        {
            // Amplitudes are recomputed first, then the text, then the redraw, so the redraw shows
            // the new detection.
            this.RecalculateAmplitudes();
            this.UpdateStrobeText();
            this.RefreshPlot();
        }

        /// <summary>
        /// Recalculate gate amplitudes.
        /// </summary>
        public void RecalculateAmplitudes()
        {
            ConfigAscanAlgorithm alg = this.Config.AmplitudeAlgorithm;
            // Front and DeltaFronts share the first-crossing search, and Peak and DeltaPeaks share
            // the peak search. Any other algorithm leaves both amplitudes as they were.
            if (alg == ConfigAscanAlgorithm.Front || alg == ConfigAscanAlgorithm.DeltaFronts)
            {
                this.CalculateAmplitudeByFront(this.Strobe1);
                this.CalculateAmplitudeByFront(this.Strobe2);
            }
            else if (alg == ConfigAscanAlgorithm.Peak || alg == ConfigAscanAlgorithm.DeltaPeaks)
            {
                this.CalculateAmplitudeByPeak(this.Strobe1);
                this.CalculateAmplitudeByPeak(this.Strobe2);
            }

            // Join to UI thread
            ((Activity)Context).RunOnUiThread(() =>
            {
                // The handler runs later on the UI thread and reads the strobes' Amplitude objects
                // at that moment, not when it was posted.
                this.AmplitudeCalculated?.Invoke(this.Strobe1.Amplitude, this.Strobe2.Amplitude);
            });
        }

        protected void CalculateAmplitudeByFront(Strobe1D strobe)
        {
            ConfigAscanRepresentation representation = this.Config.Representation;
            // Gate edges are truncated to indices. The loop runs from X0 inclusive to X1
            // exclusive, so 100.7..250.2 scans 100..249.
            int x0 = (int)strobe.X0, x1 = (int)strobe.X1;
            // The gate level, a percentage, is converted to raw sample units. Outside the Normal
            // representation, its magnitude is used.
            float threshold = Jalbetor.Utils.MathHelper.PercentToRawAmplitude(representation == ConfigAscanRepresentation.Normal ? strobe.Y : Math.Abs(strobe.Y));
            // x = -1 marks that nothing has been found.
            int x = -1; float y = 0;

            for (int ix = x0; ix < x1; ix++)
            {
                // Outside the Normal representation, samples are compared as magnitudes, like the
                // threshold.
                short iy = representation == ConfigAscanRepresentation.Normal ? this.Data[ix] : Math.Abs(this.Data[ix]);

                // A negative threshold looks for the first sample at or below it, and any other
                // threshold for the first sample at or above it. The first match ends the scan.
                if (threshold < 0 ? iy <= threshold : iy >= threshold)
                {
                    x = ix;
                    y = iy;
                    break;
                }
            }

            // With no crossing in the gate, Amplitude becomes null, which subscribers and the
            // readout take as no detection.
            if (x < 0)
            {
                //Not detected
                if (strobe.Amplitude != null)
                {
                    strobe.Amplitude = null;
                }
            }
            else
            {
                //Detected!
                strobe.Amplitude = strobe.Amplitude ?? new Amplitude1D();
                // An existing Amplitude1D is reused and updated in place rather than replaced.
                strobe.Amplitude.X = x;
                strobe.Amplitude.Value = y;
            }
        }

        protected void CalculateAmplitudeByPeak(Strobe1D strobe)
        {
            ConfigAscanRepresentation representation = this.Config.Representation;
            int x0 = (int)strobe.X0, x1 = (int)strobe.X1;
            float threshold = Jalbetor.Utils.MathHelper.PercentToRawAmplitude(representation == ConfigAscanRepresentation.Normal ? strobe.Y : Math.Abs(strobe.Y));
            int x = -1; float y = 0;

            // Unlike the front search, this scans the whole gate with no early exit.
            for (int ix = x0; ix < x1; ix++)
            {
                short iy = representation == ConfigAscanRepresentation.Normal ? this.Data[ix] : Math.Abs(this.Data[ix]);

                // A sample must pass the threshold and be at least as extreme as the best so far,
                // starting from 0. Ties replace the earlier match, so the last maximum wins. With
                // threshold 100 and samples 50, 120, 300, 300, 200, x is the second 300.
                if (threshold < 0 ? iy <= threshold && iy <= y : iy >= threshold && iy >= y)
                {
                    x = ix;
                    y = iy;
                }
            }

            if (x < 0)
            {
                //Not detected
                if (strobe.Amplitude != null)
                {
                    strobe.Amplitude = null;
                }
            }
            else
            {
                //Detected!
                strobe.Amplitude = strobe.Amplitude ?? new Amplitude1D();
                strobe.Amplitude.X = x;
                strobe.Amplitude.Value = y;
            }
        }

        public void RefreshTGC()
        {
            // Only redraws. The TGC points themselves change only through SetTGCOptions.
            this.RefreshPlot();
        }

        public void SetTGCOptions(bool enable, float gain, float delay, float tgc)
        {
            // Depends on TGC_DATASET_INDEX matching the order used in InitDataSets.
            AscanTgcDataSet data = (AscanTgcDataSet)this.Plot.Data.GetDataSetByIndex(TGC_DATASET_INDEX);

            // float.Epsilon is the smallest positive float, so in practice the curve is hidden
            // only when it is disabled or when both slope and delay are exactly zero.
            if (!enable || (Math.Abs(tgc) < float.Epsilon && Math.Abs(delay) < float.Epsilon))
            {
                // The right axis is hidden together with the curve, because it exists only for the
                // TGC scale.
                this.Plot.AxisRight.Enabled = false;
                data.Visible = false;
                return;
            }

            this.Plot.AxisRight.Enabled = true;
            data.Visible = true;

            Rect max = this.MaxArea;
            // xy is a flat list of x, y pairs.
            List<float> xy = new List<float>();
            // A delay past the left edge adds a flat segment at the gain level, starting from the
            // left edge.
            if (delay > max.Left)
            {
                xy.Add(max.Left);
                xy.Add(gain);
            }

            // The knee where the slope starts.
            xy.Add(delay);
            xy.Add(gain);

            float xMax = max.Right;
            // The level rises by tgc per sample after the delay. With gain 10, delay 0, tgc 0.01
            // and xMax 4096, yMax is 50.96, which exceeds 36 and is clipped.
            float yMax = tgc * (xMax - delay) + gain;

            // When clipped, a knee is inserted where the line reaches the axis maximum: (36 - 10)
            // / 0.01 = 2600. The line is computed from the delay.
            if (yMax > this.Plot.AxisRight.AxisMaximum)
            {
                yMax = this.Plot.AxisRight.AxisMaximum;
                xy.Add((yMax - gain) / tgc + delay);
                xy.Add(yMax);
            }

            // The last point is always at the right edge. When clipped, the segment up to it is
            // flat at the axis maximum.
            xy.Add(xMax);
            xy.Add(yMax);

            // The points are handed to the TGC data set together with the chart.
            data.SetPoints(this.Plot, xy);
        }

        //Plot touch listener
        internal class PlotTouchListener : GestureDetector.SimpleOnGestureListener, View.IOnTouchListener
        {
            /// <summary>
            /// Plot view.
            /// </summary>
            private readonly AscanView _view;

            /// <summary>
            /// Records which gesture owns the saved matrix. It is set on the first scroll event of
            /// a pinch or pan and cleared on Down and Up.
            /// </summary>
            private enum TouchAction
            {
                None,
                Zoom,
                Pan
            }

            /// <summary>
            /// Matrix referied to axes.
            /// </summary>
            private Matrix _matrix;
            /// <summary>
            /// A snapshot of the touch matrix taken when a gesture starts. PerformDrag and
            /// PerformZoom always restart from it and apply the total offset or scale, not
            /// per-event increments.
            /// </summary>
            private readonly Matrix _savedMatrix = new Matrix();

            /// <summary>
            /// Last touch point.
            /// </summary>
            private readonly MPPointF _touchStartPoint = MPPointF.GetInstance(0, 0);

            /// <summary>
            /// Last touch point in World coordinates.
            /// </summary>
            private MPPointD _touchStartPointUnit = MPPointD.GetInstance(0, 0);

            /// <summary>
            /// Last touch central point (2 pointers touch).
            /// </summary>
            private readonly MPPointF _touchPointCenter = MPPointF.GetInstance(0, 0);

            /// <summary>
            /// Estandar gesture detector.
            /// </summary>
            private readonly GestureDetector _gestureDetector;

            /// <summary>
            /// Store last pivot for two-pointers touch.
            /// </summary>
            private float _distanceStart = 1f;

            /// <summary>
            /// Store last pivot from a two-pointers induced action.
            /// </summary>
            private float _previousDistance;

            /// <summary>
            /// Last touch point in World coordinates.
            /// </summary>
            private readonly MPPointD _previousPoint = MPPointD.GetInstance(0, 0);

            /// <summary>
            /// Stores the save action to perform.
            /// </summary>
            private TouchAction _savedAction = TouchAction.None;

            /// <summary>
            /// The matrix passed in is the chart's MatrixTouch, taken in InitPlot.
            /// </summary>
            public PlotTouchListener(AscanView view, Matrix matrix)
            {
                _view = view;
                _matrix = matrix;
                // The same object is both the gesture callback and the touch listener, and OnTouch
                // feeds every event into the detector.
                _gestureDetector = new GestureDetector(view.Context, this);
            }

            public bool OnTouch(View v, MotionEvent e)
            {
                // ActionMasked removes the pointer index bits, so PointerDown matches whichever
                // finger is added.
                var action = e.ActionMasked;

                switch (action)
                {
                    case MotionEventActions.Down:
                        // Keeps the parent from taking the gesture. It is re-enabled on Up.
                        this._view.Plot.DisableScroll();

                        this._savedAction = TouchAction.None;
                        // A new gesture starts from the current viewport.
                        this._savedMatrix.Set(_matrix);

                        this._touchStartPoint.X = e.GetX();
                        this._touchStartPoint.Y = e.GetY();

                        // The touch-down point in data units also seeds _previousPoint, so the
                        // first gate-pan delta is measured from where the finger landed.
                        this._touchStartPointUnit = this._view.Plot.GetValuesByTouchPoint(e.GetX(), e.GetY(), YAxis.AxisDependency.Left);
                        this._previousPoint.X = this._touchStartPointUnit.X;
                        this._previousPoint.Y = this._touchStartPointUnit.Y;

                        // Zero makes the first two-finger scroll over a selected gate use a factor
                        // of 1, so the gate does not jump.
                        this._previousDistance = 0;
                        break;

                    case MotionEventActions.PointerDown:
                        // When a second finger lands, the initial finger distance and the midpoint
                        // are recorded for the pinch.
                        if (e.PointerCount >= 2)
                        {
                            // 2 fingers pointed
                            float dx = e.GetX(0) - e.GetX(1);
                            float dy = e.GetY(0) - e.GetY(1);
                            this._distanceStart = (float)Math.Sqrt(dx * dx + dy * dy);

                            this._touchPointCenter.X = (e.GetX(0) + e.GetX(1)) / 2f;
                            this._touchPointCenter.Y = (e.GetY(0) + e.GetY(1)) / 2f;
                        }
                        break;
                }

                // The detector runs after the bookkeeping above, so its callbacks see the fresh
                // snapshot and start points.
                this._gestureDetector.OnTouchEvent(e);

                // On Up the gesture state is cleared and parent scrolling is allowed again.
                if (action == MotionEventActions.Up)
                {
                    this._savedAction = TouchAction.None;
                    this._view.Plot.EnableScroll();
                }

                return true; // indicate event was handled
            }

            public override bool OnDoubleTap(MotionEvent e)
            {
                // The tap position is converted to data units so it can be compared with the gate
                // coordinates.
                MPPointD ev = this._view.Plot.GetValuesByTouchPoint(e.GetX(), e.GetY(), YAxis.AxisDependency.Left);

                // Check that user select a strobe
                int strobe = this._view.HitStrobe(ev.X, ev.Y);
                // A tap on a gate selects it. A tap elsewhere first clears any selection, and only
                // with nothing selected does it reset the zoom.
                if (strobe >= 0)
                {
                    this._view.SelectedStrobe = strobe;
                }
                else if (this._view.SelectedStrobe >= 0)
                {
                    this._view.SelectedStrobe = -1;
                }
                else
                {
                    this._view.ZoomToOrigin();
                    // Copies the viewport's touch matrix, changed by ZoomToOrigin, into the matrix
                    // this listener works from.
                    this._matrix.Set(this._view.Plot.ViewPortHandler.MatrixTouch);
                }

                return true;
            }

            public override void OnLongPress(MotionEvent e)
            {
                // A long press moves the selected gate so that its center lands at the touch X and
                // its level at the touch Y. With no selection it does nothing.
                MPPointD ev = this._view.Plot.GetValuesByTouchPoint(e.GetX(), e.GetY(), YAxis.AxisDependency.Left);

                // Check that user select a strobe
                if (this._view.SelectedStrobe >= 0)
                {
                    Strobe1D strobe = this._view.SelectedStrobe == 0 ? this._view.Strobe1 : this._view.Strobe2;
                    this._view.PanStrobeAt(strobe, (float)ev.X, (float)ev.Y);
                }
            }

            public override bool OnSingleTapConfirmed(MotionEvent e)
            {
                // Single taps are consumed with no action.
                return true;
            }

            public override bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
            {
                // A pinch is recognized from the pointer count of the current event only.
                bool twoPointerTouch = e2.PointerCount > 1;
                MPPointD ev = this._view.Plot.GetValuesByTouchPoint(e2.GetX(), e2.GetY(), YAxis.AxisDependency.Left);
                // While a gate is selected, gestures edit that gate instead of moving the chart.
                if (this._view.SelectedStrobe >= 0)
                {
                    // Pan a selected strobe
                    Strobe1D strobe = this._view.SelectedStrobe == 0 ? this._view.Strobe1 : this._view.Strobe2;

                    if (twoPointerTouch)
                    {
                        // Zoom on indexOfPrimaryPointer gate
                        float pivot = 1;
                        // The factor is the ratio of the current finger distance to the previous
                        // event's distance, clamped to 0.5..2. Going from 300 px to 330 px gives
                        // 1.1, widening the gate by 10%.
                        if (this._previousDistance > 0)
                        {
                            float dx = e2.GetX(0) - e2.GetX(1);
                            float dy = e2.GetY(0) - e2.GetY(1);
                            pivot = MathHelper.Clamp((float)Math.Sqrt(dx * dx + dy * dy) / this._previousDistance, 0.5F, 2F);
                        }

                        this._view.ZoomStrobeAt(strobe, pivot);
                    }
                    else
                    {
                        // The delta is in data units since the last scroll event, or since
                        // touch-down for the first one.
                        double deltaX = ev.X - this._previousPoint.X;
                        double deltaY = ev.Y - this._previousPoint.Y;
                        this._view.PanStrobe(strobe, (float)deltaX, (float)deltaY);
                    }
                }
                else if (twoPointerTouch)
                {
                    // Zoom
                    if (this._view.Plot.ScaleXEnabled)
                    {
                        float dx = e2.GetX(0) - e2.GetX(1);
                        float dy = e2.GetY(0) - e2.GetY(1);

                        // The first pinch event of a zoom takes a new snapshot, distance and
                        // midpoint, so the scale is relative to the pinch start.
                        if (this._savedAction != TouchAction.Zoom)
                        {
                            this._savedMatrix.Set(this._matrix);
                            this._distanceStart = (float)Math.Sqrt(dx * dx + dy * dy);
                            this._touchPointCenter.X = (e2.GetX(0) + e2.GetX(1)) / 2f;
                            this._touchPointCenter.Y = (e2.GetY(0) + e2.GetY(1)) / 2f;
                            this._savedAction = TouchAction.Zoom;
                        }

                        // Passes the current finger separation. PerformZoom compares it with
                        // _distanceStart.
                        this.PerformZoom(dx, dy);
                    }
                }
                else
                {
                    // Pan
                    if (this._view.Plot.DragXEnabled)
                    {
                        // The chart pans only when it is zoomed in or already offset. At full view
                        // there is nothing to drag.
                        if (!this._view.Plot.IsFullyZoomedOut || !this._view.Plot.HasNoDragOffset)
                        {
                            // The first pan event snapshots the matrix and the start point, so
                            // later offsets are measured from here.
                            if (this._savedAction != TouchAction.Pan)
                            {
                                this._savedMatrix.Set(this._matrix);
                                this._touchStartPoint.X = e2.GetX();
                                this._touchStartPoint.Y = e2.GetY();
                                this._savedAction = TouchAction.Pan;
                            }

                            // The horizontal offset in pixels from the pan start. The vertical
                            // offset is 0, so panning moves X only.
                            var deltaX = this._view.Plot.DragXEnabled ? e2.GetX() - this._touchStartPoint.X : 0f;
                            this.PerformDrag(deltaX, 0f);
                        }
                    }
                }

                // Saving last touch
                this._previousPoint.X = ev.X;
                // Updated after every scroll, whichever branch ran, so the next gate-pan delta is
                // incremental.
                this._previousPoint.Y = ev.Y;

                // Saving last pivot
                if (twoPointerTouch)
                {
                    // The finger distance is stored for the next event's gate-zoom ratio.
                    float dx = e2.GetX(0) - e2.GetX(1);
                    float dy = e2.GetY(0) - e2.GetY(1);
                    this._previousDistance = (float)Math.Sqrt(dx * dx + dy * dy);
                }

                return true;
            }

            private void PerformDrag(float dx, float dy)
            {
                // Starting from the snapshot means dx is the total offset since the pan began.
                this._matrix.Set(this._savedMatrix);
                // The vertical offset is flipped for an inverted left axis. Current callers pass
                // 0.
                dy *= this._view.Plot.AxisLeft.Inverted ? -1 : 1;

                // Apply new touch
                this._matrix.PostTranslate(dx, dy);
                // Refresh applies the matrix to the viewport with the chart's translation and
                // scale limits, and the result is kept as the working matrix.
                this._matrix = this._view.Plot.ViewPortHandler.Refresh(this._matrix, this._view.Plot, false);

                // Reads the new visible range back into _visRect and raises VisualAreaChanged.
                this._view.StoreAxisTransform();
                this._view.ApplyAxesTransform();
            }

            private void PerformZoom(float dx, float dy)
            {
                // Get the distance from the point center
                MPPointF trans = this.GetTrans(this._touchPointCenter.X, this._touchPointCenter.Y);

                // Move to origin
                var vph = this._view.Plot.ViewPortHandler;
                float scale = 1f;
                bool isZoomingOut = false;

                // Calculate scale
                float pivot = (float)Math.Sqrt(dx * dx + dy * dy);
                if (pivot >= 0)
                {
                    scale = pivot / this._distanceStart;
                    isZoomingOut = scale < 1;
                }
                // The zoom is applied only if the viewport reports room to zoom further in that
                // direction.
                var scaleOk = isZoomingOut ? vph.CanZoomOutMoreX() : vph.CanZoomInMoreX();

                // Apply new zoom
                scale = this._view.Plot.ScaleXEnabled ? scale : 1f;
                if (scaleOk)
                {
                    // The scale is applied to the snapshot, along X only (Y factor 1), about the
                    // pinch midpoint.
                    this._matrix.Set(_savedMatrix);
                    this._matrix.PostScale(scale, 1f, trans.X, trans.Y);
                }
                // Returns the pooled point created by GetTrans.
                MPPointF.RecycleInstance(trans);

                // Refresh enforces the chart's zoom limits before the new visible range is read
                // back.
                this._matrix = this._view.Plot.ViewPortHandler.Refresh(this._matrix, this._view.Plot, false);
                this._view.StoreAxisTransform();
                this._view.ApplyAxesTransform();
            }

            private MPPointF GetTrans(float x, float y)
            {
                var vph = this._view.Plot.ViewPortHandler;
                // X is measured from the content area's left edge.
                var xTrans = x - vph.OffsetLeft();

                float yTrans;
                // With an inverted axis, Y is the negated distance from the content top. Otherwise
                // it is the negated distance from the content bottom, taken from the view's
                // measured height.
                if (this._view.Plot.AxisLeft.Inverted)
                {
                    yTrans = -(y - vph.OffsetTop());
                }
                else
                {
                    yTrans = -(_view.Plot.MeasuredHeight - y - vph.OffsetBottom());
                }

                return MPPointF.GetInstance(xTrans, yTrans);
            }
        }
    }
}
