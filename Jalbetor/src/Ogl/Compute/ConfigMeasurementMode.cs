/*
 * Measurement modes: Array is 0 and Matrix is 1.
 */
namespace Jalbetor.Ogl.Compute
{
  public enum ConfigMeasurementMode
  {
    Array,
    Matrix,
  }
}
