/*
 * Drives an 8x4 brick acting as Master. It shares the Master-side collector setters with the 16x4
 * Master brick and differs from it only in its receiver type and in setting main state 1 after a
 * successful connection. Each receiver event is forwarded to the collector with its arrays
 * unchanged.
 */
namespace CommunicationShared
{
  /// <summary>
  /// Брусок JalbetorNeo 8х4 в режиме Master.
  /// </summary>
  public class JalbetorNeoBrick8x4Master : JalbetorNeoBrickBase
  {
    public JalbetorNeoBrick8x4Master(JalbetorNeoDeviceState deviceState, JalbetorNeoDataCollector dataCollector)
      : base(deviceState, dataCollector)
    {
    }

    public override bool StartConnection(string deviceAddress)
    {
      bool isSuccess = base.StartConnection(deviceAddress);

      // A failed base connection skips the state change and returns false.
      if (isSuccess)
        SetMainState(1);

      return isSuccess;
    }

    protected override JalbetorNeoDataReceiverBase CreateReceiver()
    {
      // The 8x4 Master receiver is created over the device state passed to this brick's
      // constructor.
      return new JalbetorNeoDataReceiver8x4Master(_deviceState);
    }

    // ============================================================
    // ОБРАБОТКА СОБЫТИЙ ПРИЕМО ПЛАТЫ
    protected override void Receiver_AscanAnalysisFullDataReadyEvent(short[] data)
    {
      _dataCollector.SetAscanAnalysisFullDataMaster(data);
    }

    protected override void Receiver_AscanAnalysisDataReadyEvent(short[] data)
    {
      _dataCollector.SetAscanAnalysisDataMaster(data);
    }

    protected override void Receiver_AscanDiagnosticDataReadyEvent(short[] data)
    {
      _dataCollector.SetAscanDiagnosticDataMaster(data);
    }

    protected override void Receiver_FirstSectorBlockReceivedEvent()
    {
      _dataCollector.StartCollecting();
    }

    protected override void Receiver_LinearDataReadyEvent(short[] speedData, short[] rawData)
    {
      _dataCollector.SetLinearDataMaster(speedData, rawData);
    }

    protected override void Receiver_MatrixDataReadyEvent(short[] speedData, short[] rawData)
    {
      _dataCollector.SetMatrixDataMaster(speedData, rawData);
    }
  }
}
