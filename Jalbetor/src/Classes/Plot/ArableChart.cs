/*
 * A line chart view where touch drag and zoom act only along the X axis and pinch zoom is off. It
 * hides the description, legend, grid background, borders, markers and right axis. Both
 * constructors share Initialize, and DrawMarkers is overridden to draw nothing.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using MikePhil.Charting.Charts;
using MikePhil.Charting.Components;

namespace Jalbetor.Classes.Plot
{
  public class ArableChart : LineChart
  {
    public ArableChart(Context context)
        : base(context)
    {
      this.Initialize();
    }

    public ArableChart(Context context, IAttributeSet attrs)
        : base(context, attrs)
    {
      this.Initialize();
    }

    public void Initialize()
    {
      // A near-zero minimum offset lets the plot fill almost the whole view.
      this.MinOffset = 0.001f;
      this.Description.Enabled = false;
      this.Legend.Enabled = false;

      this.SetTouchEnabled(true);
      this.DragYEnabled = false;
      this.DragXEnabled = true;
      this.ScaleYEnabled = false;
      this.ScaleXEnabled = true;

      this.SetPinchZoom(false);
      this.AutoScaleMinMaxEnabled = false;
      this.SetDrawGridBackground(false);
      this.SetDrawBorders(false);
      this.SetDrawMarkers(false);
      this.AxisRight.Enabled = false;
    }

    protected override void DrawMarkers(Canvas canvas)
    {
      return;
    }
  }
}
