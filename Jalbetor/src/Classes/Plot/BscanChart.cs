/*
 * A line chart view with full interaction: drag, scaling on both axes and pinch zoom. The
 * description, legend, grid background, borders, markers and right axis are off, with zero minimum
 * offset. Unlike the other chart views it keeps the base DrawMarkers and turns markers off only
 * through SetDrawMarkers.
 */
using MikePhil.Charting.Charts;
using Android.Content;
using MikePhil.Charting.Interfaces.Datasets;
using MikePhil.Charting.Components;
using Android.Graphics;
using Android.Util;
using MikePhil.Charting.Data;
using MikePhil.Charting.Interfaces.Gestures;
using MikePhil.Charting.Jobs;
using MikePhil.Charting.Highlight;
using MikePhil.Charting.Util;
using Android.Views;

namespace Jalbetor.Classes.Plot
{
  public class BscanChart : LineChart
  {
    public BscanChart(Context context)
            : base(context)
    {
      this.Initialize();
    }

    public BscanChart(Context context, IAttributeSet attrs)
        : base(context, attrs)
    {
      this.Initialize();
    }

    public void Initialize()
    {
      this.MinOffset = 0.0f;
      this.Description.Enabled = false;
      this.Legend.Enabled = false;

      this.SetTouchEnabled(true);
      this.DragEnabled = true;
      this.SetScaleEnabled(true);

      this.SetPinchZoom(true);
      this.AutoScaleMinMaxEnabled = false;
      this.SetDrawGridBackground(false);
      this.SetDrawBorders(false);
      this.SetDrawMarkers(false);
      this.AxisRight.Enabled = false;
    }
  }
}
