/*
 * Drives a 16x4 brick acting as Master. It opens the connection through the base class, supplies
 * the 16x4 Master receiver, and forwards every data block that receiver reports to the data
 * collector's Master-side setters. Arrays are passed on unchanged, and the first sector block is
 * the signal for the collector to start collecting.
 */
namespace CommunicationShared
{
  /// <summary>
  /// Брусок JalbetorNeo 16х4 в режиме Master.
  /// </summary>
  public class JalbetorNeoBrick16x4Matser : JalbetorNeoBrickBase
  {
    public JalbetorNeoBrick16x4Matser(JalbetorNeoDeviceState deviceState, JalbetorNeoDataCollector dataCollector)
      : base(deviceState, dataCollector)
    {
    }

    public override bool StartConnection(string deviceAddress)
    {
      bool isSuccess = base.StartConnection(deviceAddress);

      // Main state 2 is recorded only after the base connection succeeds. On failure the state is
      // left as it was, and false goes back to the caller.
      if (isSuccess)
        SetMainState(2);

      return isSuccess;
    }

    protected override JalbetorNeoDataReceiverBase CreateReceiver()
    {
      return new JalbetorNeoDataReceiver16x4Master(_deviceState);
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
