namespace CommunicationShared
{
    /// <summary>
    /// Layout conversions of the unit's 32-channel data.
    /// </summary>
    public static class DataHelper
    {
        /// <summary>
        /// De-interleaves raw data: block s holds sample s of the 32 channels (payload[s * 32 + ch]);
        /// channel ch goes to sorted[ch * 4096 + s]. At most 4096 blocks are taken.
        /// </summary>
        public static unsafe void SortRawData(short* data, int blockCount, ref short[] sorted)
        {
            var length = System.Math.Min(blockCount, 4096);
            for (int s = 0; s < length; s++)
            {
                for (int ch = 0; ch < 32; ch++)
                    sorted[ch * 4096 + s] = data[s * 32 + ch];
            }
        }

        /// <summary>
        /// Sums the four elements of each grid column (elements q, q + 8, q + 16, q + 24; index
        /// y * 8 + x) into quadro vector q: 8 vectors of 4096 samples.
        /// </summary>
        public static short[] ConvertSingleDataToQuadroData(short[] sorted)
        {
            var quadro = new short[8 * 4096];
            for (int q = 0; q < 8; q++)
            {
                for (int s = 0; s < 4096; s++)
                {
                    var sum = sorted[q * 4096 + s] + sorted[(q + 8) * 4096 + s] +
                              sorted[(q + 16) * 4096 + s] + sorted[(q + 24) * 4096 + s];
                    quadro[q * 4096 + s] = (short)System.Math.Clamp(sum, short.MinValue, short.MaxValue);
                }
            }
            return quadro;
        }
    }
}
