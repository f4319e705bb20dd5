/*
 * Projection views: BScan is 0, CScan is 1, Volume is 2.
 */
namespace Jalbetor
{
  public enum ConfigProjectionView
  {
    BScan,
    CScan,
    Volume
  }
}
