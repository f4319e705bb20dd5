/*
 * Matrix quality modes: Single is 0, Fine is 1, Normal is 2.
 */
namespace Jalbetor.Ogl.Compute
{
  public enum ConfigMatrixQualityMode
  {
    Single,
    Fine,
    Normal
  }
}
