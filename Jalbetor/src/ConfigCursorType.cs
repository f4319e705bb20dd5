/*
 * Cursor types: Standard is 0, Center is 1, Area is 2.
 */
namespace Jalbetor
{
  public enum ConfigCursorType
  {
    Standard,
    Center,
    Area,
  }
}
