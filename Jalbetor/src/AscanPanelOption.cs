/*
 * A-scan panel choices; None is -1 and the others have fixed codes.
 */
namespace Jalbetor
{
  public enum AscanPanelOption
  {
    None = -1,
    AscanConfig = 5,
    Reporting = 8,
  }
}
