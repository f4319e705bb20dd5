// Stands in for the chart library's data model: entries, line data sets, chart data, formatters and provider interfaces.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Android.Graphics;
using MikePhil.Charting.Components;
using MikePhil.Charting.Data;
using MikePhil.Charting.Interfaces.Datasets;
using MikePhil.Charting.Util;

namespace MikePhil.Charting.Data
{
    /// <summary>
    /// One x,y value of a data set.
    /// </summary>
    public class Entry : Java.Lang.Object
    {
        private float _x;
        private float _y;

        public Entry()
        {
        }

        public Entry(float x, float y)
        {
            _x = x;
            _y = y;
        }

        public float GetX() => _x;
        public void SetX(float x) => _x = x;
        public float GetY() => _y;
        public void SetY(float y) => _y = y;

        public virtual Entry Copy() => new Entry(_x, _y);

        /// <summary>
        /// Same position.
        /// </summary>
        public virtual bool EqualTo(Entry e) => e != null && e._x == _x && e._y == _y;

        public override string ToString() => $"Entry, x: {_x} y: {_y}";
    }

    /// <summary>
    /// A list of entries with their bounds and how they are drawn as a line.
    /// </summary>
    public class LineDataSet : ILineDataSet
    {
        private IList _values;
        private float _xMin, _xMax, _yMin, _yMax;
        private int _color = unchecked((int)0xFF8CEAFF);

        public LineDataSet(IList values, string label)
        {
            _values = values ?? new List<Entry>();
            Label = label;
            CalcMinMax();
        }

        public string Label { get; set; }

        public YAxis.AxisDependency AxisDependency { get; set; } = YAxis.AxisDependency.Left;

        public bool Visible { get; set; } = true;

        /// <summary>
        /// The entries; setting them recomputes the bounds.
        /// </summary>
        public IList Values
        {
            get => _values;
            set { _values = value ?? new List<Entry>(); NotifyDataSetChanged(); }
        }

        public virtual int EntryCount => _values.Count;

        public virtual float XMin => _xMin;
        public virtual float XMax => _xMax;
        public virtual float YMin => _yMin;
        public virtual float YMax => _yMax;

        /// <summary>
        /// Line color as ARGB.
        /// </summary>
        public int Color { get => _color; set => _color = value; }

        public void SetColor(int color) => _color = color;

        /// <summary>
        /// Sets the line color with its alpha replaced by the given one.
        /// </summary>
        public virtual void SetColor(int color, int alpha)
        {
            _color = (alpha & 0xFF) << 24 | (color & 0xFFFFFF);
        }

        public virtual float LineWidth { get; set; } = 1f;

        public int FillColor { get; set; } = unchecked((int)0xFF8CEAFF);

        public int FillAlpha { get; set; } = 85;

        public bool IsDrawFilledEnabled { get; private set; }

        public void SetDrawFilled(bool filled) => IsDrawFilledEnabled = filled;

        public DashPathEffect DashPathEffect { get; set; }

        public virtual int ValueTextColor { get; set; } = unchecked((int)0xFF000000);

        public virtual float ValueTextSize { get; set; } = 17f;

        public virtual Typeface ValueTypeface { get; set; }

        /// <summary>
        /// Recomputes the bounds from all entries.
        /// </summary>
        public virtual void CalcMinMax()
        {
            _xMin = _yMin = float.MaxValue;
            _xMax = _yMax = float.MinValue;
            foreach (var e in _values)
                CalcMinMax((Java.Lang.Object)e);
        }

        protected virtual void CalcMinMax(Java.Lang.Object e)
        {
            if (e == null)
                return;
            CalcMinMaxX(e);
            CalcMinMaxY(e);
        }

        protected virtual void CalcMinMaxX(Java.Lang.Object e)
        {
            var x = ((Entry)e).GetX();
            _xMin = Math.Min(_xMin, x);
            _xMax = Math.Max(_xMax, x);
        }

        protected virtual void CalcMinMaxY(Java.Lang.Object e)
        {
            var y = ((Entry)e).GetY();
            _yMin = Math.Min(_yMin, y);
            _yMax = Math.Max(_yMax, y);
        }

        public void NotifyDataSetChanged() => CalcMinMax();

        public virtual void Clear()
        {
            _values.Clear();
            NotifyDataSetChanged();
        }

        public virtual bool AddEntry(Java.Lang.Object e)
        {
            if (e == null)
                return false;
            CalcMinMax(e);
            _values.Add(e);
            return true;
        }

        public virtual bool RemoveEntry(Java.Lang.Object e)
        {
            if (e == null || !_values.Contains(e))
                return false;
            _values.Remove(e);
            CalcMinMax();
            return true;
        }

        public virtual int GetEntryIndex(Entry e) => _values.IndexOf(e);

        public virtual Java.Lang.Object GetEntryForIndex(int index) => (Java.Lang.Object)_values[index];
    }

    /// <summary>
    /// The data sets of a line chart.
    /// </summary>
    public class LineData
    {
        private readonly List<ILineDataSet> _dataSets;

        public LineData(IList<ILineDataSet> dataSets)
        {
            _dataSets = new List<ILineDataSet>(dataSets ?? new List<ILineDataSet>());
        }

        public LineData(params ILineDataSet[] dataSets) : this((IList<ILineDataSet>)dataSets)
        {
        }

        public IList<ILineDataSet> DataSets => _dataSets;

        public ILineDataSet GetDataSetByIndex(int index) =>
            index < 0 || index >= _dataSets.Count ? null : _dataSets[index];

        /// <summary>
        /// X bounds over all data sets with entries; false when there are none.
        /// </summary>
        public bool GetXRange(out float min, out float max)
        {
            min = float.MaxValue;
            max = float.MinValue;
            foreach (var set in _dataSets)
            {
                if (set.EntryCount <= 0)
                    continue;
                min = Math.Min(min, set.XMin);
                max = Math.Max(max, set.XMax);
            }
            return min <= max;
        }

        /// <summary>
        /// Y bounds over the data sets of one axis; false when they have no entries.
        /// </summary>
        public bool GetYRange(YAxis.AxisDependency axis, out float min, out float max)
        {
            min = float.MaxValue;
            max = float.MinValue;
            foreach (var set in _dataSets)
            {
                if (set.EntryCount <= 0 || set.AxisDependency != axis)
                    continue;
                min = Math.Min(min, set.YMin);
                max = Math.Max(max, set.YMax);
            }
            return min <= max;
        }
    }
}

namespace MikePhil.Charting.Interfaces.Datasets
{
    /// <summary>
    /// What the chart and its renderers read from a line data set.
    /// </summary>
    public interface ILineDataSet
    {
        YAxis.AxisDependency AxisDependency { get; }
        bool Visible { get; }
        int EntryCount { get; }
        float XMin { get; }
        float XMax { get; }
        float YMin { get; }
        float YMax { get; }
        int Color { get; }
        float LineWidth { get; }
        int FillColor { get; }
        int FillAlpha { get; }
        bool IsDrawFilledEnabled { get; }
        DashPathEffect DashPathEffect { get; }
    }
}

namespace MikePhil.Charting.Interfaces.Dataprovider
{
    /// <summary>
    /// What renderers read from a chart with axes.
    /// </summary>
    public interface IBarLineScatterCandleBubbleDataProvider
    {
        RectF ContentRect { get; }
        Transformer GetTransformer(YAxis.AxisDependency axis);
        bool IsInverted(YAxis.AxisDependency axis);
        float XChartMin { get; }
        float XChartMax { get; }
        float YChartMin { get; }
        float YChartMax { get; }
    }

    /// <summary>
    /// A chart that holds line data.
    /// </summary>
    public interface ILineDataProvider : IBarLineScatterCandleBubbleDataProvider
    {
        LineData LineData { get; }
    }
}

namespace MikePhil.Charting.Formatter
{
    /// <summary>
    /// Turns an axis value into its label.
    /// </summary>
    public interface IAxisValueFormatter
    {
        string GetFormattedValue(float value, AxisBase axis);
    }

    /// <summary>
    /// Formats with a fixed number of decimals.
    /// </summary>
    public class DefaultAxisValueFormatter : IAxisValueFormatter
    {
        private readonly int _digits;

        public DefaultAxisValueFormatter(int digits)
        {
            _digits = digits;
        }

        public virtual int DecimalDigits => _digits;

        public virtual string GetFormattedValue(float value, AxisBase axis)
        {
            return value.ToString("N" + Math.Max(0, DecimalDigits), CultureInfo.CurrentCulture);
        }
    }
}

namespace MikePhil.Charting.Highlight
{
    /// <summary>
    /// A selected value of the chart; nothing is highlighted here.
    /// </summary>
    public class Highlight
    {
    }
}

namespace MikePhil.Charting.Animation
{
    /// <summary>
    /// Animation phases of a chart; charts here are not animated, so both stay at 1.
    /// </summary>
    public class ChartAnimator
    {
        public float PhaseX => 1f;
        public float PhaseY => 1f;
    }
}
