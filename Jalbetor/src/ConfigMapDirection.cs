/*
 * Map directions numbered 0 to 3, with None as -1.
 */
namespace Jalbetor
{
  public enum ConfigMapDirection
  {
    None = -1,
    Right,
    Down,
    Left,
    Up
  }
}
