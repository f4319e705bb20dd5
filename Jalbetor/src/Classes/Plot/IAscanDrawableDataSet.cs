/*
 * Contract for data sets that draw onto a Canvas for an AscanView.
 */
using Android.Graphics;
using Jalbetor.UI.Plots;

namespace Jalbetor.Classes.Plot
{
  public interface IAscanDrawableDataSet
  {
    void Draw(Canvas c, AscanView view);
  }
}
