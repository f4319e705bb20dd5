/*
 * A-scan algorithm choices, numbered 0 to 3 in declared order.
 */
namespace Jalbetor
{
  public enum ConfigAscanAlgorithm
  {
    Peak,
    Front,
    DeltaPeaks,
    DeltaFronts
  }
}
