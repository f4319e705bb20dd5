/*
 * A-scan drawing types: Filled is 0 and Empty is 1.
 */
namespace Jalbetor
{
  public enum ConfigAscanType
  {
    Filled,
    Empty
  }
}
