/*
 * Turns each sorted block of 32 receiver vectors (4096 samples each) into A-scan, pair-diagnostic,
 * linear and matrix outputs for a 32-receiver master, building on JalbetorNeoDataReceiverBase.
 * Every Process override takes a shot index: negative indices -7..-1 are speed blocks,
 * non-negative ones are linear or matrix shots, and the A-scan overrides use the index to count
 * shots for averaging. Output buffers and accumulators are inherited fields shared across calls,
 * so a series of shots fills them step by step. The call for the closing shot raises the ready
 * event and then calls the matching Create...Array methods.
 */
using System;

namespace CommunicationShared
{
    public class JalbetorNeoDataReceiver8x4Master : JalbetorNeoDataReceiverBase
    {
        /// <summary>
        /// Geometry for 32 receivers: 32 full A-scan vectors, 28 linear pair vectors (7+6+...+1,
        /// each of 8 vectors paired with every later one) and a 32 by 32 matrix of vectors.
        /// </summary>
        protected override int _ascanFullVectorCount => 32;
        protected override int _linearVectorCount => 28;
        protected override int _matrixVectorCount => 32 * 32;

        /// <summary>
        /// Shot indices that complete a linear sequence (0..6) or a matrix sequence (0..31) and
        /// trigger the ready event.
        /// </summary>
        int _linearLastShotInd = 6;
        int _matrixLastShotInd = 31;

        protected int[] [] _sensorCheckReceivers =
        {
            new int[] {1, 2, 4, 5, 7,   17, 18, 20, 21, 23}, 
            new int[] {9, 10, 12, 13, 15,   25, 26, 28, 29, 31}, 
            new int[] {0, 2, 3, 5, 6,   16,18, 19, 21,22}, 
            new int[] {8, 10, 11, 13, 14, 24,26, 27, 29,30}, 
            new int[] {1, 3, 4, 6,      16,19, 20, 22}, 
            new int[] {9, 11, 12,14,    24,27, 28,30}
        };



        public JalbetorNeoDataReceiver8x4Master(JalbetorNeoDeviceState deviceState) : base(deviceState)
        {

        }
        /// <summary>
        /// Returns how many 4096-sample vectors a block carries. A processed speed block (negative
        /// index) carries -index, so -7 gives 7. A processed linear shot carries 7 - index, so 6
        /// gives 1. These counts match what ProcessSpeed and ProcessLinearProcessed copy, and every
        /// other block carries all 32.
        /// </summary>
        protected override int GetVectorCount(int type, int dataIndex)
        {
            int count = 32;
            if (type == (int)DataTypeEnum.LinearProcessed || type == (int)DataTypeEnum.MatrixProcessed)
            {
                if (dataIndex < 0)
                {
                    count = -dataIndex;
                }
            }
            if (type == (int)DataTypeEnum.LinearProcessed && dataIndex >= 0)
            {
                count = 7 - dataIndex;
            }
            return count;
        }
        /// <summary>
        /// Takes the whole 32-vector block as the full A-scan and the vector of receiver
        /// Single8x4ReceiverMaster (offset times 8192 bytes) as the single trace. It then either
        /// emits both at once or averages them over AscanAveraging shots.
        /// </summary>
        protected override void ProcessAscanSingle(int index)
        {
            short[] longData = new short[32 * 4096];
            short[] shortData = new short[4096];
            int vectorBlockByteLength = 4096 * 2;
            Buffer.BlockCopy(_sortedData, 0,
                             longData, 0, 32 * vectorBlockByteLength);
            Buffer.BlockCopy(_sortedData, _deviceState.Single8x4ReceiverMaster * vectorBlockByteLength,
                             shortData, 0, vectorBlockByteLength);
            if (_deviceState.AscanAveraging == 1)
            {
                OnAscanAnalysisFullDataReady(longData);
                OnAscanAnalysisDataReady(shortData);
            }
            else
            {
                for (int i = 0; i < 32 * 4096; i++)
                {
                    _accumulatedAscanFull[i] += longData[i];
                }
                for (int j = 0; j < 4096; j++)
                {
                    _accumulatedAscan[j] += shortData[j];
                }
                // index counts shots from 0, so with AscanAveraging 4 the sums of shots 0..3 are
                // divided by 4 at index 3. Both accumulators are then cleared for the next group.
                if (index >= _deviceState.AscanAveraging - 1)
                {
                    for (int i = 0; i < 32 * 4096; i++)
                    {
                        longData[i] = (short)(_accumulatedAscanFull[i] / _deviceState.AscanAveraging);
                    }
                    Array.Clear(_accumulatedAscanFull, 0, _accumulatedAscanFull.Length);
                    for (int i = 0; i < 4096; i++)
                    {
                        shortData[i] = (short)(_accumulatedAscan[i] / _deviceState.AscanAveraging);
                    }
                    Array.Clear(_accumulatedAscan, 0, _accumulatedAscan.Length);
                    OnAscanAnalysisFullDataReady(longData);
                    OnAscanAnalysisDataReady(shortData);
                }
            }
        }
        /// <summary>
        /// Uses the same averaging as ProcessAscanSingle, but the single trace comes from the
        /// quadro-converted block at Quadro8x4ReceiverMaster. The full A-scan stays the raw
        /// 32-vector block.
        /// </summary>
        protected override void ProcessAscanQuadro(int index)
        {
            short[] longData = new short[32 * 4096];
            short[] shortData = new short[4096];
            int vectorBlockByteLength = 4096 * 2;
            Buffer.BlockCopy(_sortedData, 0,
                             longData, 0, 32 * vectorBlockByteLength);
            short[] buff = DataHelper.ConvertSingleDataToQuadroData(_sortedData);
            Buffer.BlockCopy(buff, _deviceState.Quadro8x4ReceiverMaster * vectorBlockByteLength,
                             shortData, 0, vectorBlockByteLength);
            if (_deviceState.AscanAveraging == 1)
            {
                OnAscanAnalysisFullDataReady(longData);
                OnAscanAnalysisDataReady(shortData);
            }
            else
            {
                for (int i = 0; i < 32 * 4096; i++)
                {
                    _accumulatedAscanFull[i] += longData[i];
                }
                for (int j = 0; j < 4096; j++)
                {
                    _accumulatedAscan[j] += shortData[j];
                }
                if (index >= _deviceState.AscanAveraging - 1)
                {
                    for (int i = 0; i < 32 * 4096; i++)
                    {
                        longData[i] = (short)(_accumulatedAscanFull[i] / _deviceState.AscanAveraging);
                    }
                    Array.Clear(_accumulatedAscanFull, 0, _accumulatedAscanFull.Length);
                    for (int i = 0; i < 4096; i++)
                    {
                        shortData[i] = (short)(_accumulatedAscan[i] / _deviceState.AscanAveraging);
                    }
                    Array.Clear(_accumulatedAscan, 0, _accumulatedAscan.Length);
                    OnAscanAnalysisFullDataReady(longData);
                    OnAscanAnalysisDataReady(shortData);
                }
            }
        }
        /// <summary>
        /// Fills the first 4096 samples of _ascanDiagnosticData with the forward receiver's trace,
        /// averaged if requested. It raises no event, so the matching backward shot publishes the
        /// pair.
        /// </summary>
        protected override void ProcessAscanPairForward(int index)
        {
            short[] shortData = new short[4096];
            int vectorBlockByteLength = 4096 * 2;
            Buffer.BlockCopy(_sortedData, _deviceState.Pair8x4ReceiverForwardMaster * vectorBlockByteLength,
                             shortData, 0, vectorBlockByteLength);
            if (_deviceState.AscanAveraging == 1)
            {
                Buffer.BlockCopy(shortData, 0, _ascanDiagnosticData, 0, vectorBlockByteLength);
            }
            else
            {
                for (int i = 0; i < 4096; i++)
                {
                    _accumulatedAscan[i] += shortData[i];
                }
                if (index >= _deviceState.AscanAveraging - 1)
                {
                    for (int i = 0; i < 4096; i++)
                    {
                        shortData[i] = (short)(_accumulatedAscan[i] / _deviceState.AscanAveraging);
                    }
                    Array.Clear(_accumulatedAscan, 0, _accumulatedAscan.Length);

                    Buffer.BlockCopy(shortData, 0, _ascanDiagnosticData, 0, vectorBlockByteLength);

                }
            }
        }
        /// <summary>
        /// Writes the backward trace into the second half (byte offset 8192) of
        /// _ascanDiagnosticData. It then publishes the whole buffer and calls
        /// CreateAscanDiagnosticDataArray, so the forward half has to be written first.
        /// </summary>
        protected override void ProcessAscanPairBackward(int index)
        {
            short[] shortData = new short[4096];
            int vectorBlockByteLength = 4096 * 2;
            Buffer.BlockCopy(_sortedData, _deviceState.Pair8x4ReceiverBackwardMaster * vectorBlockByteLength,
                             shortData, 0, vectorBlockByteLength);
            if (_deviceState.AscanAveraging == 1)
            {
                Buffer.BlockCopy(shortData, 0, _ascanDiagnosticData, vectorBlockByteLength, vectorBlockByteLength);
                OnAscanDiagnosticDataReady(_ascanDiagnosticData);
                CreateAscanDiagnosticDataArray();
            }
            else
            {
                for (int i = 0; i < 4096; i++)
                {
                    _accumulatedAscan[i] += shortData[i];
                }
                if (index >= _deviceState.AscanAveraging - 1)
                {
                    for (int i = 0; i < 4096; i++)
                    {
                        shortData[i] = (short)(_accumulatedAscan[i] / _deviceState.AscanAveraging);
                    }
                    Array.Clear(_accumulatedAscan, 0, _accumulatedAscan.Length);

                    Buffer.BlockCopy(shortData, 0, _ascanDiagnosticData, vectorBlockByteLength, vectorBlockByteLength);
                    OnAscanDiagnosticDataReady(_ascanDiagnosticData);
                    CreateAscanDiagnosticDataArray();
                }
            }
        }
        #region Linear & Matrix

        /// <summary>
        /// Handles speed blocks, which arrive with indices -7..-1; any other index is ignored. -7
        /// starts a sector, so OnFirstSectorBlockReceived fires before that block is stored.
        /// </summary>
        protected void ProcessSpeed(int index, bool processed)
        {
            if (index < -7 || index > -1)
            {
                return;
            }
            if (index == -7)
            {
                OnFirstSectorBlockReceived();
            }
            // Shifts the index to 0..6 so the block fills row index of the triangular pair layout.
            index += 7;
            short[] data;
            int dataInd;
            int dataEnd;
            // Processed blocks already hold only the 7 - index needed vectors at the front, while
            // raw blocks are converted to quadro form and vectors index+1..7 are taken. Example:
            // -5 becomes 2, so raw copies vectors 3..7 and processed copies 0..4, five vectors
            // either way.
            if (processed == true)
            {
                data = _sortedData;
                dataInd = 0;
                dataEnd = 8 - index - 1;
            }
            else
            {
                data = DataHelper.ConvertSingleDataToQuadroData(_sortedData);
                dataInd = index + 1;
                dataEnd = 8;
            }
            // Row k of the triangle holds 7 - k vectors, so it starts after 7+6+...+(8-k) =
            // k(15-k)/2 slots. Row 2 starts at slot 13, and row 6 at slot 27, the last of 28
            // slots.
            int bufferIndex = index * (15 - index) / 2;
            for (int i = dataInd; i < dataEnd; i++)
            {
                // BlockCopy offsets are in bytes, hence the factor 2 for short samples.
                Buffer.BlockCopy(data, i * 4096 * 2,
                                 _speedSelectedData, bufferIndex * 4096 * 2, 4096 * 2);
                bufferIndex++;
            }
        }

        /// <summary>
        /// Negative indices are raw speed blocks. Indices 0..6 pair quadro vector index with every
        /// later one and store the result in the same triangular layout in _linearSelectedData.
        /// </summary>
        protected override void ProcessLinear(int index)
        {
            if (index < 0)
            {
                ProcessSpeed(index, false);
            }
            else
            {
                var data = DataHelper.ConvertSingleDataToQuadroData(_sortedData);
                int bufferIndex = index * (15 - index) / 2;
                for (int i = index + 1; i < 8; i++)
                {
                    Buffer.BlockCopy(data, i * 4096 * 2,
                                     _linearSelectedData, bufferIndex * 4096 * 2, 4096 * 2);
                    bufferIndex++;
                }
            }
            // Shot 6 closes the sequence: the speed and linear buffers are published together and
            // then recreated. Speed blocks therefore count only if they arrived before this shot.
            if (index == _linearLastShotInd)
            {
                OnLinearDataReady(_speedSelectedData, _linearSelectedData);
                CreateSpeedSelectedDataArray();
                CreateLinearSelectedDataArray();
            }
        }
        /// <summary>
        /// In the processed variant, the block is already reduced to its 7 - index pair vectors,
        /// stored from vector 0.
        /// </summary>
        protected override void ProcessLinearProcessed(int index)
        {
            if (index < 0)
            {
                ProcessSpeed(index, true);
            }
            else
            {
                int bufferIndex = index * (15 - index) / 2;
                for (int i = 0; i < 8 - index - 1; i++)
                {
                    Buffer.BlockCopy(_sortedData, i * 4096 * 2,
                                     _linearSelectedData, bufferIndex * 4096 * 2, 4096 * 2);
                    bufferIndex++;
                }
            }
            if (index == _linearLastShotInd)
            {
                OnLinearDataReady(_speedSelectedData, _linearSelectedData);
                CreateSpeedSelectedDataArray();
                CreateLinearSelectedDataArray();
            }
        }

        /// <summary>
        /// Speed blocks return early, so they never trigger the matrix event. Shots 0..31 each copy
        /// their full 32-vector row into _matrixFullData, and indices of 32 or more are dropped.
        /// </summary>
        protected override void ProcessMatrix(int index)
        {
            if (index < 0)
            {
                ProcessSpeed(index, false);
                return;
            }
            if (index >= _matrixVectorCount / 32)
            {
                return;
            }
            // One row is 32 vectors of 4096 shorts, or 262144 bytes, so row index lands at byte
            // offset index*262144.
            int count = 32 * 4096 * 2;
            Buffer.BlockCopy(_sortedData, 0,
                             _matrixFullData, index * count, count);
            // Array.Clear counts elements, not bytes. It zeroes the diagonal vector (row index,
            // column index); for index 2, the clear starts at element 66*4096.
            Array.Clear(_matrixFullData, (index * 32 + index) * 4096, 4096);
            // Shot 31 completes the matrix: it is published with the speed data, and then both
            // buffers are recreated.
            if (index == _matrixLastShotInd)
            {
                OnMatrixDataReady(_speedSelectedData, _matrixFullData);
                CreateSpeedSelectedDataArray();
                CreateMatrixFullDataArray();
            }
        }
        /// <summary>
        /// Works the same as ProcessMatrix, except that speed blocks arrive already processed.
        /// </summary>
        protected override void ProcessMatrixProcessed(int index)
        {
            if (index < 0)
            {
                ProcessSpeed(index, true);
                return;
            }
            if (index >= _matrixVectorCount / 32)
            {
                return;
            }
            int count = 32 * 4096 * 2;
            Buffer.BlockCopy(_sortedData, 0,
                             _matrixFullData, index * count, count);
            Array.Clear(_matrixFullData, (index * 32 + index) * 4096, 4096);

            if (index == _matrixLastShotInd)
            {
                OnMatrixDataReady(_speedSelectedData, _matrixFullData);
                CreateSpeedSelectedDataArray();
                CreateMatrixFullDataArray();
            }
        }
        #endregion
    }
}
