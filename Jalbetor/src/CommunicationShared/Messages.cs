/*
 * Command messages that callers build and pass on. Each class fixes its MessageType through the
 * Message base constructor and carries its parameters as read-only properties set once at
 * construction. No value is checked or converted here; ranges and meaning are left to whatever
 * handles each message type. StartPairCommunicationMessage alone has a private constructor, so its
 * instances come from three factories that decide which layout flag is set.
 */
namespace CommunicationShared
{
    /// <summary>
    /// Connects one 8x4 unit, or a 16x4 master/slave pair.
    /// </summary>
    public class StartPairCommunicationMessage : Message
    {
        /// <summary>
        /// At most one flag is true, since each factory sets one or none; New8x8 leaves both false.
        /// </summary>
        public bool Is8x4 { get; private set; }
        public bool Is16x4 { get; private set; }
        /// <summary>
        /// Only New8x4 leaves SlaveDeviceAddress null.
        /// </summary>
        public string MasterDeviceAddress { get; private set; }
        public string SlaveDeviceAddress { get; private set; }

        /// <summary>
        /// Private, so flag combinations come only from the factories; all three share
        /// MessageType.StartCommunication.
        /// </summary>
        private StartPairCommunicationMessage() : base(MessageType.StartCommunication)
        {
        }

        public static StartPairCommunicationMessage New8x4(string master)
        {
            return new StartPairCommunicationMessage { Is8x4 = true, MasterDeviceAddress = master };
        }

        public static StartPairCommunicationMessage New16x4(string master, string slave)
        {
            return new StartPairCommunicationMessage { Is16x4 = true, MasterDeviceAddress = master, SlaveDeviceAddress = slave };
        }

        /// <summary>
        /// An 8x8 pair; the engine has no 8x8 layout, so it connects no unit.
        /// </summary>
        public static StartPairCommunicationMessage New8x8(string master, string slave)
        {
            // Sets neither Is8x4 nor Is16x4, yet keeps both addresses.
            return new StartPairCommunicationMessage { MasterDeviceAddress = master, SlaveDeviceAddress = slave };
        }
    }

    /// <summary>
    /// Carries no data; its MessageType alone is the command.
    /// </summary>
    public class FinishCommunicationMessage : Message
    {
        public FinishCommunicationMessage() : base(MessageType.FinishCommunication)
        {
        }
    }

    public class SetMeasuringStateMessage : Message
    {
        /// <summary>
        /// Passed through as given; no range is enforced.
        /// </summary>
        public int State { get; }

        public SetMeasuringStateMessage(int state) : base(MessageType.SetMeasuringState)
        {
            State = state;
        }
    }

    public class SetLaserMessage : Message
    {
        public bool SwitchOn { get; }

        public SetLaserMessage(bool switchOn) : base(MessageType.SetLaser)
        {
            SwitchOn = switchOn;
        }
    }

    public class SetLedMaskMessage : Message
    {
        /// <summary>
        /// Stored unchanged as one integer.
        /// </summary>
        public int Mask { get; }

        public SetLedMaskMessage(int mask) : base(MessageType.SetLedMask)
        {
            Mask = mask;
        }
    }

    public class GetDiagnosticInfoMessage : Message
    {
        public bool IsMaster { get; }

        public GetDiagnosticInfoMessage(bool isMaster) : base(MessageType.GetDiagnosticInfo)
        {
            IsMaster = isMaster;
        }
    }

    public class SetVectorLengthMessage : Message
    {
        public int Length { get; }

        public SetVectorLengthMessage(int length) : base(MessageType.SetVectorLength)
        {
            Length = length;
        }
    }

    public class SetOperatingFreqencyMessage : Message
    {
        public int Frequency { get; }

        public SetOperatingFreqencyMessage(int frequency) : base(MessageType.SetOperatingFreqency)
        {
            Frequency = frequency;
        }
    }

    public class SetPeriodsMessage : Message
    {
        /// <summary>
        /// A float, so fractional values pass through unrounded.
        /// </summary>
        public float Periods { get; }

        public SetPeriodsMessage(float periods) : base(MessageType.SetPeriods)
        {
            Periods = periods;
        }
    }

    public class SetAmplificationMessage : Message
    {
        /// <summary>
        /// A boolean toggle, separate from the integer value that SetGainMessage carries.
        /// </summary>
        public bool ToAdd20dB { get; }

        public SetAmplificationMessage(bool toAdd20dB) : base(MessageType.SetAmplification)
        {
            ToAdd20dB = toAdd20dB;
        }
    }

    public class SetGainMessage : Message
    {
        public int Gain { get; }

        public SetGainMessage(int gain) : base(MessageType.SetGain)
        {
            Gain = gain;
        }
    }

    public class SetTGCMessage : Message
    {
        /// <summary>
        /// A float, while SetTGCDelayMessage carries an int.
        /// </summary>
        public float TGC { get; }

        public SetTGCMessage(float tgc) : base(MessageType.SetTGC)
        {
            TGC = tgc;
        }
    }

    public class SetTGCDelayMessage : Message
    {
        public int TGCDelay { get; }

        public SetTGCDelayMessage(int tgcDelay) : base(MessageType.SetTGCDelay)
        {
            TGCDelay = tgcDelay;
        }
    }

    public class SetPulseRepetitionRateMessage : Message
    {
        /// <summary>
        /// The float rate is stored unchanged.
        /// </summary>
        public float Rate { get; }

        public SetPulseRepetitionRateMessage(float rate) : base(MessageType.SetPulseRepetitionRate)
        {
            Rate = rate;
        }
    }

    public class SetAscanAveragingMessage : Message
    {
        public int Averaging { get; }

        /// <summary>
        /// The averaging count is taken as given; zero or negative values are not rejected here.
        /// </summary>
        public SetAscanAveragingMessage(int averaging) : base(MessageType.SetAscanAveraging)
        {
            Averaging = averaging;
        }
    }

    /// <summary>
    /// The Single, Quadro and Pair messages come in 8x4 and 16x4 forms with identical payloads.
    /// Only the MessageType differs, so the layout in use picks the class.
    /// </summary>
    public class SetSingle8x4TransmitterMessage : Message
    {
        public int Sensor { get; }

        public SetSingle8x4TransmitterMessage(int sensor) : base(MessageType.SetSingle8x4Transmitter)
        {
            Sensor = sensor;
        }
    }

    public class SetSingle8x4ReceiverMessage : Message
    {
        public int Sensor { get; }

        public SetSingle8x4ReceiverMessage(int sensor) : base(MessageType.SetSingle8x4Receiver)
        {
            Sensor = sensor;
        }
    }

    public class SetQuadro8x4TransmitterMessage : Message
    {
        public int Sensor { get; }

        public SetQuadro8x4TransmitterMessage(int sensor) : base(MessageType.SetQuadro8x4Transmitter)
        {
            Sensor = sensor;
        }
    }

    public class SetQuadro8x4ReceiverMessage : Message
    {
        public int Sensor { get; }

        public SetQuadro8x4ReceiverMessage(int sensor) : base(MessageType.SetQuadro8x4Receiver)
        {
            Sensor = sensor;
        }
    }

    /// <summary>
    /// Two sensor numbers, kept in the given order; they are not compared or checked for equality.
    /// </summary>
    public class SetPair8x4SensorsMessage : Message
    {
        public int PairSensor1 { get; }
        public int PairSensor2 { get; }

        public SetPair8x4SensorsMessage(int pairSensor1, int pairSensor2) : base(MessageType.SetPair8x4Sensors)
        {
            PairSensor1 = pairSensor1;
            PairSensor2 = pairSensor2;
        }
    }

    public class SetSingle16x4TransmitterMessage : Message
    {
        public int Sensor { get; }

        public SetSingle16x4TransmitterMessage(int sensor) : base(MessageType.SetSingle16x4Transmitter)
        {
            Sensor = sensor;
        }
    }

    public class SetSingle16x4ReceiverMessage : Message
    {
        public int Sensor { get; }

        public SetSingle16x4ReceiverMessage(int sensor) : base(MessageType.SetSingle16x4Receiver)
        {
            Sensor = sensor;
        }
    }

    public class SetQuadro16x4TransmitterMessage : Message
    {
        public int Sensor { get; }

        public SetQuadro16x4TransmitterMessage(int sensor) : base(MessageType.SetQuadro16x4Transmitter)
        {
            Sensor = sensor;
        }
    }

    public class SetQuadro16x4ReceiverMessage : Message
    {
        public int Sensor { get; }

        public SetQuadro16x4ReceiverMessage(int sensor) : base(MessageType.SetQuadro16x4Receiver)
        {
            Sensor = sensor;
        }
    }

    /// <summary>
    /// Same payload as SetPair8x4SensorsMessage under the 16x4 message type.
    /// </summary>
    public class SetPair16x4SensorsMessage : Message
    {
        public int PairSensor1 { get; }
        public int PairSensor2 { get; }

        public SetPair16x4SensorsMessage(int pairSensor1, int pairSensor2) : base(MessageType.SetPair16x4Sensors)
        {
            PairSensor1 = pairSensor1;
            PairSensor2 = pairSensor2;
        }
    }

    /// <summary>
    /// Like FinishCommunicationMessage, the payload-free GetBatteryInfo, DoFlatwave and DoChirp
    /// messages are defined by their type alone.
    /// </summary>
    public class GetBatteryInfoMessage : Message
    {
        public GetBatteryInfoMessage() : base(MessageType.GetBatteryInfo)
        {
        }
    }

    public class DoFlatwaveMessage : Message
    {
        public DoFlatwaveMessage() : base(MessageType.DoFlatwave)
        {
        }
    }

    public class SetChirpMessage : Message
    {
        /// <summary>
        /// Kept as the given string, null included; nothing here parses it.
        /// </summary>
        public string Sequence { get; }

        public SetChirpMessage(string sequence) : base(MessageType.SetChirp)
        {
            Sequence = sequence;
        }
    }

    public class DoChirpMessage : Message
    {
        public DoChirpMessage() : base(MessageType.DoChirp)
        {
        }
    }
}
