/*
 * Single setup panel choice, System, with the fixed value 6.
 */
namespace Jalbetor
{
  public enum SetupPanelOption
  {
    System = 6,
  }
}
