/*
 * Drives a 16x4 brick acting as Slave, mirroring the Master variant. Received blocks go to the
 * collector's Slave-side setters instead, and a successful connection records main state 4. The
 * receiver is the 16x4 Slave one, built over the same device state the brick was given.
 */
namespace CommunicationShared
{
  /// <summary>
  /// Брусок JalbetorNeo 16х4 в режиме Slave.
  /// </summary>
  public class JalbetorNeoBrick16x4Slave : JalbetorNeoBrickBase
  {
    public JalbetorNeoBrick16x4Slave(JalbetorNeoDeviceState deviceState, JalbetorNeoDataCollector dataCollector)
      : base(deviceState, dataCollector)
    {
    }

    public override bool StartConnection(string deviceAddress)
    {
      bool isSuccess = base.StartConnection(deviceAddress);

      // Only a successful base connection sets main state 4; otherwise the false result is
      // returned with the state unchanged.
      if (isSuccess)
        SetMainState(4);

      return isSuccess;
    }

    protected override JalbetorNeoDataReceiverBase CreateReceiver()
    {
      return new JalbetorNeoDataReceiver16x4Slave(_deviceState);
    }

    // ============================================================
    // ОБРАБОТКА СОБЫТИЙ ПРИЕМО ПЛАТЫ
    protected override void Receiver_AscanAnalysisFullDataReadyEvent(short[] data)
    {
      _dataCollector.SetAscanAnalysisFullDataSlave(data);
    }

    protected override void Receiver_AscanAnalysisDataReadyEvent(short[] data)
    {
      _dataCollector.SetAscanAnalysisDataSlave(data);
    }

    protected override void Receiver_AscanDiagnosticDataReadyEvent(short[] data)
    {
      _dataCollector.SetAscanDiagnosticDataSlave(data);
    }

    protected override void Receiver_FirstSectorBlockReceivedEvent()
    {
      // Unlike the data handlers, this has no Slave-specific collector call; it uses the same
      // StartCollecting as the Master bricks.
      _dataCollector.StartCollecting();
    }

    protected override void Receiver_LinearDataReadyEvent(short[] speedData, short[] rawData)
    {
      _dataCollector.SetLinearDataSlave(speedData, rawData);
    }

    protected override void Receiver_MatrixDataReadyEvent(short[] speedData, short[] rawData)
    {
      _dataCollector.SetMatrixDataSlave(speedData, rawData);
    }
  }
}
