/*
 * Map grid choices, numbered 0 to 3 in declared order.
 */
namespace Jalbetor
{
  public enum ConfigMapGrid
  {
    Single,
    Multi,
    Horizontal,
    Vertical,
  }
}
