/*
 * 2D filter strength levels, from Off at 0 to Strong at 3.
 */
namespace Jalbetor.Ogl.Compute
{
  public enum ConfigFilter2D
  {
    Off,
    Weak,
    Medium,
    Strong
  }
}
