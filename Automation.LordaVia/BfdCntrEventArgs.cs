using System;
using System.ComponentModel;

namespace Automation.LordaVia
{
    /// <summary>
    /// Provide arguments for the events of the buffered counter controls
    /// (<see cref="BufferedPwMeterCtrl"/>, <see cref="BufferedPwModulatorCtrl"/>,
    /// <see cref="BufferedUdCounterCtrl"/>).
    /// </summary>
    public class BfdCntrEventArgs : EventArgs
    {
        private EventId m_id;
        private int m_channel;
        private int m_offset;
        private int m_count;

        /// <summary>
        /// Built for each native event from the id, channel, offset and count the driver reports.
        /// </summary>
        public BfdCntrEventArgs(EventId id, int channel, int offset, int count)
        {
            m_id = id;
            m_channel = channel;
            m_offset = offset;
            m_count = count;
        }

        /// <summary>
        /// The native event id; it is offset by the channel number.
        /// </summary>
        public EventId Id
        {
            get { return m_id; }
            set { m_id = value; }
        }

        /// <summary>
        /// The channel that raised the event.
        /// </summary>
        public int Channel
        {
            get { return m_channel; }
            set { m_channel = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Offset
        {
            get { return m_offset; }
            set { m_offset = value; }
        }

        /// <summary>
        /// Gets number of samples buffered in the system buffer.
        /// </summary>
        public int Count
        {
            get { return m_count; }
            set { m_count = value; }
        }
    }
}
