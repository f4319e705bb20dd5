/*
 * Crack panel choices; List is 3 and Reporting is 8.
 */
namespace Jalbetor
{
  public enum CrackPanelOption
  {
    None = -1,
    List = 3,
    BscanConfig = 4,
    ViewConfig = 7,
    Reporting = 8,
  }
}
