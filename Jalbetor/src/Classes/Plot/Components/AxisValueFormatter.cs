/*
 * Axis label formatters for the chart: AxisValueFormatter prints values with
 * MathHelper.FormatNumber and a fixed digit count, while UnitAxisValueFormatter prints them in the
 * current measurement unit and reports one decimal digit for inches and none otherwise.
 */
using CoreLibrary.Utils;
using MikePhil.Charting.Components;
using MikePhil.Charting.Formatter;

namespace Jalbetor.Classes.Plot.Components
{
    public class AxisValueFormatter : DefaultAxisValueFormatter
    {
        public AxisValueFormatter(int decimals) : base(decimals)
        {
        }

        public override string GetFormattedValue(float value, AxisBase axis)
        {
            return MathHelper.FormatNumber(value, DecimalDigits);
        }
    }

    public class UnitAxisValueFormatter : DefaultAxisValueFormatter
    {
        public UnitAxisValueFormatter() : base(0)
        {
        }

        public override int DecimalDigits => CoreLibrary.AppSettings.Unit == CoreLibrary.MeasureUnit.Inch ? 1 : 0;

        public override string GetFormattedValue(float value, AxisBase axis)
        {
            return Jalbetor.Utils.MathHelper.FormatMeasureValue(value, CoreLibrary.AppSettings.Unit);
        }
    }
}
