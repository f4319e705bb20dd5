/*
 * Holds the strobes of a Bscan as rectangles and draws them into a BscanView's plot. It extends
 * LineDataSet but keeps entries in its own StrobeEntry list, overriding the count, lookup, add and
 * remove members so the chart reads that list, and caches the X and Y bounds over both corners of
 * every rectangle. Draw maps each rectangle to pixels with the plot's transformer for
 * AxisDependency, optionally fills it, outlines it, numbers it from 1 and draws the amplitude
 * marker where one is set. The entry at SelectionIndex is drawn in SelectionColor.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using MikePhil.Charting.Charts;
using MikePhil.Charting.Data;
using MikePhil.Charting.Util;
using Jalbetor.Classes.Plot.Components;
using Jalbetor.UI.Plots;

namespace Jalbetor.Classes.Plot.Data
{
    public sealed class BscanStrobeDataSet : LineDataSet, IBscanDrawableDataSet
    {
        #region Private Fields

        /// <summary>
        /// Outline stroke width in dp, converted to pixels in the constructor.
        /// </summary>
        private const float LINE_WIDTH = 1f;
        private List<StrobeEntry> _values;
        private readonly Paint _paint;
        private readonly Paint _valuePaint;
        /// <summary>
        /// The bounds start inverted so the first corner compared sets both min and max; an empty
        /// set reports XMin = float.MaxValue, above XMax = float.MinValue.
        /// </summary>
        private float _yMax = float.MinValue;
        private float _yMin = float.MaxValue;
        private float _xMax = float.MinValue;
        private float _xMin = float.MaxValue;
        private readonly Path _filledPathBuffer = new Path();
        #endregion

        #region Public Properties

        public int SelectionColor { get; set; } = (int)Android.Graphics.Color.Blue;

        /// <summary>
        /// -1 selects nothing; any index outside 0 to EntryCount - 1 likewise matches no entry in
        /// Draw.
        /// </summary>
        public int SelectionIndex { get; set; } = -1;

        /// <summary>
        /// The base gets no entries; _values holds them, and a null list becomes an empty one.
        /// </summary>
        public BscanStrobeDataSet(List<StrobeEntry> values, string label) : 
            base(null, label)
        {
            var lineWidth = MikePhil.Charting.Util.Utils.ConvertDpToPixel(LINE_WIDTH);
            _paint = new Paint(PaintFlags.AntiAlias);
            _paint.SetStyle(Paint.Style.Fill);
            _paint.SetPathEffect(null);
            _paint.StrokeWidth = lineWidth;
            _valuePaint = new Paint(PaintFlags.AntiAlias)
            {
                TextAlign = Paint.Align.Left,
                TextSize = MikePhil.Charting.Util.Utils.ConvertDpToPixel(9f)
            };
            // A 5 dp blue cross; setting Marker to null draws no amplitude markers.
            Marker = new StrobeAmplitudeMarker(5, Android.Graphics.Color.Blue);
            _values = values ?? new List<StrobeEntry>();
            LabelOffsetX = (int)MikePhil.Charting.Util.Utils.ConvertDpToPixel(3f);
            LabelOffsetY = (int)MikePhil.Charting.Util.Utils.ConvertDpToPixel(3f);
            CalcMinMax();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The setter takes the caller's list object itself and notifies.
        /// </summary>
        public List<StrobeEntry> Values { get => _values; set { _values = value; this.NotifyDataSetChanged(); } }

        public int LabelOffsetX { get; set; }

        public int LabelOffsetY { get; set; }

        public override int EntryCount => _values.Count;

        public StrobeAmplitudeMarker Marker { get; set; }

        public override float XMin => _xMin;

        public override float XMax => _xMax;

        public override float YMin => _yMin;

        public override float YMax => _yMax;

        /// <summary>
        /// These setters copy the value into _valuePaint too, because Draw writes labels with that
        /// paint, not the base's.
        /// </summary>
        public override int ValueTextColor
        {
            get => base.ValueTextColor;
            set
            {
                base.ValueTextColor = value;
                _valuePaint.Color = new Color(value);
            }
        }

        public override float ValueTextSize
        {
            get => base.ValueTextSize;
            set
            {
                base.ValueTextSize = value;
                // The value is in dp and is stored on the paint in pixels.
                _valuePaint.TextSize = MikePhil.Charting.Util.Utils.ConvertDpToPixel(value);
            }
        }

        public override Typeface ValueTypeface
        {
            get => base.ValueTypeface;
            set
            {
                base.ValueTypeface = value;
                _valuePaint.SetTypeface(value);
            }
        }

        #endregion

        #region Public Methods
        
        public void Draw(Canvas c, BscanView view)
        {
            var count = EntryCount;

            // An empty set draws nothing, not even markers.
            if (count <= 0)
                return;

            var trans = view.Plot.GetTransformer(AxisDependency);
            var color = new Color(Color);
            var selectedColor = new Color(SelectionColor);
            // Keeps the RGB of Color and puts FillAlpha in the top byte: FillAlpha 85 (0x55) with
            // Color 0xFF0000FF gives 0x550000FF.
            var fillColor = new Color((FillAlpha << 24) | (Color & 0xffffff));
            var selectedFillColor = new Color((FillAlpha << 24) | (SelectionColor & 0xffffff));

            // Height of a digit, added to the label's y because DrawText places the text's
            // baseline at that y.
            var lineHeight = MikePhil.Charting.Util.Utils.CalcTextHeight(_valuePaint, "1");
            var path = _filledPathBuffer;

            for (var i = 0; i < count; i++)
            {
                var entry = (StrobeEntry)GetEntryForIndex(i);
                var selected = i == SelectionIndex;
                path.Reset();
                // Corners in order (X0, Y0), (X0, Y1), (X1, Y1), (X1, Y0); the rectangle is the
                // same whichever corner holds the larger values.
                path.MoveTo(entry.X0, entry.Y0);
                path.LineTo(entry.X0, entry.Y1);
                path.LineTo(entry.X1, entry.Y1);
                path.LineTo(entry.X1, entry.Y0);
                path.Close();
                // The path is converted to pixels in place, so it is rebuilt from values on each
                // pass after the Reset above.
                trans.PathValueToPixel(path);

                if (IsDrawFilledEnabled)
                {
                    // Fill and outline share _paint, so style and colour are set before each use.
                    _paint.SetStyle(Paint.Style.Fill);
                    _paint.Color = selected ? selectedFillColor : fillColor;
                    c.DrawPath(path, _paint);
                }

                _paint.SetStyle(Paint.Style.Stroke);
                _paint.Color = selected ? selectedColor : color;
                c.DrawPath(path, _paint);

                // The label, the 1-based index, sits at the pixel of the (X0, Y0) corner, moved
                // right by LabelOffsetX and down by one text height plus LabelOffsetY.
                var coord = trans.GetPixelForValues(entry.X0, entry.Y0);
                c.DrawText((i + 1).ToString(), (float)coord.X + LabelOffsetX, (float)coord.Y + lineHeight + LabelOffsetY, _valuePaint);

                // NaN in either amplitude coordinate means no amplitude, so no marker is drawn.
                if (Marker!=null && !float.IsNaN(entry.AmpX) && !float.IsNaN(entry.AmpY))
                {
                    var markerCoord = trans.GetPixelForValues(entry.AmpX, entry.AmpY);
                    Marker.Draw(c, (float)markerCoord.X, (float)markerCoord.Y);
                }
            }
        }
 
        public override void CalcMinMax()
        {
            // On a null or empty list this returns before the reset, so the previous bounds stay.
            if (_values == null || _values.Count <= 0)
                return;

            _yMax = float.MinValue;
            _yMin = float.MaxValue;
            _xMax = float.MinValue;
            _xMin = float.MaxValue;

            // For (0, 0)-(2, 1) and (3, -1)-(1, 4), X runs from 0 to 3 and Y from -1 to 4.
            foreach (var entry in _values)
            {
                CalcMinMax(entry);
            }            
        }

        protected override void CalcMinMax(Java.Lang.Object obj)
        {
            // Objects that are not a StrobeEntry leave the bounds unchanged.
            if (!(obj is StrobeEntry entry))
                return;

            CalcMinMaxX(obj);
            CalcMinMaxY(obj);
        }

        protected override void CalcMinMaxX(Java.Lang.Object obj)
        {
            var entry = (StrobeEntry)obj;

            // Both X0 and X1 are checked because either can be the larger: X0 = 5 and X1 = 2 give
            // a range from 2 to 5.
            if (entry.X0 < _xMin)
                _xMin = entry.X0;
            if (entry.X1 < _xMin)
                _xMin = entry.X1;
            if (entry.X0 > _xMax)
                _xMax = entry.X0;
            if (entry.X1 > _xMax)
                _xMax = entry.X1;
        }

        protected override void CalcMinMaxY(Java.Lang.Object obj)
        {
            var entry = (StrobeEntry)obj;

            if (entry.Y0 < _yMin)
                _yMin = entry.Y0;
            if (entry.Y1 < _yMin)
                _yMin = entry.Y1;
            if (entry.Y0 > _yMax)
                _yMax = entry.Y0;
            if (entry.Y1 > _yMax)
                _yMax = entry.Y1;
        }

        public override void Clear()
        {
            _values.Clear();
            // The bounds go back to their inverted initial values, so the next added entry sets
            // both min and max.
            _yMax = float.MinValue;
            _yMin = float.MaxValue;
            _xMax = float.MinValue;
            _xMin = float.MaxValue;
            this.NotifyDataSetChanged();
        }

        public override bool AddEntry(Java.Lang.Object e)
        {
            if (e == null)
                return false;

            // Values can be set to null, so the list is recreated here before the append.
            _values = _values ?? new List<StrobeEntry>();
            // Adding only widens the bounds; they never shrink until a removal calls the full
            // recalculation or a clear resets them.
            CalcMinMax(e);
            _values.Add((StrobeEntry)e);

            return true;
        }

        public override bool RemoveEntry(Java.Lang.Object e)
        {
            if (e == null)
                return false;
            if (_values == null)
                return false;

            var removed = _values.Remove((StrobeEntry)e);

            // A full pass runs because the removed rectangle may have set a bound. Removing the
            // only entry reaching x = 10 lowers XMax to the next widest, while removing the last
            // entry leaves the bounds as they were.
            if (removed)
                CalcMinMax();

            return removed;
        }

        public override int GetEntryIndex(Entry e)
        {
            if (_values == null)
                return -1;

            // Returns -1 when there is no list or e is not in it; e must be a StrobeEntry or the
            // cast throws.
            return _values.IndexOf((StrobeEntry)e);
        }

        public override Java.Lang.Object GetEntryForIndex(int index)
        {
            // Draw reads entries here; a position outside 0 to EntryCount - 1 throws
            // ArgumentOutOfRangeException.
            return _values[index];
        }

        #endregion
    }
}
