/*
 * A-scan view choices, with Off at 0 and six further options.
 */
namespace Jalbetor
{
  public enum ConfigAscanView
  {
    Off,
    StaticVertical,
    StaticHorizontal,
    DynamicVertical,
    DynamicHorizontal,
    StaticBoth,
    DynamicBoth
  }
}
