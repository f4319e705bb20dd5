/*
 * Contract for data sets that draw onto a Canvas for a MapView.
 */
using Android.Graphics;
using Jalbetor.UI.Plots;

namespace Jalbetor.Classes.Plot
{
  public interface IMapDrawableDataSet
  {
    void Draw(Canvas c, MapView view);
  }
}
