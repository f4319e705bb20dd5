/*
 * License kinds: None is -1, SW1 is 0, SW2 is 1.
 */
namespace Jalbetor.Utils
{
  public enum LicenseType
  {
    None = -1,
    SW1,
    SW2
  }
}
