/*
 * MIP quality levels: Standard is 0, Fine is 1, ExtraFine is 2.
 */
namespace Jalbetor
{
  public enum ConfigMipQuality
  {
    Standard,
    Fine,
    ExtraFine
  }
}
