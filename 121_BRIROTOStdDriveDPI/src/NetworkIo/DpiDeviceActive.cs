/*
 * Tracks whether the drive reports running, using status words passed in by the owner rather than
 * reading them itself. UpdateLastRead tests the owner's RunStatusMask against a status word and
 * stores the result as a bool. Reads are delegated to the node's status feedback, and
 * GetPrintedValue turns 0 and 1 into boolean text.
 */
using System;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.NetworkIo
{
    internal class DpiDeviceActive : IDpiDeviceActive
    {
        private readonly DpiNetworkIo m_owner;

        public DpiDeviceActive(DpiNetworkIo owner)
        {
            m_owner = owner;
            // Starts as false with a MinValue timestamp until the first status update arrives.
            LastRead = new KindredData<bool>(DateTime.MinValue, false, false.ToString(), 0, 0);
        }

        public IDpiNetworkIo Owner
        {
            get { return m_owner; }
        }

        public KindredData<bool> LastRead { get; internal set; }
        KindredData IChangingValue.LastRead { get { return LastRead; } }

        public IEventSource EventSource { get { return m_owner.Node; } }

        /// <summary>
        /// Example: 0 gives "False", 1 gives "True", and 2 falls through to "2".
        /// </summary>
        public string GetPrintedValue(decimal value)
        {
            if (value == 0)
            {
                bool rData = false;
                return rData.ToString();
            }
            
            if (value == 1)
            {
                return true.ToString();
            }

            return value.ToString();
        }

        public DataUsage DataUsage { get { return DataUsage.Graphable; } }
        
        public IReadableValue ReadSource { get { return m_owner.Node.StatusFeedback; } }

        internal void UpdateLastRead(uint data, DateTime timestamp)
        {
            // Any masked bit counts: with mask 0x8 and data 0x9 the state is true. The numeric
            // values 1 and 0 match what GetPrintedValue expects.
            bool state = (m_owner.RunStatusMask & data) != 0;
            LastRead = new KindredData<bool>(timestamp, state, state.ToString(), state ? 1 : 0, state ? 1 : 0);
        }
    }
}
