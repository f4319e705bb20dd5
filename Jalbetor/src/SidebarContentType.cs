/*
 * Sidebar content kinds, numbered 0 to 9 in declared order.
 */
namespace Jalbetor
{
  public enum SidebarContentType
  {
    Map,
    MapList,
    BscanList,
    CrackList,
    BscanConfig,
    AscanConfig,
    SystemConfig,
    ViewConfig,
    Reporting,
    AmplitudeMeasuring
  }
}
