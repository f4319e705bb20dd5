/*
 * Places the sorted sample blocks of this 16x4 receiver into the shared buffers of
 * JalbetorNeoDataReceiverBase and raises its ready events. A vector is 4096 shorts (8192 bytes),
 * and every Buffer.BlockCopy offset below is counted in bytes. Each Process method handles one
 * block by its index. Indices -15 to -9 carry speed vectors that ProcessSpeed writes into
 * _speedSelectedData, and indices from 0 fill the linear or matrix buffers. A fixed last index
 * raises the combined event and recreates those buffers. The A-scan methods either pass traces
 * straight on or sum them until AscanAveraging blocks have arrived.
 */
using System;
using System.Diagnostics;

namespace CommunicationShared
{
    public class JalbetorNeoDataReceiver16x4Master : JalbetorNeoDataReceiverBase
    {
        /// <summary>
        /// A full A-scan frame has 64 vectors. This class writes 32 of them, as four runs of 8
        /// starting at vector positions 0, 16, 32 and 48.
        /// </summary>
        protected override int _ascanFullVectorCount
        {
            get
            {
                return 64;
            }
        }

        /// <summary>
        /// 120 is the number of pairs among 16 elements (16*15/2). It is the upper-triangle layout
        /// that destIndex = index*(31-index)/2 addresses.
        /// </summary>
        protected override int _linearVectorCount
        {
            get
            {
                return 120;
            }
        }

        /// <summary>
        /// 4096 vectors form a 64 by 64 grid, with the block index as the row and the vector
        /// position within that row as the column.
        /// </summary>
        protected override int _matrixVectorCount
        {
            get
            {
                return 4096;
            }
        }

        /// <summary>
        /// These block indices complete a linear or matrix sequence. Linear blocks 7 to 14 copy
        /// nothing, but block 14 still raises the event and closes the sequence.
        /// </summary>
        private int _linearLastShotInd = 14;
        private int _matrixLastShotInd = 63;

        public JalbetorNeoDataReceiver16x4Master(JalbetorNeoDeviceState deviceState) : base(deviceState) { }

        /// <summary>
        /// Returns how many vectors a block carries. For types 6 and 8 with index -15 to -9, the
        /// count is -index-8 (-15 gives 7, -9 gives 1); indices -8 to -1 give 0. For type 6 with
        /// index 0 to 7, the count is 7-index (0 gives 7); index 8 and above gives 0. Every other
        /// case gives 32. These counts match what ProcessSpeed and the linear methods copy.
        /// </summary>
        protected override int GetVectorCount(int type, int dataIndex)
        {
            int vectorCount = 32;

            if (type == 6 || type == 8)
            {
                if (dataIndex < 0)
                {
                    vectorCount = (dataIndex < -7) ? -dataIndex - 8 : 0;
                }
            }

            if (type == 6 && dataIndex >= 0)
            {
                vectorCount = (dataIndex < 8) ? 7 - dataIndex : 0;
            }

            return vectorCount;
        }

        protected override string GetFilePrefixForSaving(DataTypeEnum dataType)
        {
            return dataType.ToString() + "_master";
        }

        /// <summary>
        /// Builds a 64-vector full frame and one selected trace, then raises both at once when
        /// AscanAveraging is 1. Otherwise it sums them and raises the averages on the block whose
        /// index reaches AscanAveraging-1. With averaging 4, blocks 0 to 3 accumulate and block 3
        /// emits.
        /// </summary>
        protected override void ProcessAscanSingle(int index)
        {
            int selectedElement = _deviceState.Single16x4ReceiverMaster;
            // An element outside 0 to 31 leaves the selected trace all zeros and keeps it out of
            // the accumulator.
            bool hasSelectedElement = (0 <= selectedElement && selectedElement < 32);

            short[] tempAscanFullData = new short[_ascanFullVectorCount * 4096];
            short[] tempAscanData = new short[4096];

            int vectorSize = 8192; // bytes per vector
            int toCopyToAscanFullSize = 8 * vectorSize;
            // Each 8-vector run (65536 bytes) lands at twice its source offset. Source vectors 8
            // to 15 go to positions 16 to 23, and the gaps stay zero.
            for (int i = 0; i < 4; i++)
            {
                Buffer.BlockCopy(_sortedData, i * toCopyToAscanFullSize, tempAscanFullData, i * 2 * toCopyToAscanFullSize, toCopyToAscanFullSize);
            }

            if (hasSelectedElement)
            {
                Buffer.BlockCopy(_sortedData, selectedElement * vectorSize, tempAscanData, 0, vectorSize);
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
        /// Same flow as ProcessAscanSingle, except the selected trace comes from the
        /// quadro-converted data and only elements 0 to 7 are accepted.
        /// </summary>
        protected override void ProcessAscanQuadro(int index)
        {
            int selectedElement = _deviceState.Quadro16x4ReceiverMaster; //0-7
            bool hasSelectedElement = (0 <= selectedElement && selectedElement < 8);

            short[] tempAscanFullData = new short[_ascanFullVectorCount * 4096];
            short[] tempAscanData = new short[4096];

            int vectorSize = 8192; // bytes per vector
            int toCopyToAscanFullSize = 8 * vectorSize;
            for (int i = 0; i < 4; i++)
            {
                Buffer.BlockCopy(_sortedData, i * toCopyToAscanFullSize, tempAscanFullData, i * 2 * toCopyToAscanFullSize, toCopyToAscanFullSize);
            }

            if (hasSelectedElement)
            {
                // The quadro conversion runs only when an element is selected.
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
        /// Fills the first half of _ascanDiagnosticData (bytes 0 to 8191) with the selected trace
        /// or its average, but raises nothing. ProcessAscanPairBackward completes the buffer and
        /// raises it.
        /// </summary>
        protected override void ProcessAscanPairForward(int index)
        {
            int selectedElement = _deviceState.Pair16x4ReceiverForwardMaster;
            bool hasSelectedElement = (0 <= selectedElement && selectedElement < 32);

            short[] tempAscanData = new short[4096];

            if (hasSelectedElement)
            {
                int vectorSize = 8192;
                Buffer.BlockCopy(_sortedData, selectedElement * vectorSize, tempAscanData, 0, vectorSize);
            }

            if (_deviceState.AscanAveraging == 1)
            {
                Buffer.BlockCopy(tempAscanData, 0, _ascanDiagnosticData, 0, 8192);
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

                    Buffer.BlockCopy(tempAscanData, 0, _ascanDiagnosticData, 0, 8192);
                }
            }
        }

        /// <summary>
        /// Fills the second half of _ascanDiagnosticData (bytes 8192 to 16383) and then raises it,
        /// so the forward half must already have been written in the same cycle. With averaging,
        /// this happens only on the block that completes the average.
        /// </summary>
        protected override void ProcessAscanPairBackward(int index)
        {
            int selectedElement = _deviceState.Pair16x4ReceiverBackwardMaster;
            bool hasSelectedElement = (0 <= selectedElement && selectedElement < 32);

            short[] tempAscanData = new short[4096];

            if (hasSelectedElement)
            {
                int vectorSize = 8192;
                Buffer.BlockCopy(_sortedData, selectedElement * vectorSize, tempAscanData, 0, vectorSize);
            }

            if (_deviceState.AscanAveraging == 1)
            {
                Buffer.BlockCopy(tempAscanData, 0, _ascanDiagnosticData, 8192, 8192);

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

        /// <summary>
        /// Maps speed block index -15 to -9 onto rows 0 to 6 and copies 7-row vectors into
        /// _speedSelectedData; index -8 and above copies nothing. Processed data supplies vectors 0
        /// to 6-row from _sortedData, while unprocessed data supplies quadro vectors row+1 to 7.
        /// Index -15 also fires OnFirstSectorBlockReceived.
        /// </summary>
        protected void ProcessSpeed(int index, bool processed)
        {
            if (index == -15)
            {
                OnFirstSectorBlockReceived();
            }

            index += 15;

            if (index >= 7)
                return;

            short[] sourceData;
            int startIndex;
            int endIndex;

            if (processed)
            {
                sourceData = _sortedData; //sorted received data
                startIndex = 0;
                endIndex = 8 - index - 1;
            }
            else
            {
                sourceData = DataHelper.ConvertSingleDataToQuadroData(_sortedData);
                startIndex = index + 1;
                endIndex = 8;
            }

            // This is the row start in the 16-element triangle: row 0 starts at 0, row 1 at 15,
            // row 2 at 29. Only the first 7-row slots of a row are written here, so row 2 fills
            // slots 29 to 33.
            int destIndex = index * (31 - index) / 2;
            int copySize = 8192;
            for (int i = startIndex; i < endIndex; i++)
            {
                Buffer.BlockCopy(sourceData, i * copySize, _speedSelectedData, destIndex * copySize, copySize);

                destIndex++;
            }
        }

        /// <summary>
        /// Negative indices go to ProcessSpeed. Indices 0 to 6 copy quadro vectors index+1 to 7
        /// into the matching triangle rows of _linearSelectedData. Index 14 raises the speed and
        /// linear buffers together.
        /// </summary>
        protected override void ProcessLinear(int index)
        {
            Trace.WriteLine("master index " + index.ToString());

            if (index < 0)
            {
                ProcessSpeed(index, false);
                return;
            }

            if (index < 7)
            {

                short[] quadroData = DataHelper.ConvertSingleDataToQuadroData(_sortedData);

                int destIndex = index * (31 - index) / 2;
                int copySize = 8192;
                for (int i = index + 1; i < 8; i++)
                {
                    Buffer.BlockCopy(quadroData, i * copySize, _linearSelectedData, destIndex * copySize, copySize);
                    destIndex++;
                }

            }

            //last received block
            if (index == _linearLastShotInd)
            {
                // The event is raised before the arrays are recreated, so it carries the filled
                // arrays.
                OnLinearDataReady(_speedSelectedData, _linearSelectedData);

                // create new datatables for further processing
                CreateSpeedSelectedDataArray();
                CreateLinearSelectedDataArray();
            }
        }

        /// <summary>
        /// Works like ProcessLinear but copies vectors 0 to 6-index straight from _sortedData, with
        /// no quadro conversion. For index 7 and above the loop bound is 0 or below, so nothing is
        /// copied.
        /// </summary>
        protected override void ProcessLinearProcessed(int index)
        {
            Trace.WriteLine("master index " + index.ToString());

            if (index < 0)
            {
                ProcessSpeed(index, true);
                return;
            }

            int destIndex = index * (31 - index) / 2;
            int copySize = 8192;
            for (int i = 0; i < 8 - index - 1; i++)
            {
                Buffer.BlockCopy(_sortedData, i * copySize, _linearSelectedData, destIndex * copySize, copySize);
                destIndex++;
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
            // Negative indices are unprocessed speed blocks. Blocks 0 to 63 each fill one row of
            // the 64 by 64 matrix.
            if (index < 0)
            {
                ProcessSpeed(index, false);
                return;
            }

            // shift to matrix position
            int toCopySize = 65536;
            for (int i = 0; i < 4; i++)
            {
                // Four 8-vector runs go to row index at columns 0-7, 16-23, 32-39 and 48-55. The
                // byte offset is index*64 vectors plus i*16 vectors.
                Buffer.BlockCopy(_sortedData, i * toCopySize, _matrixFullData, index * 8 * toCopySize + i * 2 * toCopySize, toCopySize);
            }

            // Array.Clear counts in shorts, so (index*64+index)*4096 is the diagonal vector at row
            // and column index. It is zeroed only when this block wrote that column, which happens
            // when index % 16 < 8. For example, index 18 clears vector 1170, while index 9 clears
            // nothing.
            if (index % 16 < 8)
            {
                Array.Clear(_matrixFullData, (index * 64 + index) * 4096, 4096);
            }

            // Block 63 is the last row, so the speed and matrix buffers are raised together and
            // then recreated.
            if (index == _matrixLastShotInd)
            {
                OnMatrixDataReady(_speedSelectedData, _matrixFullData);

                // create new datatable for further processing
                CreateSpeedSelectedDataArray();
                CreateMatrixFullDataArray();
            }
        }


        /// <summary>
        /// Identical to ProcessMatrix, except negative indices pass processed speed data taken from
        /// _sortedData without quadro conversion.
        /// </summary>
        protected override void ProcessMatrixProcessed(int index)
        {
            if (index < 0)
            {
                ProcessSpeed(index, true);
                return;
            }

            // shift to matrix position
            int toCopySize = 65536;
            for (int i = 0; i < 4; i++)
            {
                Buffer.BlockCopy(_sortedData, i * toCopySize, _matrixFullData, index * 8 * toCopySize + i * 2 * toCopySize, toCopySize);
            }

            if (index % 16 < 8)
            {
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
