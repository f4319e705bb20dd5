/*
 * A-scan plot touch modes: Plot is 0 and Cursor is 1.
 */
namespace Jalbetor.UI.Plots
{
  public enum AscanPlotTouchMode
  {
    Plot,
    Cursor
  }
}
