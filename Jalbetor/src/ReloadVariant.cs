/*
 * Reload variants: No is 0, PerShot is 1, Total is 2.
 */
namespace Jalbetor
{
  public enum ReloadVariant
  {
    No,
    PerShot,
    Total,
  }
}
