/*
 * Contract for data sets that draw onto a Canvas for a BscanView.
 */
using Android.Graphics;
using Jalbetor.UI.Plots;

namespace Jalbetor.Classes.Plot
{
  public interface IBscanDrawableDataSet
  {
    void Draw(Canvas c, BscanView view);
  }
}
