namespace Automation.LordaVia
{
    using System;

    /// <summary>
    /// Indicates that the event occurred in a counter.
    /// </summary>
    public class CntrEventArgs : EventArgs
    {
        #region Fields
        /// <summary>
        /// Empty uses channel -1, which never names a real counter channel.
        /// </summary>
        public static readonly CntrEventArgs Empty = new CntrEventArgs(-1);
        private int m_ch;
        private EventId m_id;
        #endregion

        #region Constructor and Destructor
        /// <summary>
        /// Initializes a new instance of the <see cref="CntrEventArgs"/> class.
        /// </summary>
        public CntrEventArgs(int ch)
        {
            Channel = ch;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CntrEventArgs"/> class for the event
        /// <paramref name="id"/> that the driver raised on channel <paramref name="ch"/>.
        /// </summary>
        public CntrEventArgs(EventId id, int ch)
        {
            m_id = id;
            Channel = ch;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the id of the event.
        /// </summary>
        public EventId Id
        {
            get { return m_id; }
        }

        /// <summary>
        /// Gets the counter Channel for the event.
        /// </summary>
        public int Channel
        {
            get { return m_ch; }
            set { m_ch = value; }
        }
        #endregion
    }
}
