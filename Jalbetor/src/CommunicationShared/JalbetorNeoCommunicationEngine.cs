/*
 * Runs a single-threaded command loop for one measuring device made of a master brick and, in the
 * 16x4 layout, a slave brick. Callers hand typed messages to PushMessage, which queues them and
 * signals a wait handle; Start blocks on that handle, drains the queue, reports each message
 * through CommunicationStatusEvent, and dispatches it by MessageType. Handlers send settings to
 * whichever bricks exist, and store receiver selections and averaging in a device-state object
 * shared with the bricks. Results come back from a data collector shared by all bricks and are
 * re-raised as public events. In measuring states 1 to 3, each A-scan result schedules the next
 * button-press trigger, paced by a stopwatch and a one-shot timer, until another state or a
 * long-press release stops it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using CommunicationShared.Constants;
using System.Timers;
using System.Diagnostics;

namespace CommunicationShared
{
    public class JalbetorNeoCommunicationEngine
    {
        /// <summary>
        /// Signalled by WakeUp and waited on by Start. One signal is enough for any number of
        /// queued messages, because each wake drains the whole queue.
        /// </summary>
        private AutoResetEvent _waitHandle = new AutoResetEvent(false);
        /// <summary>
        /// Filled by PushMessage from any caller and emptied in Start by the loop thread, which
        /// alone calls GetNextMessage.
        /// </summary>
        protected MessageQueue _messageQueue = new MessageQueue();        
        /// <summary>
        /// Cleared only in Dispose's continuation. The loop reads it only after waking, so the
        /// WakeUp that follows the clear is what lets Start return.
        /// </summary>
        protected bool _isRunning = true;

        /// <summary>
        /// Created once and never replaced. It is passed to every brick built in
        /// StartCommunication, so receiver selections and averaging set before a reconnect still
        /// apply to the new bricks.
        /// </summary>
        protected JalbetorNeoDeviceState _deviceState = new JalbetorNeoDeviceState();
        
        /// <summary>
        /// Null whenever no connection is up, which is why handlers call the bricks with ?. and
        /// quietly do nothing while disconnected. The slave is assigned only in the 16x4 layout.
        /// </summary>
        public JalbetorNeoBrickBase _brickMaster = null;
        public JalbetorNeoBrickBase _brickSlave = null;

        public event Action<Message> CommunicationStatusEvent;
        /// <summary>
        /// Raised for every dequeued message before dispatch, including message types that no case
        /// handles.
        /// </summary>
        protected virtual void OnCommunicationStatusEvent(Message obj)
        {
            CommunicationStatusEvent?.Invoke(obj);
        }

        /// <summary>
        /// Carries the result of a connect attempt. It is raised with false as well as true, once
        /// for each layout flag set in the request.
        /// </summary>
        public event Action<bool> NetworkConnectedEvent;

        /// <summary>
        /// Raised by FinishCommunication, whether the teardown was requested or queued after a lost
        /// connection.
        /// </summary>
        public event Action NetworkDisconnectedEvent;


        /// <summary>
        /// ASCAN, ANALYSIS RESULT
        /// </summary>
        public event Action<short[]> AscanAnalysisFullDataReceivedEvent;
        /// <summary>
        /// Besides being re-raised, this result drives the autorepeat pacing when autorepeat is on.
        /// </summary>
        public event Action<short[]> AscanAnalysisDataReceivedEvent;

        /// <summary>
        /// ASCAN DIAGNOSTIC
        /// </summary>
        public event Action<short[]> AscanDiagnosicDataReceivedEvent;

        /// <summary>
        /// LINEAR DATA
        /// </summary>
        public event Action<short[], short[]> LinearDataReceivedEvent;

        /// <summary>
        /// MATRIX DATA
        /// </summary>
        public event Action<short[], short[]> MatrixDataReceivedEvent;

        /// <summary>
        /// SENSOR CHECK DATA
        /// </summary>
        public event Action<short[]> SensorCheckDataReadyEvent;


        /// <summary>
        /// FLATWAVE
        /// </summary>
        public event Action<short[]> FlatwaveDataReadyEvent;


        /// <summary>
        /// CHIRP
        /// </summary>
        public event Action<short[]> ChirpDataReadyEvent;



        /// <summary>
        /// Raised when the collector reports its first sector block.
        /// </summary>
        public event Action CollectingDataEvent;

        /// <summary>
        /// Raised from GetBatteryInfo, once per brick that returns a non-null reading.
        /// </summary>
        public event Action<BatteryInfo> MasterBatteryInfoEvent;
        public event Action<BatteryInfo> SlaveBatteryInfoEvent;

        /// <summary>
        /// Raised for whichever side the GetDiagnosticInfo message asks for.
        /// </summary>
        public event Action<DiagnosticInfo> DiagnosticInfoEvent;

        /// <summary>
        /// Raised when a brick reports the test button press.
        /// </summary>
        public event Action ButtonTestPressEvent;

        //save data events
        public event DelegateSaveRawData SaveMasterRawDataEvent;
        /// <summary>
        /// The raw and sorted save events relay the bricks' own save events, split by side. The
        /// On... methods below are subscribed to a brick in StartCommunication and removed in the
        /// Dispose methods.
        /// </summary>
        public event DelegateSaveRawData SaveSlaveRawDataEvent;

        public event DelegateSaveSortedData SaveMasterSortedDataEvent;
        public event DelegateSaveSortedData SaveSlaveSortedDataEvent;



        /// <summary>
        /// Used as a method group on the master brick's SaveRawDataEvent, so its parameter list
        /// must keep matching that event's delegate.
        /// </summary>
        protected void OnSaveMasterRawData(string dataType, int dataIndex, byte[] header, byte[] data)
        {
            SaveMasterRawDataEvent?.Invoke(dataType, dataIndex, header, data);
        }

        protected void OnSaveSlaveRawData(string dataType, int dataIndex, byte[] header, byte[] data)
        {
            SaveSlaveRawDataEvent?.Invoke(dataType, dataIndex, header, data);
        }

        protected void OnSaveMasterSortedData(int dataType, int dataIndex, short[] data)
        {
            SaveMasterSortedDataEvent?.Invoke(dataType, dataIndex, data);
        }

        protected void OnSaveSlaveSortedData(int dataType, int dataIndex, short[] data)
        {
            SaveSlaveSortedDataEvent?.Invoke(dataType, dataIndex, data);
        }







        /// <summary>
        /// The handle stays signalled until Start's next WaitOne if the loop is busy. A Set that
        /// lands between WaitOne and Reset in Start is cleared, but its message is already queued
        /// and is picked up by the drain that follows.
        /// </summary>
        protected void WakeUp()
        {
            lock (_waitHandle)
            {
                _waitHandle.Set();
            }
        }


        /// <summary>
        /// Returns as soon as the message is queued. The handler runs later on the thread that
        /// called Start, not on the caller's thread.
        /// </summary>
        public void PushMessage(Message message)
        {
            _messageQueue.PushMessage(message);

            WakeUp();
        }

             

        /// <summary>
        /// Blocks the calling thread until Dispose. The collector and timer are created before the
        /// first wait, so StartCommunication and the autorepeat handlers find them in place. A
        /// message pushed before Start leaves the handle set, so the first WaitOne returns at once.
        /// </summary>
        public void Start()
        {
            CreateDataCollector();
            CreateAutorepeatTimer();

            while (_isRunning)
            {

                _waitHandle.WaitOne();
                _waitHandle.Reset();

                // Drains until GetNextMessage returns null. A message pushed while a handler runs,
                // such as the teardown queued on connection loss, is handled in the same pass.
                while (true)
                {
                    var msg = _messageQueue.GetNextMessage();
                    if (msg == null)
                        break;

                    OnCommunicationStatusEvent(msg);


                    // Each cast assumes the message object matches its MessageType. A type with no
                    // case here is reported through the status event and otherwise ignored.
                    switch (msg.MessageType)
                    {
                        case MessageType.StartCommunication:
                            {
                                StartCommunication((StartPairCommunicationMessage)msg);
                            }
                            break;

                        case MessageType.FinishCommunication:
                            {
                                FinishCommunication((FinishCommunicationMessage)msg);
                            }
                            break;

                        case MessageType.SetMeasuringState:
                            {
                                SetMeasuringState((SetMeasuringStateMessage)msg);
                            }
                            break;

                        case MessageType.SetLaser:
                            {
                                SetLaser((SetLaserMessage)msg);
                            }
                            break;

                        case MessageType.SetLedMask:
                            {
                                SetLedMask((SetLedMaskMessage)msg);
                            }
                            break;

                        case MessageType.GetDiagnosticInfo:
                            {
                                GetDiagnosticInfo((GetDiagnosticInfoMessage)msg);
                            }
                            break;

                        case MessageType.SetVectorLength:
                            {
                                SetVectorLength((SetVectorLengthMessage)msg);
                            }
                            break;

                        case MessageType.SetOperatingFreqency:
                            {
                                SetOperatingFreqency((SetOperatingFreqencyMessage)msg);
                            }
                            break;

                        case MessageType.SetPeriods:
                            {
                                SetPeriods((SetPeriodsMessage)msg);
                            }
                            break;

                        case MessageType.SetAmplification:
                            {
                                SetAmplification((SetAmplificationMessage)msg);
                            }
                            break;

                        case MessageType.SetGain:
                            {
                                SetGain((SetGainMessage)msg);
                            }
                            break;

                        case MessageType.SetTGC:
                            {
                                SetTgc((SetTGCMessage)msg);
                            }
                            break;

                        case MessageType.SetTGCDelay:
                            {
                                SetTgcDelay((SetTGCDelayMessage)msg);
                            }
                            break;

                        case MessageType.SetPulseRepetitionRate:
                            {
                                SetPulseRepetitionRate((SetPulseRepetitionRateMessage)msg);
                            }
                            break;

                        case MessageType.SetAscanAveraging:
                            {
                                SetAscanAveraging((SetAscanAveragingMessage)msg);
                            }
                            break;

                        case MessageType.SetSingle8x4Transmitter:
                            {
                                SetSingle8x4Transmitter((SetSingle8x4TransmitterMessage)msg);
                            }
                            break;
                        case MessageType.SetSingle8x4Receiver:
                            {
                                SetSingle8x4Receiver((SetSingle8x4ReceiverMessage)msg);
                            }
                            break;
                        case MessageType.SetQuadro8x4Transmitter:
                            {
                                SetQuadro8x4Transmitter((SetQuadro8x4TransmitterMessage)msg);
                            }
                            break;
                        case MessageType.SetQuadro8x4Receiver:
                            {
                                SetQuadro8x4Receiver((SetQuadro8x4ReceiverMessage)msg);
                            }
                            break;
                        case MessageType.SetPair8x4Sensors:
                            {
                                SetPair8x4Sensors((SetPair8x4SensorsMessage)msg);
                            }
                            break;

                        case MessageType.SetSingle16x4Transmitter:
                            {
                                SetSingle16x4Transmitter((SetSingle16x4TransmitterMessage)msg);
                            }
                            break;
                        case MessageType.SetSingle16x4Receiver:
                            {
                                SetSingle16x4Receiver((SetSingle16x4ReceiverMessage)msg);
                            }
                            break;
                        case MessageType.SetQuadro16x4Transmitter:
                            {
                                SetQuadro16x4Transmitter((SetQuadro16x4TransmitterMessage)msg);
                            }
                            break;
                        case MessageType.SetQuadro16x4Receiver:
                            {
                                SetQuadro16x4Receiver((SetQuadro16x4ReceiverMessage)msg);
                            }
                            break;
                        case MessageType.SetPair16x4Sensors:
                            {
                                SetPair16x4Sensors((SetPair16x4SensorsMessage)msg);
                            }
                            break;


                        case MessageType.GetBatteryInfo:
                            {
                                GetBatteryInfo((GetBatteryInfoMessage)msg);
                            }
                            break;

                        case MessageType.DoFlatwave:
                            {
                                DoFlatwave((DoFlatwaveMessage)msg);
                            }
                            break;

                        case MessageType.SetChirp:
                            {
                                SetChirp((SetChirpMessage)msg);
                            }
                            break;

                        case MessageType.DoChirp:
                            {
                                DoChirp((DoChirpMessage)msg);
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Any previous connection is torn down and the collector cleared first, so a repeated
        /// start replaces the old bricks instead of stacking them.
        /// </summary>
        protected void StartCommunication(StartPairCommunicationMessage msg)
        {
            _dataCollector.Clear();

            DisposeBrickMaster();
            DisposeBriskSlave();

            // The 8x4 layout uses the master alone, and the collector is told not to expect slave
            // data.
            if (msg.Is8x4)
            {
                _dataCollector.WaitForSlave = false;

                _brickMaster = new JalbetorNeoBrick8x4Master(_deviceState, _dataCollector);
                var res = _brickMaster.StartConnection(msg.MasterDeviceAddress);

                if (!res)
                {
                    DisposeBrickMaster();
                }

                NetworkConnectedEvent?.Invoke(res);

            }

            // The 16x4 layout needs both bricks. If the master connects but the slave fails, both
            // are discarded and the event reports false; the slave is never tried if the master
            // fails.
            if (msg.Is16x4)
            {
                _dataCollector.WaitForSlave = true;

                _brickMaster = new JalbetorNeoBrick16x4Matser(_deviceState, _dataCollector);
                var res = _brickMaster.StartConnection(msg.MasterDeviceAddress);

                if (res)
                {
                    _brickSlave = new JalbetorNeoBrick16x4Slave(_deviceState, _dataCollector);
                    res = _brickSlave.StartConnection(msg.SlaveDeviceAddress);


                    if (!res)
                    {
                        DisposeBrickMaster();
                        DisposeBriskSlave();
                    }
                }
                else
                {
                    DisposeBrickMaster();
                }

                NetworkConnectedEvent?.Invoke(res);
            }


            // Event wiring happens only for bricks that survived the connect, and it is undone in
            // DisposeBrickMaster and DisposeBriskSlave, so handlers do not pile up across
            // reconnects.
            if (_brickMaster != null)
            {
                _brickMaster.ConnectionLostEvent += Brick_ConnectionLostEvent;
                _brickMaster.NewButtonMessageEvent += Brick_NewButtonMessageEvent;

                _brickMaster.SaveRawDataEvent += OnSaveMasterRawData;
                _brickMaster.SaveSortedDataEvent += OnSaveMasterSortedData;
            }

            if (_brickSlave != null)
            {
                _brickSlave.ConnectionLostEvent += Brick_ConnectionLostEvent;
                _brickSlave.NewButtonMessageEvent += Brick_NewButtonMessageEvent;

                _brickSlave.SaveRawDataEvent += OnSaveSlaveRawData;
                _brickSlave.SaveSortedDataEvent += OnSaveSlaveSortedData;
            }
        }

        /// <summary>
        /// This is raised by the unit itself, possibly on its own thread. Tearing down on a
        /// queued message avoids closing the unit from inside its own callback, and the message
        /// loop runs it after the handler in progress, so it does not overlap handlers that use the
        /// same fields.
        /// </summary>
        private void Brick_ConnectionLostEvent()
        {
            PushMessage(new FinishCommunicationMessage());
        }


        /// <summary>
        /// msg is not read, and Dispose passes null. The disconnect event is raised even when no
        /// brick was connected.
        /// </summary>
        protected void FinishCommunication(FinishCommunicationMessage msg)
        {
            DisposeBrickMaster();
            DisposeBriskSlave();

            NetworkDisconnectedEvent?.Invoke();                        
        }

        /// <summary>
        /// Handlers are removed before FinishConnection, so events the brick raises while closing
        /// no longer reach the engine; a ConnectionLostEvent there would otherwise queue another
        /// FinishCommunication.
        /// </summary>
        protected void DisposeBrickMaster()
        {
            if (_brickMaster != null)
            {
                _brickMaster.ConnectionLostEvent -= Brick_ConnectionLostEvent;
                _brickMaster.NewButtonMessageEvent -= Brick_NewButtonMessageEvent;

                _brickMaster.SaveRawDataEvent -= OnSaveMasterRawData;
                _brickMaster.SaveSortedDataEvent -= OnSaveMasterSortedData;

                _brickMaster.FinishConnection();
                // Clearing the field makes repeated disposal a no-op and makes later ?. calls skip
                // the brick.
                _brickMaster = null;
            }
        }

        /// <summary>
        /// Same order and reasons as DisposeBrickMaster, applied to the slave.
        /// </summary>
        protected void DisposeBriskSlave()
        {
            if (_brickSlave != null)
            {
                _brickSlave.ConnectionLostEvent -= Brick_ConnectionLostEvent;
                _brickSlave.NewButtonMessageEvent -= Brick_NewButtonMessageEvent;

                _brickSlave.SaveRawDataEvent -= OnSaveSlaveRawData;
                _brickSlave.SaveSortedDataEvent -= OnSaveSlaveSortedData;

                _brickSlave.FinishConnection();
                _brickSlave = null;
            }
        }


        /// <summary>
        /// Read by SetMeasuringState to pick the processed codes 6 and 8 in place of 5 and 7.
        /// </summary>
        public bool IsProcessedLinear { get; set; }
        

        /// <summary>
        /// Any running autorepeat is stopped before the new state is applied, so a pending timer
        /// cannot fire a trigger in the new mode. The requested state is then mapped to one code
        /// per brick, and only states 1 to 3 restart autorepeat.
        /// </summary>
        protected void SetMeasuringState(SetMeasuringStateMessage msg)
        {
            _bAutoRepeat = false;
            _autorepeatTimer?.Stop();

            var state = msg.State;

            var s_master = 0;
            var s_slave = 0;

            // Any state without a case, such as 4, 6, 8 or 13, leaves both codes at 0.
            switch (state)
            {
                case 0:
                    {
                        s_master = 0;
                        s_slave = 0;
                    }
                    break;
                case 1:
                    {
                        s_master = 1;
                        s_slave = 1;
                    }
                    break;
                case 2:
                    {
                        s_master = 2;
                        s_slave = 2;
                    }
                    break;
                case 3:
                    {
                        s_master = 3;
                        s_slave = 3;
                    }
                    break;
                // States 5 and 7 become 6 and 8 when IsProcessedLinear is set; for example, 7
                // sends 8 to both bricks.
                case 5:
                    {
                        if (IsProcessedLinear)
                        {
                            s_master = 6;
                            s_slave = 6;
                        }
                        else
                        {
                            s_master = 5;
                            s_slave = 5;
                        }
                    }
                    break;                
                case 7:
                    {
                        if (IsProcessedLinear)
                        {
                            s_master = 8;
                            s_slave = 8;
                        }
                        else
                        {
                            s_master = 7;
                            s_slave = 7;
                        }
                    }
                    break;                                
                // States 9 to 12 send the paired partner code to the slave: 9 gives master 9 and
                // slave 10, and 10 gives master 10 and slave 9. 11 and 12 pair the same way.
                case 9:
                    {
                        s_master = 9;
                        s_slave = 10;
                    }
                    break;
                case 10:
                    {
                        s_master = 10;
                        s_slave = 9;
                    }
                    break;
                case 11:
                    {
                        s_master = 11;
                        s_slave = 12;
                    }
                    break;
                case 12:
                    {
                        s_master = 12;
                        s_slave = 11;
                    }
                    break;  
            }

            _brickMaster?.SetMeasuringState(s_master);
            _brickSlave?.SetMeasuringState(s_slave);

            // For states 1 to 3, the first measurement is triggered at once and the stopwatch is
            // started, so CheckAutorepeatInterval measures the next interval from this trigger.
            if (state == 1 ||
                state == 2 ||
                state == 3)
            {
                _bAutoRepeat = true;

                ActivateAscanMeasurement();
                StartAutorepeatInterval();
            }
            else
            {
                _bAutoRepeat = false;
            }
        }
        

        /// <summary>
        /// This and the plain setters below send one value to both bricks. In the 8x4 layout the
        /// slave is null, so only the master receives it.
        /// </summary>
        protected void SetLaser(SetLaserMessage msg)
        {
            _brickMaster?.SetLaser(msg.SwitchOn);
            _brickSlave?.SetLaser(msg.SwitchOn);
        }

        private void SetLedMask(SetLedMaskMessage msg)
        {
            _brickMaster?.SetLedMask(msg.Mask);
            _brickSlave?.SetLedMask(msg.Mask);
        }

        protected void SetVectorLength(SetVectorLengthMessage msg)
        {
            _brickMaster?.SetVectorLength(msg.Length);
            _brickSlave?.SetVectorLength(msg.Length);
        }

        protected void SetOperatingFreqency(SetOperatingFreqencyMessage msg)
        {
            _brickMaster?.SetOperatingFreqency(msg.Frequency);
            _brickSlave?.SetOperatingFreqency(msg.Frequency);
        }

        protected void SetPeriods(SetPeriodsMessage msg)
        {
            _brickMaster?.SetPeriods(msg.Periods);
            _brickSlave?.SetPeriods(msg.Periods);
        }

        /// <summary>
        /// ToAdd20dB picks between the on and off calls; there is no value parameter.
        /// </summary>
        protected void SetAmplification(SetAmplificationMessage msg)
        {
            if (msg.ToAdd20dB)
            {
                _brickMaster?.SetAmplificationOn();
                _brickSlave?.SetAmplificationOn();
            }
            else
            {
                _brickMaster?.SetAmplificationOff();
                _brickSlave?.SetAmplificationOff();
            }
        }

        protected void SetGain(SetGainMessage msg)
        {
            _brickMaster?.SetGain(msg.Gain);
            _brickSlave?.SetGain(msg.Gain);
        }

        /// <summary>
        /// The bricks take TGC in hundredths as an integer. For example, 2.347 becomes 234.7 and
        /// rounds to 235.
        /// </summary>
        protected void SetTgc(SetTGCMessage msg)
        {
            int val = (int)Math.Round((double)(msg.TGC * 100f));

            _brickMaster?.SetTGCx100(val);
            _brickSlave?.SetTGCx100(val);
        }

        protected void SetTgcDelay(SetTGCDelayMessage msg)
        {
            _brickMaster?.SetTgcDelay(msg.TGCDelay);
            _brickSlave?.SetTgcDelay(msg.TGCDelay);
        }

        /// <summary>
        /// Nothing is sent to the bricks; only the local pacing interval changes. For example, a
        /// rate of 4 gives 250 ms and a rate of 3 gives 333.33, which rounds to 333 ms. The new
        /// value applies from the next CheckAutorepeatInterval.
        /// </summary>
        private void SetPulseRepetitionRate(SetPulseRepetitionRateMessage msg)
        {
            _autorepeatInterval = (int)Math.Round((double)(1000f / msg.Rate));
        }

        /// <summary>
        /// The bricks get the value now, but the shared state records it only as pending.
        /// ActivateAscanMeasurement copies it into AscanAveraging at the next trigger, so the
        /// change takes effect on a measurement boundary.
        /// </summary>
        protected void SetAscanAveraging(SetAscanAveragingMessage msg)
        {
            _brickMaster?.SetAscanAveraging(msg.Averaging);
            _brickSlave?.SetAscanAveraging(msg.Averaging);

            _deviceState.NextAscanAveraging = msg.Averaging;
        }




        
        /// <summary>
        /// In the 8x4 layout, transmitter choices are sent to the master after conversion through
        /// SensorCalculator8x4.
        /// </summary>
        protected void SetSingle8x4Transmitter(SetSingle8x4TransmitterMessage msg)
        {
            SensorCalculator8x4.GetSingleSensor(msg.Sensor, out int tx);

            _brickMaster?.SetSingle8x4Transmitter(tx);
        }

        /// <summary>
        /// The receiver choice is only written to the shared device state; no command is sent to a
        /// brick.
        /// </summary>
        protected void SetSingle8x4Receiver(SetSingle8x4ReceiverMessage msg)
        {
            SensorCalculator8x4.GetSingleSensor(msg.Sensor, out int rx);

            _deviceState.Single8x4ReceiverMaster = rx;
        }

        protected void SetQuadro8x4Transmitter(SetQuadro8x4TransmitterMessage msg)
        {
            SensorCalculator8x4.GetQuadroSensor(msg.Sensor, out int tx);

            _brickMaster?.SetQuadro8x4Transmitter(tx);
        }

        protected void SetQuadro8x4Receiver(SetQuadro8x4ReceiverMessage msg)
        {
            SensorCalculator8x4.GetQuadroSensor(msg.Sensor, out int rx);

            _deviceState.Quadro8x4ReceiverMaster = rx;
        }

        /// <summary>
        /// PairSensor1 is recorded as the backward receiver and PairSensor2 as the forward one, and
        /// both are also sent to the master.
        /// </summary>
        protected void SetPair8x4Sensors(SetPair8x4SensorsMessage msg)
        {
            SensorCalculator8x4.GetSingleSensor(msg.PairSensor1, out int rx1);
            SensorCalculator8x4.GetSingleSensor(msg.PairSensor2, out int rx2);            

            _brickMaster?.SetPair8x4Sensors(rx1, rx2);

            _deviceState.Pair8x4ReceiverBackwardMaster = rx1;
            _deviceState.Pair8x4ReceiverForwardMaster = rx2;
        }



        /// <summary>
        /// SensorCalculator16x4 splits one sensor number into a master channel and a slave channel,
        /// and each brick gets its own.
        /// </summary>
        protected void SetSingle16x4Transmitter(SetSingle16x4TransmitterMessage msg)
        {
            SensorCalculator16x4.GetSingleSensor(msg.Sensor, out int txMaster, out int txSlave);

            _brickMaster?.SetSingle16x4Transmitter(txMaster);
            _brickSlave?.SetSingle16x4Transmitter(txSlave);
        }

        /// <summary>
        /// As in the 8x4 case, receivers are only recorded, here once per brick.
        /// </summary>
        protected void SetSingle16x4Receiver(SetSingle16x4ReceiverMessage msg)
        {
            SensorCalculator16x4.GetSingleSensor(msg.Sensor, out int rxMaster, out int rxSlave);

            _deviceState.Single16x4ReceiverMaster = rxMaster;
            _deviceState.Single16x4ReceiverSlave = rxSlave;
        }

        protected void SetQuadro16x4Transmitter(SetQuadro16x4TransmitterMessage msg)
        {
            SensorCalculator16x4.GetQuadroSensor(msg.Sensor, out int txMaster, out int txSlave);

            _brickMaster?.SetQuadro16x4Transmitter(txMaster);
            _brickSlave?.SetQuadro16x4Transmitter(txSlave);
        }

        protected void SetQuadro16x4Receiver(SetQuadro16x4ReceiverMessage msg)
        {
            SensorCalculator16x4.GetQuadroSensor(msg.Sensor, out int rxMaster, out int rxSlave);

            _deviceState.Quadro16x4ReceiverMaster = rxMaster;
            _deviceState.Quadro16x4ReceiverSlave = rxSlave;
        }

        /// <summary>
        /// Each pair sensor is split per brick. Index 1 is stored as backward and index 2 as
        /// forward, for both master and slave.
        /// </summary>
        protected void SetPair16x4Sensors(SetPair16x4SensorsMessage msg)
        {
            SensorCalculator16x4.GetSingleSensor(msg.PairSensor1, out int rxMaster1, out int rxSlave1);
            SensorCalculator16x4.GetSingleSensor(msg.PairSensor2, out int rxMaster2, out int rxSlave2);

            _brickMaster?.SetPair16x4Sensors(rxMaster1, rxMaster2);
            _brickSlave?.SetPair16x4Sensors(rxSlave1, rxSlave2);

            _deviceState.Pair16x4ReceiverBackwardMaster = rxMaster1;
            _deviceState.Pair16x4ReceiverBackwardSlave = rxSlave1;
            _deviceState.Pair16x4ReceiverForwardMaster = rxMaster2;
            _deviceState.Pair16x4ReceiverForwardSlave = rxSlave2;
        }



        /// <summary>
        /// Created once in Start and shared by every brick across reconnects; StartCommunication
        /// only clears it. Handlers run inside Start after it is created, so they find it non-null.
        /// </summary>
        protected JalbetorNeoDataCollector _dataCollector;

        protected void CreateDataCollector()
        {
            _dataCollector = new JalbetorNeoDataCollector();
            SubscribeDataCollectorToEvents();
        }

        /// <summary>
        /// Subscribed once per collector; the matching removal happens in DisposeDataCollector.
        /// </summary>
        private void SubscribeDataCollectorToEvents()
        {
            if (_dataCollector != null)
            {
                _dataCollector.AscanAnalysisFullDataReadyEvent += DataCollector_AscanAnalysisFullDataReadyEvent;
                _dataCollector.AscanAnalysisDataReadyEvent += DataCollector_AscanAnalysisDataReadyEvent;
                _dataCollector.AscanDiagnosticDataReadyEvent += DataCollector_AscanDiagnosticDataReadyEvent;
                _dataCollector.FirstSectorBlockReceivedEvent += DataCollector_FirstSectorBlockReceivedEvent;

                _dataCollector.LinearDataReadyEvent += DataCollector_LinearDataReadyEvent;
                _dataCollector.MatrixDataReadyEvent += DataCollector_MatrixDataReadyEvent;

                _dataCollector.SensorCheckDataReadyEvent += DataCollector_SensorCheckDataReadyEvent;

                _dataCollector.FlatwaveDataReadyEvent += DataCollector_FlatwaveDataReadyEvent;
                _dataCollector.ChirpDataReadyEvent += DataCollector_ChirpDataReadyEvent;
            }
        }

        private void UnsubscribeDataCollectorFromEvents()
        {
            if (_dataCollector != null)
            {
                _dataCollector.AscanAnalysisFullDataReadyEvent -= DataCollector_AscanAnalysisFullDataReadyEvent;
                _dataCollector.AscanAnalysisDataReadyEvent -= DataCollector_AscanAnalysisDataReadyEvent;
                _dataCollector.AscanDiagnosticDataReadyEvent -= DataCollector_AscanDiagnosticDataReadyEvent;
                _dataCollector.FirstSectorBlockReceivedEvent -= DataCollector_FirstSectorBlockReceivedEvent;

                _dataCollector.LinearDataReadyEvent -= DataCollector_LinearDataReadyEvent;
                _dataCollector.MatrixDataReadyEvent -= DataCollector_MatrixDataReadyEvent;

                _dataCollector.SensorCheckDataReadyEvent -= DataCollector_SensorCheckDataReadyEvent;

                _dataCollector.FlatwaveDataReadyEvent -= DataCollector_FlatwaveDataReadyEvent;
                _dataCollector.ChirpDataReadyEvent -= DataCollector_ChirpDataReadyEvent;
            }
        }

        /// <summary>
        /// The collector handlers re-raise their data on the thread that raised the collector
        /// event, not on the loop thread.
        /// </summary>
        private void DataCollector_AscanAnalysisFullDataReadyEvent(short[] data)
        {
            AscanAnalysisFullDataReceivedEvent?.Invoke(data);
        }

        /// <summary>
        /// When autorepeat is on, each analysis result decides whether the next trigger is sent now
        /// or after the rest of the interval.
        /// </summary>
        private void DataCollector_AscanAnalysisDataReadyEvent(short[] data)
        {            
            AscanAnalysisDataReceivedEvent?.Invoke(data);

            if (_bAutoRepeat)
                CheckAutorepeatInterval();
        }

        private void DataCollector_AscanDiagnosticDataReadyEvent(short[] data)
        {
            AscanDiagnosicDataReceivedEvent?.Invoke(data);

            if (_bAutoRepeat)
                CheckAutorepeatInterval();
        }

        private void DataCollector_FirstSectorBlockReceivedEvent()
        {
            CollectingDataEvent?.Invoke();
        }

        /// <summary>
        /// Linear results re-trigger immediately with no interval pacing when autorepeat is on.
        /// </summary>
        private void DataCollector_LinearDataReadyEvent(short[] speedData, short[] rawData)
        {
            LinearDataReceivedEvent?.Invoke(speedData, rawData);

            if (_bAutoRepeat)        
                SendButtonPressCommand();
        }

        /// <summary>
        /// Matrix results are only re-raised; they do not feed autorepeat.
        /// </summary>
        private void DataCollector_MatrixDataReadyEvent(short[] speedData, short[] rawData)
        {
            MatrixDataReceivedEvent?.Invoke(speedData, rawData);
        }

        private void DataCollector_SensorCheckDataReadyEvent(short[] data)
        {
            SensorCheckDataReadyEvent?.Invoke(data);
        }

        /// <summary>
        /// Flatwave is a single shot: once its result arrives, both bricks are returned to state 0.
        /// </summary>
        private void DataCollector_FlatwaveDataReadyEvent(short[] data)
        {
            FlatwaveDataReadyEvent?.Invoke(data);


            _brickMaster?.SetMeasuringState(0);
            _brickSlave?.SetMeasuringState(0);
        }

        /// <summary>
        /// Chirp ends the same way as flatwave, with both bricks set back to state 0.
        /// </summary>
        private void DataCollector_ChirpDataReadyEvent(short[] data)
        {
            ChirpDataReadyEvent?.Invoke(data);


            _brickMaster?.SetMeasuringState(0);
            _brickSlave?.SetMeasuringState(0);
        }

        public bool IsAutoRepeatOnDevice { get; set; }


        /// <summary>
        /// Incoming text is compared with "BUTTON code" strings built from MainButtonCommands,
        /// using the culture-sensitive, case-sensitive String.Compare. A short press forwards a
        /// trigger to both bricks. A long-press start turns autorepeat on and triggers; a
        /// long-press finish turns it off. A test press raises ButtonTestPressEvent. Unmatched text
        /// is ignored.
        /// </summary>
        private void Brick_NewButtonMessageEvent(string message)
        {
            if (String.Compare(message, MainButtonCommands.BUTTON + " " + MainButtonCommands.MAIN_BUTTON_SHORT_PRESS.ToString()) == 0)
            {
                SendButtonPressCommand();
            }
            if (String.Compare(message, MainButtonCommands.BUTTON + " " + MainButtonCommands.MAIN_BUTTON_LONG_PRESS_START.ToString()) == 0)
            {
                _bAutoRepeat = true;
                SendButtonPressCommand();
            }
            if (String.Compare(message, MainButtonCommands.BUTTON + " " + MainButtonCommands.MAIN_BUTTON_LONG_PRESS_FINISH.ToString()) == 0)
            {
                _bAutoRepeat = false;
            }
            if (String.Compare(message, MainButtonCommands.BUTTON + " " + MainButtonCommands.MAIN_BUTTON_TEST_PRESS.ToString()) == 0)
            {
                ButtonTestPressEvent?.Invoke();
            }

        }











        /// <summary>
        /// Sent to the slave first, then the master. The same string is used for every trigger in
        /// this class except flatwave and chirp, which go to the master only.
        /// </summary>
        protected void SendButtonPressCommand()
        {
            _brickSlave?.SendButtonMessage(MainButtonCommands.BUTTON + " " + MainButtonCommands.MAIN_BUTTON_SHORT_PRESS.ToString());
            _brickMaster?.SendButtonMessage(MainButtonCommands.BUTTON + " " + MainButtonCommands.MAIN_BUTTON_SHORT_PRESS.ToString());
        }

        /// <summary>
        /// Set by measuring states 1 to 3 and by a long-press start. Cleared by other measuring
        /// states, a long-press finish, flatwave and chirp. It is written both from the loop thread
        /// and from brick event handlers.
        /// </summary>
        private bool _bAutoRepeat; //auto requesting data

        /// <summary>
        /// Stays 0 until SetPulseRepetitionRate, in which case every check triggers at once.
        /// </summary>
        protected int _autorepeatInterval; //in miliseconds        
        /// <summary>
        /// A one-shot timer with AutoReset off; it is started only for the rest of a too-short
        /// interval.
        /// </summary>
        protected System.Timers.Timer _autorepeatTimer;
        protected System.Diagnostics.Stopwatch _watch;

        protected void CreateAutorepeatTimer()
        {
            _watch = new System.Diagnostics.Stopwatch();

            _autorepeatTimer = new System.Timers.Timer();
            _autorepeatTimer.AutoReset = false;
            _autorepeatTimer.Elapsed += AutorepeatTimer_Elapsed;
        }

        /// <summary>
        /// Runs on a timer thread and triggers the next measurement once the waited remainder has
        /// passed.
        /// </summary>
        private void AutorepeatTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _autorepeatTimer.Stop();
            ActivateAscanMeasurement();
        }

        protected void StartAutorepeatInterval()
        {
            if (_watch != null)
            {
                _watch.Reset();
                _watch.Start();
            }
        }

        /// <summary>
        /// The interval is measured from the last StartAutorepeatInterval. For example, with a 250
        /// ms interval and 180 ms elapsed, the timer is set to 70 ms. With 260 ms elapsed, the
        /// trigger is sent at once. The else branch runs only when elapsed time is below the
        /// interval, so the timer interval is always positive.
        /// </summary>
        protected void CheckAutorepeatInterval()
        {
            if (_watch != null)
            {
                _watch.Stop();

                if (_watch.ElapsedMilliseconds >= _autorepeatInterval)            
                    ActivateAscanMeasurement();
                else
                {
                    _autorepeatTimer.Interval = _autorepeatInterval - _watch.ElapsedMilliseconds;
                    _autorepeatTimer.Start();
                }
            }
        }


        /// <summary>
        /// Dispose calls this before the queued teardown, so later handlers skip stopping the
        /// timer once it is null.
        /// </summary>
        protected void DisposeTimer()
        {
            _autorepeatTimer.Elapsed -= AutorepeatTimer_Elapsed;
            _autorepeatTimer.Stop();
            _autorepeatTimer.Dispose();

            _autorepeatTimer = null;
            _watch = null;
        }

        /// <summary>
        /// The pending averaging is applied just before the trigger, so every measurement uses one
        /// averaging value from start to end.
        /// </summary>
        protected void ActivateAscanMeasurement()
        {
            _deviceState.AscanAveraging = _deviceState.NextAscanAveraging;            
            SendButtonPressCommand();
        }


        /// <summary>
        /// Queries each existing brick in turn on the loop thread and raises a side-specific event
        /// only for non-null readings.
        /// </summary>
        private void GetBatteryInfo(GetBatteryInfoMessage msg)
        {
            if (_brickMaster != null)
            {
                var info = _brickMaster.GetBatteryInfo();
                if (info != null)
                {
                    MasterBatteryInfoEvent?.Invoke(info);
                }
            }

            if (_brickSlave != null)
            {
                var info = _brickSlave.GetBatteryInfo();
                if (info != null)
                {
                    SlaveBatteryInfoEvent?.Invoke(info);
                }
            }
        }

        /// <summary>
        /// IsMaster picks the brick. Nothing is raised if that brick is absent or returns null.
        /// </summary>
        private void GetDiagnosticInfo(GetDiagnosticInfoMessage msg)
        {
            if (msg.IsMaster)
            {
                var info = _brickMaster?.GetDiagnosticInfo();
                if (info != null)
                {
                    DiagnosticInfoEvent?.Invoke(info);
                }
            }
            else
            {
                var info = _brickSlave?.GetDiagnosticInfo();
                if (info != null)
                {
                    DiagnosticInfoEvent?.Invoke(info);
                }
            }
        }

        /// <summary>
        /// Autorepeat is stopped first so no queued trigger interferes. The master gets state 13
        /// and the slave is idled with 0, and the trigger goes to the master only. The result
        /// arrives through the collector's flatwave event, which resets both bricks to 0.
        /// </summary>
        protected void DoFlatwave(DoFlatwaveMessage msg)
        {
            _bAutoRepeat = false;
            _autorepeatTimer?.Stop();

            _brickMaster?.SetMeasuringState(13);
            _brickSlave?.SetMeasuringState(0);

            _brickMaster?.SendButtonMessage(MainButtonCommands.BUTTON + " " + MainButtonCommands.MAIN_BUTTON_SHORT_PRESS.ToString());
        }

        /// <summary>
        /// Translates the sequence into brick codes: '0' becomes '2', '1' or '+' becomes '1', and
        /// '2' or '-' becomes '3'. Any other character is dropped, so "+0-x" becomes "123".
        /// </summary>
        protected void SetChirp(SetChirpMessage msg)
        {
            /*0 for no pulses,
            + for positive-phase pulses,
            - for negative-phase pulses*/

            string source_sequence = msg.Sequence;
            string correct_sequence = "";
            for (int i = 0; i < source_sequence.Length; i++)
            {
                if (source_sequence[i] == '0')
                    correct_sequence += "2";

                if (source_sequence[i] == '1' || source_sequence[i] == '+')
                    correct_sequence += "1";

                if (source_sequence[i] == '2' || source_sequence[i] == '-')
                    correct_sequence += "3";
            }            

            // At most 32768 codes are kept; anything after that is ignored.
            int seq_length = Math.Min(correct_sequence.Length, 32768);

            // The codes are sent in 128-code blocks, followed by one shorter block for the rest.
            // For example, 300 codes go out as blocks at offsets 0 and 128, then 44 codes at
            // offset 256.
            int iter_num = seq_length / 128;
            for (int i = 0; i < iter_num; i++)
            {
                _brickMaster?.SetChirpValues(i * 128, 128, correct_sequence.Substring(i * 128, 128));
            }

            int remainder = seq_length - iter_num * 128;
            if (remainder > 0)
            {
                _brickMaster?.SetChirpValues(iter_num * 128, remainder, correct_sequence.Substring(iter_num * 128, remainder));
            }
            
            // iter_num is reused as the count of unused slots, which are cleared so codes from a
            // longer earlier sequence do not remain; 300 codes clear 32468 slots from offset 300.
            iter_num = 32768 - seq_length;
            if (iter_num > 0)
            {
                _brickMaster?.SetChirpClear(seq_length, iter_num);
            }
        }

        /// <summary>
        /// Works like DoFlatwave with state 14. The result comes through the collector's chirp
        /// event, which resets both bricks to 0.
        /// </summary>
        protected void DoChirp(DoChirpMessage msg)
        {
            _bAutoRepeat = false;
            _autorepeatTimer?.Stop();

            _brickMaster?.SetMeasuringState(14);
            _brickSlave?.SetMeasuringState(0);

            _brickMaster?.SendButtonMessage(MainButtonCommands.BUTTON + " " + MainButtonCommands.MAIN_BUTTON_SHORT_PRESS.ToString());
        }

        





        /// <summary>
        /// The timer is disposed on the caller's thread. Collector disposal and brick teardown then
        /// run on a thread-pool task rather than the message loop. The continuation runs after that
        /// task, clears _isRunning and wakes the loop, so Start returns after draining whatever is
        /// still queued.
        /// </summary>
        public void Dispose()
        {
            DisposeTimer();

            Task.Run(delegate
            {
                DisposeDataCollector();
                FinishCommunication(null);
            }).ContinueWith(t =>
            {
                _isRunning = false;


                //set event for run-finish
                WakeUp();
            });
        }

        /// <summary>
        /// Handlers are removed before the collector is disposed, so nothing it raises while
        /// closing is re-raised by the engine.
        /// </summary>
        private void DisposeDataCollector()
        {
            UnsubscribeDataCollectorFromEvents();
            _dataCollector?.Dispose();
        }
    }
}
