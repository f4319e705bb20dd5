/*
 * Collects data blocks from a master and a slave source and raises one ready event per completed
 * block. Each data kind has setters that store their array under _locker and then call a matching
 * On handler. When WaitForSlave is set, that handler waits until both sides are present, sums them
 * with Merge and clears the stored pair; otherwise it forwards the master array alone. Linear and
 * matrix data carry speed and raw arrays as one unit. Those deliveries, like sensor check and
 * chirp data, clear _collecting, so the next StartCollecting raises the first-block event again.
 */
using System;
using System.Linq;

namespace CommunicationShared
{
    public class JalbetorNeoDataCollector : IDisposable
    {
        /// <summary>
        /// Held by Clear, every setter that stores an array, every On handler and StartCollecting,
        /// so a pair is never read while half written.
        /// </summary>
        protected object _locker = new object();

        /// <summary>
        /// Read again on each handler call, so changing it between a master and a slave arrival
        /// changes which branch runs. While it is false, slave arrays are stored but only Clear
        /// removes them.
        /// </summary>
        public bool WaitForSlave;

        /// <summary>
        /// Each master/slave field holds the latest undelivered array from that side. Setting one
        /// again before its partner arrives replaces the earlier array, so only the newest pair is
        /// merged.
        /// </summary>
        protected short[] _ascanAnalysisFullDataMaster;
        protected short[] _ascanAnalysisFullDataSlave;

        protected short[] _ascanAnalysisDataMaster;
        protected short[] _ascanAnalysisDataSlave;

        protected short[] _ascanDiagnosticDataMaster;
        protected short[] _ascanDiagnosticDataSlave;

        protected short[] _linearSpeedDataMaster;
        protected short[] _linearRawDataMaster;
        protected short[] _linearSpeedDataSlave;
        protected short[] _linearRawDataSlave;

        protected short[] _matrixSpeedDataMaster;
        protected short[] _matrixRawDataMaster;
        protected short[] _matrixSpeedDataSlave;
        protected short[] _matrixRawDataSlave;

        /// <summary>
        /// True from a StartCollecting call until a linear, matrix, sensor check or chirp delivery,
        /// or Clear, sets it back to false.
        /// </summary>
        protected bool _collecting;

        //Clear storage
        public void Clear()
        {
            // Dropping half-received pairs stops a later block from merging with a stale partner.
            // Resetting _collecting lets the next StartCollecting raise
            // FirstSectorBlockReceivedEvent.
            lock (_locker)
            {
                _ascanAnalysisFullDataMaster = null;
                _ascanAnalysisFullDataSlave = null;

                _ascanAnalysisDataMaster = null;
                _ascanAnalysisDataSlave = null;

                _ascanDiagnosticDataMaster = null;
                _ascanDiagnosticDataSlave = null;

                _linearSpeedDataMaster = null;
                _linearRawDataMaster = null;
                _linearSpeedDataSlave = null;
                _linearRawDataSlave = null;

                _matrixSpeedDataMaster = null;
                _matrixRawDataMaster = null;
                _matrixSpeedDataSlave = null;
                _matrixRawDataSlave = null;

                _collecting = false;
            }
        }

        /// <summary>
        /// Adds the arrays element by element into a new array as long as the shorter one, leaving
        /// both inputs unchanged. For example, [100, 200, 300] and [10, 20] give [110, 220]. The
        /// cast to short wraps on overflow, so 30000 + 10000 becomes -25536. The handlers only call
        /// it with two non-null arrays.
        /// </summary>
        protected short[] Merge(short[] data1, short[] data2)
        {
            int count = Math.Min(data1.Length, data2.Length);
            short[] res = new short[count];

            for (int i = 0; i < count; i++)
                res[i] = (short)(data1[i] + data2[i]);

            return res;
        }

        //Ascan analysis full data
        public event Action<short[]> AscanAnalysisFullDataReadyEvent;

        /// <summary>
        /// The array is stored by reference under the lock, and the handler runs after the lock is
        /// released. The handler takes the lock again to decide whether a block is complete.
        /// </summary>
        public void SetAscanAnalysisFullDataMaster(short[] data)
        {
            lock (_locker)
            {
                _ascanAnalysisFullDataMaster = data;
            }
            OnAscanAnalysisFullData();
        }

        /// <summary>
        /// Same as the master setter. With WaitForSlave false, this array stays stored and is never
        /// delivered.
        /// </summary>
        public void SetAscanAnalysisFullDataSlave(short[] data)
        {
            lock (_locker)
            {
                _ascanAnalysisFullDataSlave = data;
            }
            OnAscanAnalysisFullData();
        }

        /// <summary>
        /// Either builds a merged result from both sides or takes the master array alone, clears
        /// what it used, and raises the event only if something was produced.
        /// </summary>
        protected void OnAscanAnalysisFullData()
        {
            short[] res = null;

            lock (_locker)
            {
                // In slave mode, a lone master or slave array waits. The event fires on whichever
                // setter call completes the pair, master or slave.
                if (WaitForSlave)
                {
                    if (_ascanAnalysisFullDataMaster != null && _ascanAnalysisFullDataSlave != null)
                    {
                        res = Merge(_ascanAnalysisFullDataMaster, _ascanAnalysisFullDataSlave);
                        // Clearing both sides after merging means each pair is delivered once. A
                        // later single arrival then waits for a new partner instead of reusing
                        // this one.
                        _ascanAnalysisFullDataMaster = null;
                        _ascanAnalysisFullDataSlave = null;
                    }
                }
                else
                {
                    if (_ascanAnalysisFullDataMaster != null)
                    {
                        // Hands subscribers the same array instance the caller passed in, not a
                        // copy.
                        res = _ascanAnalysisFullDataMaster;
                        _ascanAnalysisFullDataMaster = null;
                    }
                }
            }

            // Raised after the lock is released, so slow subscribers do not block setters running
            // on other threads.
            if (res != null)
                AscanAnalysisFullDataReadyEvent?.Invoke(res);
        }

        //Ascan analysis data
        public event Action<short[]> AscanAnalysisDataReadyEvent;

        public void SetAscanAnalysisDataMaster(short[] data)
        {
            lock (_locker)
            {
                _ascanAnalysisDataMaster = data;
            }
            OnAscanAnalysisData();
        }

        public void SetAscanAnalysisDataSlave(short[] data)
        {
            lock (_locker)
            {
                _ascanAnalysisDataSlave = data;
            }
            OnAscanAnalysisData();
        }

        /// <summary>
        /// Same pairing rules as the full-data handler, applied to the ascan analysis fields.
        /// </summary>
        protected void OnAscanAnalysisData()
        {
            short[] res = null;

            lock (_locker)
            {
                if (WaitForSlave)
                {
                    if (_ascanAnalysisDataMaster != null && _ascanAnalysisDataSlave != null)
                    {
                        res = Merge(_ascanAnalysisDataMaster, _ascanAnalysisDataSlave);
                        _ascanAnalysisDataMaster = null;
                        _ascanAnalysisDataSlave = null;
                    }
                }
                else
                {
                    if (_ascanAnalysisDataMaster != null)
                    {
                        res = _ascanAnalysisDataMaster;
                        _ascanAnalysisDataMaster = null;
                    }
                }
            }

            if (res != null)
                AscanAnalysisDataReadyEvent?.Invoke(res);
        }

        //Ascan diagnostic data
        public event Action<short[]> AscanDiagnosticDataReadyEvent;

        public void SetAscanDiagnosticDataMaster(short[] data)
        {
            lock (_locker)
            {
                _ascanDiagnosticDataMaster = data;
            }
            OnAscanDiagnosticData();
        }

        public void SetAscanDiagnosticDataSlave(short[] data)
        {
            lock (_locker)
            {
                _ascanDiagnosticDataSlave = data;
            }
            OnAscanDiagnosticData();
        }

        /// <summary>
        /// Same pairing rules as the full-data handler, applied to the ascan diagnostic fields.
        /// </summary>
        protected void OnAscanDiagnosticData()
        {
            short[] res = null;

            lock (_locker)
            {
                if (WaitForSlave)
                {
                    if (_ascanDiagnosticDataMaster != null && _ascanDiagnosticDataSlave != null)
                    {
                        res = Merge(_ascanDiagnosticDataMaster, _ascanDiagnosticDataSlave);
                        _ascanDiagnosticDataMaster = null;
                        _ascanDiagnosticDataSlave = null;
                    }
                }
                else
                {
                    if (_ascanDiagnosticDataMaster != null)
                    {
                        res = _ascanDiagnosticDataMaster;
                        _ascanDiagnosticDataMaster = null;
                    }
                }
            }

            if (res != null)
                AscanDiagnosticDataReadyEvent?.Invoke(res);
        }

        //Linear data
        public event Action<short[], short[]> LinearDataReadyEvent;

        /// <summary>
        /// Speed and raw arrays are stored together under one lock, so the handler never sees one
        /// side's speed with another call's raw data.
        /// </summary>
        public void SetLinearDataMaster(short[] speedData, short[] rawData)
        {
            lock (_locker)
            {
                _linearSpeedDataMaster = speedData;
                _linearRawDataMaster = rawData;
            }
            OnLinearData();
        }

        public void SetLinearDataSlave(short[] speedData, short[] rawData)
        {
            lock (_locker)
            {
                _linearSpeedDataSlave = speedData;
                _linearRawDataSlave = rawData;
            }
            OnLinearData();
        }

        /// <summary>
        /// Linear blocks need both speed and raw arrays from every required side before delivery.
        /// Completion also ends the current collection.
        /// </summary>
        protected void OnLinearData()
        {
            short[] speedData = null;
            short[] rawData = null;

            lock (_locker)
            {
                if (WaitForSlave)
                {
                    // All four arrays must be present. A slave that has sent speed and raw while
                    // the master has sent only speed still waits.
                    if (_linearSpeedDataMaster != null && _linearRawDataMaster != null && _linearSpeedDataSlave != null && _linearRawDataSlave != null)
                    {
                        speedData = Merge(_linearSpeedDataMaster, _linearSpeedDataSlave);
                        rawData = Merge(_linearRawDataMaster, _linearRawDataSlave);
                        _linearSpeedDataMaster = null;
                        _linearRawDataMaster = null;
                        _linearSpeedDataSlave = null;
                        _linearRawDataSlave = null;
                        // Resetting here re-arms StartCollecting, so the next sector block raises
                        // FirstSectorBlockReceivedEvent again.
                        _collecting = false;
                    }
                }
                else
                {
                    if (_linearSpeedDataMaster != null && _linearRawDataMaster != null)
                    {
                        speedData = _linearSpeedDataMaster;
                        rawData = _linearRawDataMaster;
                        _linearSpeedDataMaster = null;
                        _linearRawDataMaster = null;
                        _collecting = false;
                    }
                }
            }

            // Both arrays are either set together or left null, so this is true exactly when a
            // block was taken above.
            if (speedData != null && rawData != null)
                LinearDataReadyEvent?.Invoke(speedData, rawData);
        }

        //Matrix data
        public event Action<short[], short[]> MatrixDataReadyEvent;

        public void SetMatrixDataMaster(short[] speedData, short[] rawData)
        {
            lock (_locker)
            {
                _matrixSpeedDataMaster = speedData;
                _matrixRawDataMaster = rawData;
            }
            OnMatrixData();
        }

        public void SetMatrixDataSlave(short[] speedData, short[] rawData)
        {
            lock (_locker)
            {
                _matrixSpeedDataSlave = speedData;
                _matrixRawDataSlave = rawData;
            }
            OnMatrixData();
        }

        /// <summary>
        /// Works like OnLinearData, on the matrix fields: four arrays in slave mode, two otherwise.
        /// A delivery also clears _collecting.
        /// </summary>
        protected void OnMatrixData()
        {
            short[] speedData = null;
            short[] rawData = null;

            lock (_locker)
            {
                if (WaitForSlave)
                {
                    if (_matrixSpeedDataMaster != null && _matrixRawDataMaster != null && _matrixSpeedDataSlave != null && _matrixRawDataSlave != null)
                    {
                        speedData = Merge(_matrixSpeedDataMaster, _matrixSpeedDataSlave);
                        rawData = Merge(_matrixRawDataMaster, _matrixRawDataSlave);
                        _matrixSpeedDataMaster = null;
                        _matrixRawDataMaster = null;
                        _matrixSpeedDataSlave = null;
                        _matrixRawDataSlave = null;
                        _collecting = false;
                    }
                }
                else
                {
                    if (_matrixSpeedDataMaster != null && _matrixRawDataMaster != null)
                    {
                        speedData = _matrixSpeedDataMaster;
                        rawData = _matrixRawDataMaster;
                        _matrixSpeedDataMaster = null;
                        _matrixRawDataMaster = null;
                        _collecting = false;
                    }
                }
            }

            if (speedData != null && rawData != null)
                MatrixDataReadyEvent?.Invoke(speedData, rawData);
        }

        //Sensor check data
        public event Action<short[]> SensorCheckDataReadyEvent;

        /// <summary>
        /// Ends collection even when data is null; only the event is skipped for null. This write
        /// does not take _locker.
        /// </summary>
        public void SetSensorCheckData(short[] data)
        {
            _collecting = false;

            if (data != null)
                SensorCheckDataReadyEvent?.Invoke(data);
        }

        //Flat wave data
        public event Action<short[]> FlatwaveDataReadyEvent;

        /// <summary>
        /// Passed straight to subscribers with no pairing. Unlike sensor check and chirp data, it
        /// leaves _collecting unchanged.
        /// </summary>
        public void SetFlatwaveData(short[] data)
        {
            if (data != null)
                FlatwaveDataReadyEvent?.Invoke(data);
        }

        //Chirp data
        public event Action<short[]> ChirpDataReadyEvent;

        /// <summary>
        /// Behaves like SetSensorCheckData: clears _collecting unconditionally, then forwards
        /// non-null data.
        /// </summary>
        public void SetChirpData(short[] data)
        {
            _collecting = false;

            if (data != null)
                ChirpDataReadyEvent?.Invoke(data);
        }

        //First sector block received event
        public event Action FirstSectorBlockReceivedEvent;

        /// <summary>
        /// The check and the set happen under one lock, so among concurrent or repeated calls only
        /// the one that changes _collecting from false to true raises the event. Further calls do
        /// nothing until a delivery or Clear resets the flag.
        /// </summary>
        public void StartCollecting()
        {
            bool first = false;

            lock (_locker)
            {
                if (!_collecting)
                {
                    _collecting = true;
                    first = true;
                }
            }

            // Raised outside the lock, like the ready events.
            if (first)
                FirstSectorBlockReceivedEvent?.Invoke();
        }

        #region IDisposable Support
        /// <summary>
        /// Releases nothing and does not detach event subscribers.
        /// </summary>
        public void Dispose()
        {
        }
        #endregion
    }
}
