/*
 * Two connection states: Master is 0 and Slave is 1.
 */
namespace Jalbetor.Classes
{
  public enum DeviceConnectionState
  {
    Master,
    Slave
  }
}
