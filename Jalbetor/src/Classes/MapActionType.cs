/*
 * Map action kinds: Cursor is 0 and Area is 1.
 */
namespace Jalbetor.Classes
{
  public enum MapActionType
  {
    Cursor,
    Area,
  }
}
