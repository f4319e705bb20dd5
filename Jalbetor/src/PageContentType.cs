/*
 * Page content kinds, numbered 0 to 3 in declared order.
 */
namespace Jalbetor
{
  public enum PageContentType
  {
    Bscan,
    Ascan,
    Volume,
    Connection
  }
}
