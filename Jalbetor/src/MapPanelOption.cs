/*
 * Map panel choices; Map is 0, List is 1, and None is -1.
 */
namespace Jalbetor
{
  public enum MapPanelOption
  {
    None = -1,
    Map = 0,
    List = 1,
    BscanConfig = 4,
    ViewConfig = 7,
    Reporting = 8,
  }
}
