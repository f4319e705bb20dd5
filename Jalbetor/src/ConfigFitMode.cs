/*
 * Fit modes: TrueSize is 0 and FitToScreen is 1.
 */
namespace Jalbetor
{
  public enum ConfigFitMode
  {
    TrueSize,
    FitToScreen
  }
}
