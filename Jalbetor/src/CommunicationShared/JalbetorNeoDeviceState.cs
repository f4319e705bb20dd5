/*
 * Shared settings read by the data receivers: the A-scan averaging count and, for each acquisition
 * mode, which receiver element is selected in the 8x4 and 16x4 layouts. Every getter and setter
 * takes the same _locker, so a value written on one thread is read whole on another. Each property
 * locks on its own. A caller that reads several properties, or one property several times as the
 * A-scan methods do with AscanAveraging, may therefore see values change in between.
 */
namespace CommunicationShared
{
    public class JalbetorNeoDeviceState
    {
        // A-scan averaging
        protected int _nextAscanAveraging;
        /// <summary>
        /// _nextAscanAveraging is stored separately from _ascanAveraging, and nothing in this class
        /// copies one into the other.
        /// </summary>
        protected int _ascanAveraging;

        // 8x4
        // data receiver state
        protected int _single8x4ReceiverMaster;
        protected int _quadro8x4ReceiverMaster;
        protected int _pair8x4Receiver1Master; // forward receiving
        protected int _pair8x4Receiver2Master; // backward receiving

        // 16x4
        protected int _single16x4ReceiverMaster;
        /// <summary>
        /// The master receiver checks the master selections: single and pair accept 0 to 31, and
        /// quadro accepts 0 to 7. Any other value, such as -1, selects no trace and leaves it zero.
        /// </summary>
        protected int _single16x4ReceiverSlave;

        protected int _quadro16x4ReceiverMaster;
        protected int _quadro16x4ReceiverSlave;

        /// <summary>
        /// The Receiver1 fields back the Forward properties, and the Receiver2 fields back the
        /// Backward ones.
        /// </summary>
        protected int _pair16x4Receiver1Master; // forward receiving
        protected int _pair16x4Receiver1Slave;
        protected int _pair16x4Receiver2Master; // backward receiving
        protected int _pair16x4Receiver2Slave;

        // A-scan averaging
        public int NextAscanAveraging
        {
            // Only stores the value; no code in this class acts on it.
            get
            {
                lock (_locker)
                {
                    return _nextAscanAveraging;
                }
            }
            set
            {
                lock (_locker)
                {
                    _nextAscanAveraging = value;
                }
            }
        }

        public int AscanAveraging
        {
            // With a value of 1, each trace is raised at once; with N above 1, N blocks are
            // averaged before raising.
            get
            {
                lock (_locker)
                {
                    return _ascanAveraging;
                }
            }
            set
            {
                lock (_locker)
                {
                    _ascanAveraging = value;
                }
            }
        }

        // 8x4
        public int Single8x4ReceiverMaster
        {
            get
            {
                lock (_locker)
                {
                    return _single8x4ReceiverMaster;
                }
            }
            set
            {
                lock (_locker)
                {
                    _single8x4ReceiverMaster = value;
                }
            }
        }

        public int Quadro8x4ReceiverMaster
        {
            get
            {
                lock (_locker)
                {
                    return _quadro8x4ReceiverMaster;
                }
            }
            set
            {
                lock (_locker)
                {
                    _quadro8x4ReceiverMaster = value;
                }
            }
        }

        public int Pair8x4ReceiverForwardMaster
        {
            get
            {
                lock (_locker)
                {
                    return _pair8x4Receiver1Master;
                }
            }
            set
            {
                lock (_locker)
                {
                    _pair8x4Receiver1Master = value;
                }
            }
        }

        public int Pair8x4ReceiverBackwardMaster
        {
            get
            {
                lock (_locker)
                {
                    return _pair8x4Receiver2Master;
                }
            }
            set
            {
                lock (_locker)
                {
                    _pair8x4Receiver2Master = value;
                }
            }
        }

        // 16x4
        public int Single16x4ReceiverMaster
        {
            get
            {
                lock (_locker)
                {
                    return _single16x4ReceiverMaster;
                }
            }
            set
            {
                lock (_locker)
                {
                    _single16x4ReceiverMaster = value;
                }
            }
        }

        public int Single16x4ReceiverSlave
        {
            get
            {
                lock (_locker)
                {
                    return _single16x4ReceiverSlave;
                }
            }
            set
            {
                lock (_locker)
                {
                    _single16x4ReceiverSlave = value;
                }
            }
        }

        /// <summary>
        /// Indexes the quadro-converted vectors, so the master receiver accepts only 0 to 7.
        /// </summary>
        public int Quadro16x4ReceiverMaster
        {
            get
            {
                lock (_locker)
                {
                    return _quadro16x4ReceiverMaster;
                }
            }
            set
            {
                lock (_locker)
                {
                    _quadro16x4ReceiverMaster = value;
                }
            }
        }

        public int Quadro16x4ReceiverSlave
        {
            get
            {
                lock (_locker)
                {
                    return _quadro16x4ReceiverSlave;
                }
            }
            set
            {
                lock (_locker)
                {
                    _quadro16x4ReceiverSlave = value;
                }
            }
        }

        /// <summary>
        /// Read by ProcessAscanPairForward, which writes this element's trace into the first half
        /// of the diagnostic buffer.
        /// </summary>
        public int Pair16x4ReceiverForwardMaster
        {
            get
            {
                lock (_locker)
                {
                    return _pair16x4Receiver1Master;
                }
            }
            set
            {
                lock (_locker)
                {
                    _pair16x4Receiver1Master = value;
                }
            }
        }

        public int Pair16x4ReceiverForwardSlave
        {
            get
            {
                lock (_locker)
                {
                    return _pair16x4Receiver1Slave;
                }
            }
            set
            {
                lock (_locker)
                {
                    _pair16x4Receiver1Slave = value;
                }
            }
        }

        /// <summary>
        /// Read by ProcessAscanPairBackward, whose trace fills the second half and triggers the
        /// diagnostic event.
        /// </summary>
        public int Pair16x4ReceiverBackwardMaster
        {
            get
            {
                lock (_locker)
                {
                    return _pair16x4Receiver2Master;
                }
            }
            set
            {
                lock (_locker)
                {
                    _pair16x4Receiver2Master = value;
                }
            }
        }

        public int Pair16x4ReceiverBackwardSlave
        {
            get
            {
                lock (_locker)
                {
                    return _pair16x4Receiver2Slave;
                }
            }
            set
            {
                lock (_locker)
                {
                    _pair16x4Receiver2Slave = value;
                }
            }
        }

        /// <summary>
        /// One lock covers every property. Its initializer runs before any constructor body, so it
        /// exists before any property is used.
        /// </summary>
        protected object _locker = new object();
    }
}
