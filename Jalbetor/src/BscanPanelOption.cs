/*
 * B-scan panel choices with fixed codes: List is 2 and Reporting is 8.
 */
namespace Jalbetor
{
  public enum BscanPanelOption
  {
    None = -1,
    List = 2,
    BscanConfig = 4,
    ViewConfig = 7,
    AmplitudeMeasuring = 9,
    Reporting = 8
  }
}
