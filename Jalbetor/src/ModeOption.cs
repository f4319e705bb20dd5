/*
 * App modes; in Crack mode B-scan list rows compare against CurrentCrack.
 */
namespace Jalbetor
{
  public enum ModeOption
  {
    Ascan,
    Bscan,
    Map,
    Crack,
    Setup,
  }
}
