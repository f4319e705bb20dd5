/*
 * Three A-scan settings: Off is 0, Filled is 1, Empty is 2.
 */
namespace Jalbetor
{
  public enum ConfigAscanEnum
  {
    Off,
    Filled,
    Empty,
  }
}
