/*
 * A line chart view that fills its area with zero offset and ignores drag and scale gestures. The
 * left axis and X axis have their lines and labels hidden, and the right axis, description and
 * legend are off. Both constructors share Initialize, and DrawMarkers is overridden to draw
 * nothing.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using MikePhil.Charting.Charts;

namespace Jalbetor.Classes.Plot
{
  public class BscanAscanChart : LineChart
  {
    public BscanAscanChart(Context context)
        : base(context)
    {
      this.Initialize();
    }

    public BscanAscanChart(Context context, IAttributeSet attrs)
        : base(context, attrs)
    {
      this.Initialize();
    }

    public void Initialize()
    {
      this.MinOffset = 0f;
      this.Description.Enabled = false;
      this.Legend.Enabled = false;

      this.SetTouchEnabled(true);
      this.DragEnabled = false;
      this.SetScaleEnabled(false);

      this.SetPinchZoom(false);
      this.AutoScaleMinMaxEnabled = false;
      this.SetDrawGridBackground(false);
      this.AxisRight.Enabled = false;

      var leftAxis = this.AxisLeft;
      leftAxis.SetDrawAxisLine(false);
      leftAxis.SetDrawLabels(false);
      var xAxis = this.XAxis;
      xAxis.SetDrawAxisLine(false);
      xAxis.SetDrawLabels(false);
    }

    protected override void DrawMarkers(Canvas canvas)
    {
      return;
    }
  }
}
