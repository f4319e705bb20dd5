namespace CommunicationShared
{
    /// <summary>
    /// Service messages exchange with a device.
    /// </summary>
    public enum MessageType
    {
        /// <summary>
        /// No message.
        /// </summary>
        NotSet,

        /// <summary>
        /// A service message is used to start a communication session.
        /// </summary>
        StartCommunication,

        /// <summary>
        /// A service message is used to finish a communication session.
        /// </summary>
        FinishCommunication,

        /// <summary>
        /// A service message is used to request identification info.
        /// </summary>
        IdentRequest,

        /// <summary>
        /// A service message is used to start and stop a hardware module.
        /// </summary>
        SetMainState,

        /// <summary>
        /// A service message is used to start and stop a measurement mode.
        /// </summary>
        SetMeasuringState,

        /// <summary>
        /// A service message is used to adjust the laser power.
        /// </summary>
        SetLaser,

        /// <summary>
        /// A service message is used to adjust leds to show a device type.
        /// </summary>
        SetLedMask,

        /// <summary>
        /// A service message is used to request diagnostic info.
        /// </summary>
        GetDiagnosticInfo,

        /// <summary>
        /// A service message is used to setup PRR.
        /// </summary>
        SetPulseRepetitionRate,

        /// <summary>
        /// A service message is used to adjust amplification.
        /// </summary>
        SetAmplification,

        /// <summary>
        /// A service message is used to adjust pga.
        /// </summary>
        SetGain,

        /// <summary>
        /// A service message is used to configure TGC.
        /// </summary>
        SetTGC,

        /// <summary>
        /// A service message is used to configure TGC delay.
        /// </summary>
        SetTGCDelay,

        /// <summary>
        /// A service message is used to setup a single area of 8x4 elements
        /// </summary>
        SetSingle8x4Transmitter,

        /// <summary>
        /// A service message is used to setup a single area of 8x4 elements
        /// </summary>
        SetSingle8x4Receiver,

        /// <summary>
        /// A service message is used to setup quadro areas of 8x4 elements
        /// </summary>
        SetQuadro8x4Transmitter,

        /// <summary>
        /// A service message is used to setup quadro areas of 8x4 elements
        /// </summary>
        SetQuadro8x4Receiver,

        /// <summary>
        /// A service message is used to setup pair sensors of 8x4 elements
        /// </summary>
        SetPair8x4Sensors,

        /// <summary>
        /// A service message is used to setup a single area of 16x4 elements
        /// </summary>
        SetSingle16x4Transmitter,

        /// <summary>
        /// A service message is used to setup a single area of 16x4 elements
        /// </summary>
        SetSingle16x4Receiver,

        /// <summary>
        /// A service message is used to setup quadro areas of 16x4 elements
        /// </summary>
        SetQuadro16x4Transmitter,

        /// <summary>
        /// A service message is used to setup quadro areas of 16x4 elements
        /// </summary>
        SetQuadro16x4Receiver,

        /// <summary>
        /// A service message is used to setup pair sensors of 16x4 elements
        /// </summary>
        SetPair16x4Sensors,

        /// <summary>
        /// A service message is used to adjust how many A-scans to average.
        /// </summary>
        SetAscanAveraging,

        /// <summary>
        /// A service message is used to set the operating frequency.
        /// </summary>
        SetOperatingFreqency,

        /// <summary>
        /// A service message is used to set the number of periods.
        /// </summary>
        SetPeriods,

        /// <summary>
        /// A service message is used to set the vector length.
        /// </summary>
        SetVectorLength,

        /// <summary>
        /// A service message is used to request battery charge.
        /// </summary>
        GetBatteryInfo,

        /// <summary>
        /// A service message is used to start flatwave motor.
        /// </summary>
        DoFlatwave,

        /// <summary>
        /// A service message is used to adjust the chirp module.
        /// </summary>
        SetChirp,

        /// <summary>
        /// A service message is used to start the chirp module.
        /// </summary>
        DoChirp
    }
}
