/*
 * A-scan representation choices: Normal is 0, Abs is 1, Envelope is 2.
 */
namespace Jalbetor
{
  public enum ConfigAscanRepresentation
  {
    Normal,
    Abs,
    Envelope
  }
}
