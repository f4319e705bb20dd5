/*
 * Turns the byte stream raised by PortData into framed packets, copies each packet's 16-bit
 * samples into _sortedData as rows of 4096 samples, and routes the packet by its header type.
 * A-scan, linear and matrix packets go to abstract Process methods that subclasses supply.
 * Sensor-check, flatwave and chirp packets are gathered here and handed out through events. Every
 * packet reuses the single _sortedData buffer, so a handler must finish with it or copy it before
 * the next packet is parsed. PortData has to be set before StartReceiving, and StopReceiving or
 * Dispose expects StartReceiving to have created Queue.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Newtonsoft.Json;
using CoreLibrary.RALNONO;
using PortClientShared;
using Android.Content;
using Android.OS;

namespace CommunicationShared
{
    public abstract class JalbetorNeoDataReceiverBase
    {
        /// <summary>
        /// Source of the TCP chunks; StartReceiving subscribes to its TcpDataReceived event, so it
        /// must be assigned first.
        /// </summary>
        public PortClient PortData;
        /// <summary>
        /// Values equal header byte 4. Codes 10 to 12 have no member: such a packet is still
        /// parsed, sorted and saved, under a numeric prefix, but no Process method runs for it.
        /// </summary>
        public enum DataTypeEnum
        {
            None = 0,
            AscanSingle = 1,
            AscanQuadro = 2,
            AscanPairForward = 3,
            AscanPairBackward = 4,
            Linear = 5,
            LinearProcessed = 6,
            Matrix = 7,
            MatrixProcessed = 8,
            SensorCheck = 9,
            Flatwave = 13,
            Chirp = 14,
        }
        /// <summary>
        /// Pairs the 16-byte header with the payload that follows it; GetCompletedData builds one
        /// per complete packet.
        /// </summary>
        protected class RawDataPacket
        {
            public byte[] Header;
            public byte[] Data;
            public RawDataPacket(byte[] header, byte[] data)
            {
                Header = header;
                Data = data;
            }
        }

        protected JalbetorNeoDeviceState _deviceState;
        protected float[] _accumulatedAscan;
        protected float[] _accumulatedAscanFull;
        protected short[] _ascanDiagnosticData;
        protected short[] _speedSelectedData;
        protected short[] _linearSelectedData;
        protected short[] _matrixFullData;

        /// <summary>
        /// Holds all sensor-check blocks side by side until the last one arrives; then it is handed
        /// to subscribers and replaced by a new array.
        /// </summary>
        protected short[] _sensorCheckData;
        /// <summary>
        /// Gathers the 32 chirp blocks, each 32 rows of 4096 samples, and is replaced after block
        /// 31 is raised.
        /// </summary>
        protected short[] _chirpFullData;

        /// <summary>
        /// These counts are read by the base constructor, so the overrides run before the subclass
        /// constructor body and must not rely on fields that body sets.
        /// </summary>
        protected abstract int _ascanFullVectorCount { get; }
        protected abstract int _linearVectorCount { get; }
        protected abstract int _matrixVectorCount { get; }
        protected abstract int GetVectorCount(int type, int dataIndex);

        ///Process
        protected abstract void ProcessAscanSingle(int index);
        protected abstract void ProcessAscanQuadro(int index);
        protected abstract void ProcessAscanPairForward(int index);
        protected abstract void ProcessAscanPairBackward(int index);
        protected abstract void ProcessLinear(int index);
        protected abstract void ProcessLinearProcessed(int index);
        protected abstract void ProcessMatrix(int index);
        protected abstract void ProcessMatrixProcessed(int index);

        public event Action<short[]> AscanAnalysisFullDataReadyEvent;
        public event Action<short[]> AscanAnalysisDataReadyEvent;
        public event Action<short[]> AscanDiagnosticDataReadyEvent;

        public event Action FirstSectorBlockReceivedEvent;

        public event Action<short[], short[]> LinearDataReadyEvent;
        public event Action<short[], short[]> MatrixDataReadyEvent;

        public event Action<short[]> SensorCheckDataReadyEvent;

        public event Action<short[]> FlatwaveDataReadyEvent;
        public event Action<short[]> ChirpDataReadyEvent;


        public event DelegateSaveRawData SaveRawDataEvent;
        public event DelegateSaveSortedData SaveSortedDataEvent;

        //OnEvents
        protected void OnAscanAnalysisFullDataReady(short[] data)
        {
            AscanAnalysisFullDataReadyEvent?.Invoke(data);
        }
        protected void OnAscanAnalysisDataReady(short[] data)
        {
            AscanAnalysisDataReadyEvent?.Invoke(data);
        }
        protected void OnAscanDiagnosticDataReady(short[] data)
        {
            AscanDiagnosticDataReadyEvent?.Invoke(data);
        }
        protected void OnFirstSectorBlockReceived()
        {
            FirstSectorBlockReceivedEvent?.Invoke();
        }
        protected void OnLinearDataReady(short[] speedData, short[] linearData)
        {
            LinearDataReadyEvent?.Invoke(speedData, linearData);
        }
        protected void OnMatrixDataReady(short[] speedData, short[] matrixData)
        {
            MatrixDataReadyEvent?.Invoke(speedData, matrixData);
        }

        protected void OnSensorCheckDataReady(short[] data)
        {
            SensorCheckDataReadyEvent?.Invoke(data);
        }
        protected void OnFlatwaveDataReady(short[] data)
        {
            FlatwaveDataReadyEvent?.Invoke(data);
        }
        protected void OnChirpDataReady(short[] data)
        {
            ChirpDataReadyEvent?.Invoke(data);
        }

        /// <summary>
        /// Runs for every parsed packet before any size check, so packets that OnNewDataBlock later
        /// drops are still offered for saving.
        /// </summary>
        protected virtual void OnSaveRawData(DataTypeEnum dataType, int dataIndex, byte[] header, byte[] data)
        {
            SaveRawDataEvent?.Invoke(GetFilePrefixForSaving(dataType), dataIndex, header, data);
        }
        /// <summary>
        /// Passes _sortedData itself; its contents are overwritten by the next packet, so a
        /// subscriber that keeps it must copy it.
        /// </summary>
        protected virtual void OnSaveSortedData(DataTypeEnum dataType, int dataIndex)
        {
            SaveSortedDataEvent?.Invoke((int)dataType, dataIndex, _sortedData);
        }

        /// <summary>
        /// Gives the enum member name, e.g. "Matrix"; a type code with no member, such as 10, gives
        /// "10".
        /// </summary>
        protected virtual string GetFilePrefixForSaving(DataTypeEnum dataType)
        {
            return dataType.ToString();
        }

        protected void CreateAccumulatedAscanArray()
        {
            _accumulatedAscan = new float[4096];
        }

        protected void CreateAccumulatedAscanFullArray()
        {
            // One 4096-float row per full A-scan vector; with a count of 32 that is 131072 floats.
            _accumulatedAscanFull = new float[_ascanFullVectorCount * 4096];
        }
        protected void CreateAscanDiagnosticDataArray()
        {
            _ascanDiagnosticData = new short[8192];
        }
        protected void CreateSpeedSelectedDataArray()
        {
            _speedSelectedData = new short[_linearVectorCount * 4096];
        }
        protected void CreateLinearSelectedDataArray()
        {
            _linearSelectedData = new short[_linearVectorCount * 4096];
        }
        protected void CreateMatrixFullDataArray()
        {
            _matrixFullData = new short[_matrixVectorCount * 4096];
        }

        /// <summary>
        /// Nine noise blocks and 32 pair blocks make the 41 sensor-check indices counted by
        /// _sensorCheckCount.
        /// </summary>
        protected int _noiseCheckCount = 9;
        protected int _pairCheckCount = 32;
        /// <summary>
        /// Sizes 9 × 32 + 32 × 32 = 1312 rows of 4096 samples (5,373,952 shorts). That is 41 blocks
        /// of 32 rows, exactly what indices 0 to 40 of ProcessSensorCheck fill. The pair part
        /// always uses 32 × 32 rows, whatever _pairCheckCount holds.
        /// </summary>
        protected void CreateSensorCheckDataArray()
        {
            int vectorForType = 0;
            vectorForType += _noiseCheckCount * 32;
            vectorForType += 32 * 32;
            _sensorCheckData = new short[vectorForType * 4096];
        }

        protected void CreateChirpFullDataArray()
        {
            // 32 blocks of 32 rows of 4096 samples, one block per chirp index 0 to 31.
            _chirpFullData = new short[32 * 32 * 4096];
        }

        /// <summary>
        /// Allocates every buffer once. After this, packet handling only allocates the fresh arrays
        /// that ProcessSensorCheck, ProcessChirp and ProcessFlatwave create.
        /// </summary>
        public JalbetorNeoDataReceiverBase(JalbetorNeoDeviceState deviceState)
        {
            _deviceState = deviceState;
            CreateSortedDataArray();
            CreateAccumulatedAscanArray();
            CreateAccumulatedAscanFullArray();
            CreateAscanDiagnosticDataArray();
            CreateSpeedSelectedDataArray();
            CreateLinearSelectedDataArray();
            CreateMatrixFullDataArray();

            CreateSensorCheckDataArray();
            CreateChirpFullDataArray();
        }
        /// <summary>
        /// Only detaches from PortData and empties the queue; the buffers stay allocated.
        /// </summary>
        public void Dispose()
        {
            StopReceiving();
        }

        protected short[] _sortedData;
        protected void CreateSortedDataArray()
        {
            // 32 rows × 4096 samples = 131072 shorts. Every packet lands here, and
            // GetCompletedData refuses any packet whose length × count exceeds this size.
            _sortedData = new short[32 * 4096];
        }

        /// <summary>
        /// Buffers bytes across TCP chunks until a whole packet is present; each StartReceiving
        /// creates a new one.
        /// </summary>
        protected CircularQueue<byte> Queue;
        public void StartReceiving()
        {
            // A fresh queue per start drops any partial packet left from an earlier session.
            Queue = new CircularQueue<byte>(4400000, 1);
            
            // Subscribed after the queue exists because the handler enqueues at once. Pair each
            // call with StopReceiving: a second subscription would queue every chunk twice.
            PortData.TcpDataReceived += PortData_TcpDataReceived;
        }

        public void StopReceiving()
        {
            PortData.TcpDataReceived -= PortData_TcpDataReceived;
            Queue.Clean();
        }
        /// <summary>
        /// A chunk may end mid-packet or hold several packets. The loop hands on each complete
        /// packet in turn and stops at the first one that is not yet complete.
        /// </summary>
        protected void PortData_TcpDataReceived(byte[] data)
        {
            Queue.Enqueue(data);
            while (true)
            {
                RawDataPacket tempPacket = GetCompletedData();
                if (tempPacket == null)
                {
                    break;
                }
                OnNewDataBlock(tempPacket.Header, tempPacket.Data);
            }
        }
        /// <summary>
        /// Scans for the 0xFAFAFAFA marker at the queue head, skipping 4 bytes at a time until it
        /// is found. It then checks the size fields and takes the header plus its payload. Returns
        /// null when too few bytes are queued for a header or for the payload.
        /// </summary>
        protected RawDataPacket GetCompletedData()
        {
            while (true)
            {
                // Header layout as read here and in ParseHeader: bytes 0–3 marker, byte 4 type,
                // byte 6 index, bytes 8–9 vector length and bytes 10–11 vector count, both Int16
                // in machine byte order.
                if (Queue.Read(0, 16, out byte[] header) == false)
                {
                    break;
                }
                uint requestInd = BitConverter.ToUInt32(header, 0);
                if (requestInd == 0xFAFAFAFAu)
                {
                    int _length = BitConverter.ToInt16(header, 8);
                    int _count = BitConverter.ToInt16(header, 10);
                    // Negative or oversized fields mean this marker is not a real header, so 4
                    // bytes are dropped and the scan goes on. E.g. 4096 × 32 = 131072 fits
                    // exactly; 4096 × 33 does not.
                    if (_length < 0 || _count < 0 || _length * _count > _sortedData.Length)
                    {
                        Queue.Dequeue(4);
                        continue;
                    }
                    // Two bytes per sample: 4096 × 32 × 2 = 262144 payload bytes.
                    int bufferLength = _length * _count * 2;

                    byte[] dataBuffer = Queue.Dequeue(16, bufferLength);
                    if (dataBuffer == null)
                    {
                        // Payload not complete yet: give up until more bytes arrive.
                        return null;
                    }
                    return new RawDataPacket(header, dataBuffer);
                }
                else
                {
                    // Resynchronises in 4-byte steps, so only markers a multiple of 4 bytes from
                    // the current head are found.
                    Queue.Dequeue(4);
                }
            }
            return null;

        }
        /// <summary>
        /// Order matters: raw save, size check, sort into _sortedData, sorted save, then dispatch.
        /// Every Process method reads the freshly sorted _sortedData.
        /// </summary>
        protected void OnNewDataBlock(byte[] header, byte[] buffer)
        {
            ParseHeader(header, out DataTypeEnum dataType, out int dataIndex, out int vectorLength, out int vectorCount);
            OnSaveRawData(dataType, dataIndex, header, buffer);
            // These packets arrive already in row order and are copied vector by vector; every
            // other type goes through DataHelper.SortRawData. MatrixProcessed qualifies only with
            // a negative index, e.g. header byte 0xFF read as -1.
            bool bLinMatSorted = (dataType == DataTypeEnum.LinearProcessed) ||
                                 (dataType == DataTypeEnum.MatrixProcessed && dataIndex < 0);
            // Only the pre-sorted path is bounded per row here. More than 4096 samples per vector
            // would run into the next row, and more than 32 vectors would run past the buffer.
            // Such a packet is saved raw but neither sorted nor dispatched.
            if (bLinMatSorted && (vectorLength > 4096 || vectorCount > _sortedData.Length / 4096))
            {
                return;
            }
            SetSortedData(buffer, bLinMatSorted, vectorCount, vectorLength);
            OnSaveSortedData(dataType, dataIndex);
            switch (dataType)
            {
                case (DataTypeEnum.AscanSingle):
                    ProcessAscanSingle(dataIndex);
                    break;
                case (DataTypeEnum.AscanQuadro):
                    ProcessAscanQuadro(dataIndex);
                    break;
                case (DataTypeEnum.AscanPairForward):
                    ProcessAscanPairForward(dataIndex);
                    break;
                case (DataTypeEnum.AscanPairBackward):
                    ProcessAscanPairBackward(dataIndex);
                    break;
                case (DataTypeEnum.Linear):
                    ProcessLinear(dataIndex);
                    break;
                case (DataTypeEnum.LinearProcessed):
                    ProcessLinearProcessed(dataIndex);
                    break;
                case (DataTypeEnum.Matrix):
                    ProcessMatrix(dataIndex);
                    break;
                case (DataTypeEnum.MatrixProcessed):
                    ProcessMatrixProcessed(dataIndex);
                    break;
                case (DataTypeEnum.SensorCheck):
                    ProcessSensorCheck(dataIndex);
                    break;
                case (DataTypeEnum.Flatwave):
                    ProcessFlatwave(dataIndex);
                    break;
                case (DataTypeEnum.Chirp):
                    ProcessChirp(dataIndex);
                    break;
                case (DataTypeEnum.None):
                    break;
            }
        }

        /// <summary>
        /// 9 + 32 = 41 by default, so indices 0 to 40 are accepted.
        /// </summary>
        protected int _sensorCheckCount => _noiseCheckCount + _pairCheckCount;
        /// <summary>
        /// Each valid index copies the 32 sorted rows into its own slot of _sensorCheckData. Index
        /// 0 also raises FirstSectorBlockReceivedEvent. The last index hands the whole array out
        /// and allocates a new one, so subscribers keep the old array. Slots whose packets never
        /// came stay zero, since the event fires on the last index alone.
        /// </summary>
        protected void ProcessSensorCheck(int index)
        {
            if (index < 0 || index >= _sensorCheckCount)
            {
                return;
            }
            if (index == 0)
            {
                OnFirstSectorBlockReceived();
            }
            if (index < _noiseCheckCount)
            {
                // Both branches copy the same 32 rows. The count is in bytes, 32 × 4096 × 2 =
                // 262144, and index × count is a byte offset. Index 9 therefore starts at row 288,
                // the first row after the nine noise blocks.
                int count = 32 * 4096 * 2;
                Buffer.BlockCopy(_sortedData, 0,
                                 _sensorCheckData, index * count, count);
            }
            else
            {
                int count = 32 * 4096 * 2;
                Buffer.BlockCopy(_sortedData, 0,
                                 _sensorCheckData, index * count, count);
            }
            if (index == _sensorCheckCount - 1)
            {
                OnSensorCheckDataReady(_sensorCheckData);
                CreateSensorCheckDataArray();
            }
        }
        /// <summary>
        /// Only block 0 is used. Its first 131072 samples go into a new array each time, so
        /// subscribers own what they receive.
        /// </summary>
        protected void ProcessFlatwave(int index)
        {
            if (index != 0)
            {
                return;
            }
            var length = 32 * 4096;
            var flatWaveConfig = new short[length];
            for (int i = 0; i < length; i++)
            {
                flatWaveConfig[i] = _sortedData[i];
            }
            OnFlatwaveDataReady(flatWaveConfig);

        }

        /// <summary>
        /// Same scheme as ProcessSensorCheck with 32 blocks: index 0 signals the first block, and
        /// index 31 raises the full array and swaps in a new one.
        /// </summary>
        protected void ProcessChirp(int index)
        {
            if (index < 0 || index >= 32)
            {
                return;
            }
            if (index == 0)
            {
                OnFirstSectorBlockReceived();
            }
            var count = 32 * 4096 * 2;
            Buffer.BlockCopy(_sortedData, 0,
                             _chirpFullData, index * count, count);
            if (index == 31)
            {
                OnChirpDataReady(_chirpFullData);
                CreateChirpFullDataArray();

            }
        }

        #region Parse header and data
        /// <summary>
        /// The defaults (None, int.MinValue, 0, 0) remain when the marker is absent;
        /// GetCompletedData only passes headers that carry it.
        /// </summary>
        private void ParseHeader(byte[] header, out DataTypeEnum dataType, out int dataIndex, out int vectorLength, out int vectorCount)
        {
            dataType = DataTypeEnum.None;
            dataIndex = int.MinValue;
            vectorLength = 0;
            vectorCount = 0;
            uint requestInd = BitConverter.ToUInt32(header, 0);
            if (requestInd == 0xFAFAFAFAu)
            {
                int dataTypeInt = header[4];
                dataType = (DataTypeEnum)dataTypeInt;
                // Sensor-check indices are read unsigned (0 to 255). Other types read the byte as
                // signed (-128 to 127), e.g. 0xFF gives -1.
                if (dataType == DataTypeEnum.SensorCheck)
                {
                    dataIndex = header[6];
                }
                else
                {
                    dataIndex = (sbyte)header[6];
                }
                vectorLength = BitConverter.ToInt16(header, 8);
                vectorCount = BitConverter.ToInt16(header, 10);
            }
        }
        /// <summary>
        /// Fills _sortedData rows of 4096 samples from the payload. In the pre-sorted case each
        /// vector goes to the start of its own row. E.g. length 1000 and count 4 fill samples 0–999
        /// of rows 0–3, and the rest of each row keeps whatever an earlier packet left there.
        /// </summary>
        protected unsafe void SetSortedData(byte[] buffer, bool bSorted, int vectorCount, int vectorLength)
        {
            if (bSorted)
            {
                // data is already sorted, no need to call SortRawData
                int vectorBlockSizeInBytes = vectorLength * 2; ///2 - number of bytes per sample
                int indexInBuffer = 0;
                int indexInSortedData = 0;
                for (int i = 0; i < vectorCount; i++)
                {
                    Buffer.BlockCopy(buffer, indexInBuffer, _sortedData, indexInSortedData, vectorBlockSizeInBytes);
                    indexInBuffer += vectorBlockSizeInBytes;
                    // The destination always advances a full row (8192 bytes), whatever
                    // vectorLength is.
                    indexInSortedData += 4096 * 2;
                }
            }
            else
            {
                // Number of 32-sample groups: bytes / 2 bytes per sample / 32, e.g. 262144 bytes →
                // 4096 groups.
                int blocksCountInBuffer = buffer.Length / 32 / 2;
                // fixed pins the array so the pointer stays valid while SortRawData runs.
                fixed (byte* pBuff = buffer)
                {
                    short* pBuffShort = (short*)pBuff;
                    DataHelper.SortRawData(pBuffShort, blocksCountInBuffer, ref _sortedData);
                }
            }
        }
        #endregion
    }
}
