/*
 * Handedness setting; LeftHanded makes list rows swipe right instead of left.
 */
namespace Jalbetor
{
  public enum ConfigLayout
  {
    RightHanded,
    LeftHanded
  }
}
