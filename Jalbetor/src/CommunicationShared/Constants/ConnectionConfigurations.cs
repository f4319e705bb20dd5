namespace CommunicationShared.Constants
{
    /// <summary>
    /// Holds device sessions constants.
    /// </summary>
    public static class ConnectionConfigurations
    {
        /// <summary>
        /// 8x4 Master.
        /// </summary>
        public const int MASTER_8x4 = 1;

        /// <summary>
        /// 16x4 Master.
        /// </summary>
        public const int MASTER_16x4 = 2;

        /// <summary>
        /// 8x8 Master.
        /// 8x4 3D Scanner.
        /// </summary>
        public const int MASTER_8x8 = 3;

        /// <summary>
        /// 16x4 Slave.
        /// </summary>
        public const int SLAVE_16x4 = 4;

        /// <summary>
        /// 8x8 Slave.
        /// </summary>
        public const int SLAVE_8x8 = 5;
    }
}
