/*
 * Connection types: Single is 0, Horizontal is 1, Vertical is 2.
 */
namespace Jalbetor
{
  public enum ConfigConnectionType
  {
    Single,
    Horizontal,
    Vertical,
  }
}
