/*
 * A line chart view whose touch drag and zoom act only along X, with pinch zoom off. The
 * description, legend, grid background, borders and markers are hidden, and the right axis keeps
 * its default state. Both constructors share Initialize, and DrawMarkers draws nothing.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using MikePhil.Charting.Charts;
using MikePhil.Charting.Components;

namespace Jalbetor.Classes.Plot
{
  public class AscanChart : LineChart
  {
    public AscanChart(Context context)
        : base(context)
    {
      this.Initialize();
    }

    public AscanChart(Context context, IAttributeSet attrs)
        : base(context, attrs)
    {
      this.Initialize();
    }

    public void Initialize()
    {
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
    }

    protected override void DrawMarkers(Canvas canvas)
    {
      return;
    }
  }
}
