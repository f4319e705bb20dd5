/*
 * Volume rendering types: MIP is 0 and MarchingCubes is 1.
 */
namespace Jalbetor
{
  public enum ConfigVolumeType
  {
    MIP,
    MarchingCubes
  }
}
