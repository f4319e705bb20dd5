/*
 * Places the slave unit's blocks into buffers laid out like the master's. It writes only the odd
 * 8-vector groups of each 64-vector A-scan picture or matrix slice, plus the speed and linear
 * slots that the master's triangular placement skips. GetVectorCount tells the base class how many
 * 4096-sample vectors each block holds, and each Process method copies that many from _sortedData.
 * Negative block indices are sound-speed blocks: the linear and matrix handlers pass them to
 * ProcessSpeed before placing their own shots. A-scan handlers either emit each block or sum
 * blocks into accumulators and emit the average, while linear and matrix handlers emit only on
 * their last shot index.
 */
using System;
using System.Diagnostics;

namespace CommunicationShared
{
    /// <summary>
    /// Handles the slave unit's half of a 16x4 acquisition. Its data fills the odd 8-vector groups
    /// and the speed/linear slots left open by the master.
    /// </summary>
    public class JalbetorNeoDataReceiver16x4Slave : JalbetorNeoDataReceiverBase
    {
        protected override int _ascanFullVectorCount
        {
            get
            {
                return 64;
            }
        }

        protected override int _linearVectorCount
        {
            get
            {
                return 120;
            }
        }

        protected override int _matrixVectorCount
        {
            get
            {
                return 4096;
            }
        }

        /// <summary>
        /// Shot 14 is the last linear block. With relative index 6 it writes a single vector at
        /// 119, the final slot of the 120-vector layout.
        /// </summary>
        private int _linearLastShotInd = 14;
        /// <summary>
        /// 64 shots of 64 vectors each fill the 4096 vectors of _matrixVectorCount, so shot 63
        /// completes the matrix.
        /// </summary>
        private int _matrixLastShotInd = 63;

        public JalbetorNeoDataReceiver16x4Slave(JalbetorNeoDeviceState deviceState) : base(deviceState) { }

        protected override string GetFilePrefixForSaving(DataTypeEnum dataType)
        {
            return dataType.ToString() + "_slave";
        }

        /// <summary>
        /// Speed blocks below -7 hold 8 vectors, and -7..-1 hold -dataIndex. For type 6, blocks
        /// 0..7 hold 8 vectors and later ones 15-dataIndex. Example: block 8 gives 7 and block 14
        /// gives 1.
        /// </summary>
        protected override int GetVectorCount(int type, int dataIndex)
        {
            // Types other than 6 and 8, and type 8 with a non-negative index, use four groups of 8
            // vectors, which is what the A-scan and matrix handlers copy.
            int vectorCount = 32;

            if (type == 6 || type == 8)
            {
                if (dataIndex < 0)
                {
                    // Example: -15 gives 8, -7 gives 7 and -1 gives 1. This matches the 8 vectors
                    // ProcessSpeed copies for shifted indices 0..7 and the 7-k it copies for k =
                    // shifted index - 8.
                    vectorCount = (dataIndex < -7) ? 8 : -dataIndex;
                }
            }

            if (type == 6 && dataIndex >= 0)
            {
                // Blocks 0..7 match the 8 quadro vectors ProcessLinear copies, and block 14 gives
                // the single vector the last shot writes.
                vectorCount = (dataIndex < 8) ? 8 : 15 - dataIndex;
            }
                
            return vectorCount;
        }

        protected override void ProcessAscanSingle(int index)
        {
            int selectedElement = _deviceState.Single16x4ReceiverSlave;
            // The selection indexes the slave's own 32 vectors. Outside 0..31 the single trace
            // stays all zero and adds nothing to the accumulator.
            bool hasSelectedElement = (0 <= selectedElement && selectedElement < 32);

            // Only the odd groups are written, so the even groups of the slave's full picture stay
            // zero both when emitted and when accumulated.
            short[] tempAscanFullData = new short[_ascanFullVectorCount * 4096];
            short[] tempAscanData = new short[4096];

            int vectorSize = 8192; // bytes per vector
            int toCopyToAscanFullSize = 8 * vectorSize;
            for (int i = 0; i < 4; i++)
            {
                // Odd groups 1, 3, 5 and 7, at byte offsets 65536, 196608, 327680 and 458752.
                Buffer.BlockCopy(_sortedData, i * toCopyToAscanFullSize, tempAscanFullData, (i * 2 + 1) * toCopyToAscanFullSize, toCopyToAscanFullSize);
            }

            if (hasSelectedElement)
            {
                Buffer.BlockCopy(_sortedData, selectedElement * vectorSize, tempAscanData, 0, vectorSize);
            }

            // With averaging 1 nothing is accumulated and every block is emitted as is. Any other
            // value sums blocks until the threshold below.
            if (_deviceState.AscanAveraging == 1)
            {
                OnAscanAnalysisFullDataReady(tempAscanFullData);
                OnAscanAnalysisDataReady(tempAscanData);
            }
            else
            {
                // accumulate
                for (int i = 0; i < _ascanFullVectorCount * 4096; i++)
                {
                    _accumulatedAscanFull[i] += tempAscanFullData[i];
                }

                if (hasSelectedElement)
                {
                    for (int i = 0; i < 4096; i++)
                    {
                        _accumulatedAscan[i] += tempAscanData[i];
                    }
                }

                // overflow
                if (index >= _deviceState.AscanAveraging - 1)
                {
                    // Once index reaches AscanAveraging-1 each sum is divided and cast to short,
                    // dropping any fraction. Example: averaging 4 emits at index 3 with the sum of
                    // blocks 0..3 divided by 4.
                    for (int i = 0; i < _ascanFullVectorCount * 4096; i++)
                    {
                        tempAscanFullData[i] = (short)(_accumulatedAscanFull[i] / _deviceState.AscanAveraging);
                    }
                    // Clearing right after the divide starts the next averaging cycle from zero.
                    Array.Clear(_accumulatedAscanFull, 0, _accumulatedAscanFull.Length);
                    
                    for (int i = 0; i < 4096; i++)
                    {
                        tempAscanData[i] = (short)(_accumulatedAscan[i] / _deviceState.AscanAveraging);
                    }
                    Array.Clear(_accumulatedAscan, 0, _accumulatedAscan.Length);

                    OnAscanAnalysisFullDataReady(tempAscanFullData);
                    OnAscanAnalysisDataReady(tempAscanData);
                }
            }
        }

        protected override void ProcessAscanQuadro(int index)
        {
            int selectedElement = _deviceState.Quadro16x4ReceiverSlave; //0-7
            // The quadro selection indexes the output of ConvertSingleDataToQuadroData, so only
            // 0..7 are used.
            bool hasSelectedElement = (0 <= selectedElement && selectedElement < 8);

            short[] tempAscanFullData = new short[_ascanFullVectorCount * 4096];
            short[] tempAscanData = new short[4096];

            int vectorSize = 8192; // bytes per vector
            int toCopyToAscanFullSize = 8 * vectorSize;
            for (int i = 0; i < 4; i++)
            {
                Buffer.BlockCopy(_sortedData, i * toCopyToAscanFullSize, tempAscanFullData, (i * 2 + 1) * toCopyToAscanFullSize, toCopyToAscanFullSize);
            }

            if (hasSelectedElement)
            {
                // The conversion runs only for a valid selection, and the byte offset
                // selectedElement*8192 picks one 4096-sample quadro vector.
                Buffer.BlockCopy(DataHelper.ConvertSingleDataToQuadroData(_sortedData), selectedElement * vectorSize, tempAscanData, 0, vectorSize);
            }

            if (_deviceState.AscanAveraging == 1)
            {
                OnAscanAnalysisFullDataReady(tempAscanFullData);
                OnAscanAnalysisDataReady(tempAscanData);
            }
            else
            {
                // accumulate
                for (int i = 0; i < _ascanFullVectorCount * 4096; i++)
                {
                    _accumulatedAscanFull[i] += tempAscanFullData[i];
                }

                if (hasSelectedElement)
                {
                    for (int i = 0; i < 4096; i++)
                    {
                        _accumulatedAscan[i] += tempAscanData[i];
                    }
                }

                // overflow
                if (index >= _deviceState.AscanAveraging - 1)
                {
                    for (int i = 0; i < _ascanFullVectorCount * 4096; i++)
                    {
                        tempAscanFullData[i] = (short)(_accumulatedAscanFull[i] / _deviceState.AscanAveraging);
                    }
                    Array.Clear(_accumulatedAscanFull, 0, _accumulatedAscanFull.Length);

                    for (int i = 0; i < 4096; i++)
                    {
                        tempAscanData[i] = (short)(_accumulatedAscan[i] / _deviceState.AscanAveraging);
                    }
                    Array.Clear(_accumulatedAscan, 0, _accumulatedAscan.Length);

                    OnAscanAnalysisFullDataReady(tempAscanFullData);
                    OnAscanAnalysisDataReady(tempAscanData);
                }
            }
        }

        /// <summary>
        /// Writes the forward half of the slave's diagnostic pair. The backward block emits it.
        /// </summary>
        protected override void ProcessAscanPairForward(int index)
        {
            int selectedElement = _deviceState.Pair16x4ReceiverForwardSlave;
            bool hasSelectedElement = (0 <= selectedElement && selectedElement < 32);

            short[] tempAscanData = new short[4096];

            if (hasSelectedElement)
            {
                int vectorSize = 8192;
                Buffer.BlockCopy(_sortedData, selectedElement * vectorSize, tempAscanData, 0, vectorSize);
            }

            if (_deviceState.AscanAveraging == 1)
            {
                // Bytes 0..8191 hold the forward trace. With averaging 1 each forward block
                // overwrites them, so the latest forward block before a backward block is the one
                // emitted.
                Buffer.BlockCopy(tempAscanData, 0, _ascanDiagnosticData, 0, 8192);
            }
            else
            {
                // Forward and backward both sum into _accumulatedAscan. Their totals stay apart
                // only if the forward cycle reaches its threshold and clears the accumulator
                // before backward blocks start summing.
                if (hasSelectedElement)
                {
                    for (int i = 0; i < 4096; i++)
                    {
                        _accumulatedAscan[i] += tempAscanData[i];
                    }
                }

                // overflow
                if (index >= _deviceState.AscanAveraging - 1)
                {
                    for (int i = 0; i < 4096; i++)
                    {
                        tempAscanData[i] = (short)(_accumulatedAscan[i] / _deviceState.AscanAveraging);
                    }
                    Array.Clear(_accumulatedAscan, 0, _accumulatedAscan.Length);

                    Buffer.BlockCopy(tempAscanData, 0, _ascanDiagnosticData, 0, 8192);
                }
            }
        }

        protected override void ProcessAscanPairBackward(int index)
        {
            int selectedElement = _deviceState.Pair16x4ReceiverBackwardSlave;
            bool hasSelectedElement = (0 <= selectedElement && selectedElement < 32);

            short[] tempAscanData = new short[4096];

            if (hasSelectedElement)
            {
                int vectorSize = 8192;
                Buffer.BlockCopy(_sortedData, selectedElement * vectorSize, tempAscanData, 0, vectorSize);
            }

            if (_deviceState.AscanAveraging == 1)
            {
                // The backward trace fills bytes 8192..16383, the second half of the pair.
                Buffer.BlockCopy(tempAscanData, 0, _ascanDiagnosticData, 8192, 8192);

                // The pair is emitted only here, once both halves are written.
                OnAscanDiagnosticDataReady(_ascanDiagnosticData);

                // create new datatable for asc6 processing
                CreateAscanDiagnosticDataArray();
            }
            else
            {
                if (hasSelectedElement)
                {
                    for (int i = 0; i < 4096; i++)
                    {
                        _accumulatedAscan[i] += tempAscanData[i];
                    }
                }

                // overflow
                if (index >= _deviceState.AscanAveraging - 1)
                {
                    for (int i = 0; i < 4096; i++)
                    {
                        tempAscanData[i] = (short)(_accumulatedAscan[i] / _deviceState.AscanAveraging);
                    }
                    Array.Clear(_accumulatedAscan, 0, _accumulatedAscan.Length);

                    Buffer.BlockCopy(tempAscanData, 0, _ascanDiagnosticData, 8192, 8192);

                    OnAscanDiagnosticDataReady(_ascanDiagnosticData);

                    // create new datatable for asc6 processing
                    CreateAscanDiagnosticDataArray();
                }
            }
        }

        // index < 8: [index*(29-index)/2+7]
        // index >= 8: [(index-8)*(15-(index-8))/2+92]
        protected void ProcessSpeed(int index, bool processed)
        {
            // The first speed block, shifted index 0, signals the start of a sector before any
            // data is placed.
            if (index == -15)
            {
                OnFirstSectorBlockReceived();
            }

            // Shifted indices 0..7 write 8 vectors each, after the master's run. Index 0 goes to
            // 7..14 and index 1 to 21..28. From 8 on, placement restarts at vector 92.
            index += 15;

            // Unprocessed blocks are read from the quadro-converted copy, processed ones straight
            // from _sortedData.
            short[] sourceData = processed ? _sortedData : DataHelper.ConvertSingleDataToQuadroData(_sortedData);
            int startIndex;
            int endIndex;
            int destIndex;

            if (index < 8)
            {
                startIndex = 0;
                endIndex = 8;
                // Shifted indices 0..7 copy vectors 0..7 in either mode. Because index and
                // 29-index differ in parity, their product is even and the halving is exact.
                // Together with the master's 28 vectors, these 64 and the 28 written from index 8
                // on fill exactly vectors 0..119.
                destIndex = index * (29 - index) / 2 + 7;
            }
            else
            {
                index = index - 8;
                // For k = index-8 both modes copy 7-k vectors: processed from 0 to 6-k,
                // unprocessed from k+1 to 7. Example: k=6 copies one vector to 119.
                startIndex = processed ? 0 : (index + 1);
                endIndex = processed ? (8 - index - 1) : 8;
                // Example: k=0 starts at 92, k=1 at 99, and k=2 at 105.
                destIndex = 92 + index * (15 - index) / 2;
            }

            // Every copy moves a whole 8192-byte vector, so source and destination byte offsets
            // are vector numbers times 8192.
            int copySize = 8192;
            for (int i = startIndex; i < endIndex; i++)
            {
                Buffer.BlockCopy(sourceData, i * copySize, _speedSelectedData, destIndex * copySize, copySize);
                destIndex++;
            }
        }

        protected override void ProcessLinear(int index)
        {
            // Every block index, including speed blocks, is written to the trace output.
            Trace.WriteLine("slave index " + index.ToString());

            // Speed blocks go to ProcessSpeed in quadro mode and return before the linear copy and
            // the completion check.
            if (index < 0)
            {
                ProcessSpeed(index, false);
                return;
            }

            short[] quadroData = DataHelper.ConvertSingleDataToQuadroData(_sortedData);

            int startIndex;
            int endIndex;
            int destIndex;

            // The end index doubles as the running destination vector, and the size variable holds
            // the 8192-byte vector size.
            if (index < 8)
            {
                startIndex = 0;
                // Shot 0 writes vectors 7..14 and shot 1 writes 21..28, next to the master's
                // slots.
                endIndex = index * (29 - index) / 2 + 7;
            }
            else
            {
                int relativeIndex = index - 8;
                startIndex = relativeIndex + 1;
                // From shot 8 the first k+1 quadro vectors are skipped, so 7-k vectors start at 92
                // plus k(15-k)/2.
                endIndex = 92 + relativeIndex * (15 - relativeIndex) / 2;
            }
            destIndex = 8192;
            // Example: shot 9 has relative index 1, so quadro vectors 2..7 go to 99..104. Shots
            // 0..7 copy all 8 quadro vectors.
            for (int i = startIndex; i < 8; i++)
            {
                Buffer.BlockCopy(quadroData, i * destIndex, _linearSelectedData, endIndex * destIndex, destIndex);
                endIndex++;
            }

            //last received block
            if (index == _linearLastShotInd)
            {
                // Speed and linear arrays are emitted together, so speed blocks must arrive before
                // shot 14 for their slots to be filled.
                OnLinearDataReady(_speedSelectedData, _linearSelectedData);

                // create new datatables for further processing
                CreateSpeedSelectedDataArray();
                CreateLinearSelectedDataArray();
            }
        }

        protected override void ProcessLinearProcessed(int index)
        {
            Trace.WriteLine("slave index " + index.ToString());

            if (index < 0)
            {
                // Processed speed blocks are copied from _sortedData without quadro conversion.
                ProcessSpeed(index, true);
                return;
            }

            int startIndex;
            int endIndex;
            int destIndex;

            if (index < 8)
            {
                // Here the first index holds the number of processed vectors to copy: 8 for shots
                // 0..7 and 7-k afterwards.
                startIndex = 8;
                endIndex = index * (29 - index) / 2 + 7;
            }
            else
            {
                int relativeIndex = index - 8;
                startIndex = 8 - relativeIndex - 1;
                endIndex = 92 + relativeIndex * (15 - relativeIndex) / 2;
            }
            destIndex = 8192;
            // Processed data is read from vector 0, unlike ProcessLinear, which skips the first
            // k+1 quadro vectors. Example: shot 10 has relative index 2 and copies vectors 0..4 to
            // 105..109.
            for (int i = 0; i < startIndex; i++)
            {
                Buffer.BlockCopy(_sortedData, i * destIndex, _linearSelectedData, endIndex * destIndex, destIndex);
                endIndex++;
            }

            //last received block
            if (index == _linearLastShotInd)
            {
                OnLinearDataReady(_speedSelectedData, _linearSelectedData);

                // create new datatables for further processing
                CreateSpeedSelectedDataArray();
                CreateLinearSelectedDataArray();
            }
        }

        // Type 7+8 - matrix
        protected override void ProcessMatrix(int index)
        {
            if (index < 0)
            {
                // Speed blocks are placed with quadro conversion, and the matrix buffer is not
                // touched for them.
                ProcessSpeed(index, false);
                return;
            }

            // shift to matrix position
            int toCopySize = 65536;
            for (int i = 0; i < 4; i++)
            {
                // Offset (2i+1)*65536 puts slave groups between the master's inside each shot's
                // 64-vector slice.
                Buffer.BlockCopy(_sortedData, i * toCopySize, _matrixFullData, index * 8 * toCopySize + (i * 2 + 1) * toCopySize, toCopySize);
            }

            // The slave clears the diagonal only for shots whose index mod 16 is 8..15, which the
            // master leaves alone.
            if (index % 16 >= 8)
            {
                // Clearing after the copy keeps the zeros from being overwritten. Example: shot 8
                // clears 4096 shorts from (8*64+8)*4096 = 2129920, which is vector 520, element 8
                // of that shot's slice, inside odd group 1 that this class writes.
                Array.Clear(_matrixFullData, (index * 64 + index) * 4096, 4096);
            }

            if (index == _matrixLastShotInd)
            {
                // Shot 63 is the last matrix shot, so the speed and matrix arrays are emitted
                // together here.
                OnMatrixDataReady(_speedSelectedData, _matrixFullData);

                // create new datatable for further processing
                CreateSpeedSelectedDataArray();
                CreateMatrixFullDataArray();
            }
        }

        protected override void ProcessMatrixProcessed(int index)
        {
            if (index < 0)
            {
                // Processed speed blocks skip quadro conversion. Non-negative shots use the same
                // placement and diagonal rule as ProcessMatrix.
                ProcessSpeed(index, true);
                return;
            }

            // shift to matrix position
            int toCopySize = 65536;
            for (int i = 0; i < 4; i++)
            {
                // Example: shot 1, i=0 writes bytes from 524288+65536, which is vectors 72..79,
                // the slave's first group in that slice.
                Buffer.BlockCopy(_sortedData, i * toCopySize, _matrixFullData, index * 8 * toCopySize + (i * 2 + 1) * toCopySize, toCopySize);
            }

            if (index % 16 >= 8)
            {
                // The diagonal vector of a shot whose index mod 16 is 8..15 falls in an odd group,
                // so this class clears it after its own copy.
                Array.Clear(_matrixFullData, (index * 64 + index) * 4096, 4096);
            }

            if (index == _matrixLastShotInd)
            {
                OnMatrixDataReady(_speedSelectedData, _matrixFullData);

                // create new datatable for further processing
                CreateSpeedSelectedDataArray();
                CreateMatrixFullDataArray();
            }
        }
    }
}
