/*
 * 2D render modes: Slice is 0 and Range is 1.
 */
namespace Jalbetor.Ogl.Compute
{
  public enum ConfigRenderMode2D
  {
    Slice,
    Range
  }
}
