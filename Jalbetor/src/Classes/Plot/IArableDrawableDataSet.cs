/*
 * Contract for data sets that draw onto a Canvas for an ArableView.
 */
using Android.Graphics;
using Jalbetor.UI.Plots;

namespace Jalbetor.Classes.Plot
{
  public interface IArableDrawableDataSet
  {
    void Draw(Canvas c, ArableView view);
  }
}
