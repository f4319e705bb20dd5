/*
 * Strobe selection: None is 0, then First and Second.
 */
namespace Jalbetor
{
  public enum ConfigAscanStrobe
  {
    None,
    First,
    Second,
  }
}
