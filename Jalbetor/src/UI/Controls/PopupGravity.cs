/*
 * Popup corner placements with explicit values 0 to 3.
 */
namespace Jalbetor.UI.Controls
{
  public enum PopupGravity
  {
    TopLeft = 0,
    BottomLeft = 1,
    BottomRight = 2,
    TopRight = 3
  }
}
