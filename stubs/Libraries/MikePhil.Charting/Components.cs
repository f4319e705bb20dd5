// Stands in for the chart library's components: axes, description, legend and the marker interface.
using System.Collections.Generic;
using Android.Graphics;
using MikePhil.Charting.Data;
using MikePhil.Charting.Formatter;
using MikePhil.Charting.Util;

namespace MikePhil.Charting.Components
{
    /// <summary>
    /// Common settings of every chart component.
    /// </summary>
    public abstract class ComponentBase
    {
        private float _textSize = Utils.ConvertDpToPixel(10f);

        public bool Enabled { get; set; } = true;

        /// <summary>
        /// Horizontal distance in pixels; set in dp.
        /// </summary>
        public float XOffset { get => _xOffset; set => _xOffset = Utils.ConvertDpToPixel(value); }
        private float _xOffset = Utils.ConvertDpToPixel(5f);

        /// <summary>
        /// Vertical distance in pixels; set in dp.
        /// </summary>
        public float YOffset { get => _yOffset; set => _yOffset = Utils.ConvertDpToPixel(value); }
        private float _yOffset = Utils.ConvertDpToPixel(5f);

        /// <summary>
        /// Label text size in pixels; set in dp.
        /// </summary>
        public float TextSize { get => _textSize; set => _textSize = Utils.ConvertDpToPixel(value); }

        public int TextColor { get; set; } = unchecked((int)0xFF000000);

        public Typeface Typeface { get; set; }
    }

    public class Description : ComponentBase
    {
        public string Text { get; set; } = "";
    }

    public class Legend : ComponentBase
    {
    }

    /// <summary>
    /// An axis: its range, the entries (tick values) its renderer computed, and how it is drawn.
    /// </summary>
    public abstract class AxisBase : ComponentBase
    {
        private float _axisMinimum;
        private float _axisMaximum = 1f;
        private float _axisLineWidth = 1f;
        private float _gridLineWidth = 1f;

        /// <summary>
        /// Tick values set by the axis renderer.
        /// </summary>
        public IList<float> MEntries { get; set; } = new List<float>();

        /// <summary>
        /// Number of ticks in MEntries that are drawn.
        /// </summary>
        public int MEntryCount { get; set; }

        public bool CustomAxisMin { get; private set; }
        public bool CustomAxisMax { get; private set; }

        /// <summary>
        /// Lower end of the axis; setting it fixes it against the data.
        /// </summary>
        public float AxisMinimum
        {
            get => _axisMinimum;
            set { CustomAxisMin = true; _axisMinimum = value; }
        }

        /// <summary>
        /// Upper end of the axis; setting it fixes it against the data.
        /// </summary>
        public float AxisMaximum
        {
            get => _axisMaximum;
            set { CustomAxisMax = true; _axisMaximum = value; }
        }

        public float AxisRange => System.Math.Abs(_axisMaximum - _axisMinimum);

        public IAxisValueFormatter ValueFormatter { get; set; } = new DefaultAxisValueFormatter(1);

        public bool IsDrawAxisLineEnabled { get; private set; } = true;
        public bool IsDrawGridLinesEnabled { get; private set; } = true;
        public bool IsDrawLabelsEnabled { get; private set; } = true;

        public void SetDrawAxisLine(bool enabled) => IsDrawAxisLineEnabled = enabled;
        public void SetDrawGridLines(bool enabled) => IsDrawGridLinesEnabled = enabled;
        public void SetDrawLabels(bool enabled) => IsDrawLabelsEnabled = enabled;

        public int AxisLineColor { get; set; } = unchecked((int)0xFF808080);

        /// <summary>
        /// Axis line width in pixels; set in dp.
        /// </summary>
        public float AxisLineWidth { get => _axisLineWidth; set => _axisLineWidth = Utils.ConvertDpToPixel(value); }

        public int GridColor { get; set; } = unchecked((int)0xFF808080);

        /// <summary>
        /// Grid line width in pixels; set in dp.
        /// </summary>
        public float GridLineWidth { get => _gridLineWidth; set => _gridLineWidth = Utils.ConvertDpToPixel(value); }

        public DashPathEffect GridDashPathEffect { get; private set; }

        public void EnableGridDashedLine(float lineLength, float spaceLength, float phase)
        {
            GridDashPathEffect = new DashPathEffect(new[] { lineLength, spaceLength }, phase);
        }

        /// <summary>
        /// Text of the tick at index, or "" when there is none.
        /// </summary>
        public string GetFormattedLabel(int index)
        {
            if (index < 0 || index >= MEntries.Count)
                return "";
            return ValueFormatter.GetFormattedValue(MEntries[index], this);
        }

        /// <summary>
        /// Sets the range from the data, except for ends fixed by AxisMinimum/AxisMaximum.
        /// </summary>
        public virtual void Calculate(float dataMin, float dataMax)
        {
            var min = CustomAxisMin ? _axisMinimum : dataMin;
            var max = CustomAxisMax ? _axisMaximum : dataMax;
            if (max <= min && !(CustomAxisMin && CustomAxisMax))
            {
                // An empty or flat data range still needs a span to map onto.
                if (!CustomAxisMax) max = min + 1f;
                else min = max - 1f;
            }
            _axisMinimum = min;
            _axisMaximum = max;
        }
    }

    public class XAxis : AxisBase
    {
        public enum XAxisPosition
        {
            Top,
            Bottom,
            BothSided,
            TopInside,
            BottomInside
        }

        public XAxisPosition Position { get; set; } = XAxisPosition.Top;

        /// <summary>
        /// Size in pixels of the widest label, set by the axis renderer.
        /// </summary>
        public int MLabelWidth { get; set; } = 1;
        public int MLabelHeight { get; set; } = 1;
    }

    public class YAxis : AxisBase
    {
        public enum AxisDependency
        {
            Left,
            Right
        }

        public enum YAxisLabelPosition
        {
            OutsideChart,
            InsideChart
        }

        private readonly AxisDependency _dependency;

        public YAxis(AxisDependency dependency)
        {
            _dependency = dependency;
        }

        public AxisDependency GetAxisDependency() => _dependency;

        public YAxisLabelPosition LabelPosition { get; private set; } = YAxisLabelPosition.OutsideChart;

        public void SetPosition(YAxisLabelPosition position) => LabelPosition = position;

        /// <summary>
        /// When set, values grow downward from the content top.
        /// </summary>
        public bool Inverted { get; set; }

        public bool IsDrawBottomYLabelEntryEnabled { get; set; } = true;
        public bool IsDrawTopYLabelEntryEnabled { get; set; } = true;
        public bool IsDrawZeroLineEnabled { get; private set; }

        public void SetDrawZeroLine(bool enabled) => IsDrawZeroLineEnabled = enabled;

        /// <summary>
        /// Labels outside the content need room beside it.
        /// </summary>
        public bool NeedsOffset => Enabled && IsDrawLabelsEnabled && LabelPosition == YAxisLabelPosition.OutsideChart;
    }

    /// <summary>
    /// Something drawn at a highlighted value.
    /// </summary>
    public interface IMarker
    {
        MPPointF Offset { get; }
        MPPointF GetOffsetForDrawingAtPoint(float posX, float posY);
        void RefreshContent(Entry e, Highlight.Highlight highlight);
        void Draw(Canvas canvas, float posX, float posY);
    }
}
