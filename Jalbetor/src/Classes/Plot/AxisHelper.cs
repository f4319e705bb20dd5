/*
 * Picks tick spacing and tick positions for chart axes from fixed tables of round steps, in
 * millimetres or inches.
 */
using Android.Views;
using CoreLibrary;
using MikePhil.Charting.Data;
using MikePhil.Charting.Interfaces.Datasets;
using MikePhil.Charting.Util;
using Jalbetor.Ogl;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;

namespace Jalbetor.Classes.Plot
{
  public class AxisHelper
  {
    private static readonly float[] StepsInMm = new float[] { 1, 2, 3, 5, 10, 20, 25, 50, 100, 150, 250, 500 };
    private static readonly float[] StepsInInches = new float[] { 0.02f, 0.08f, 0.12f, 0.20f, 0.40f, 0.80f, 1, 2, 4, 6, 10 };

    public static float CalcUnitScaleStep(float range)
    {
      var steps = AppSettings.Unit == MeasureUnit.Inch ? StepsInInches : StepsInMm;
      return CalcScaleStep(range, steps);
    }

    public static float CalcScaleStep(float range)
    {
      return CalcScaleStep(range, StepsInMm);
    }

    /// <summary>
    /// Starts at the middle table entry and walks one step up or down until range / step gives
    /// 5..10 ticks. The visited set stops any back-and-forth, and running off either end keeps the
    /// last step tried. For millimetres with range 400, step 25 gives 16 ticks, so it moves to 50,
    /// which gives 8 and is returned. Range 30 walks 25, 20, 10 and stops at 5.
    /// </summary>
    private static float CalcScaleStep(float range, float[] steps)
    {
      var index = steps.Length / 2;
      var minTicks = 5;
      var maxTicks = 10;
      var step = steps[index];
      var stepsCount = (int)(range / step);
      var visited = new HashSet<int> { index };
      while (stepsCount < minTicks || stepsCount > maxTicks)
      {
        if (stepsCount > maxTicks)
        {
          index += 1;
          if (index >= steps.Length || !visited.Add(index))
            break;
          step = steps[index];
        }
        else if (stepsCount < minTicks)
        {
          index -= 1;
          if (index < 0 || !visited.Add(index))
            break;
          step = steps[index];
        }
        stepsCount = (int)(range / step);
      }
      return step;
    }

    public static IList<float> CreateTickValues(float from, float to, float step, int maxTicks = 100)
    {
      if (step <= 0)
        throw new ArgumentException("Step cannot be zero or negative.", "step");
      if (to <= from && step > 0)
        step *= -1;
      // The first tick is from rounded to the nearest multiple of step, so it can sit below from:
      // from 12 with step 5 starts at 10.
      var firstTick = (float)Math.Round(from / step) * step;

      var result = new List<float>();

      // Stops at the first tick past to, or after maxTicks values. From 12 to 31 with step 5
      // yields 10, 15, 20, 25, 30.
      for (int i = 0; i < maxTicks; i++)
      {
        var tick = firstTick + (step * i);
        if (tick > to)
          break;
        result.Add(tick);
      }

      return result;
    }
  }
}
