namespace Automation.LordaVia
{
    using System;
    /// <summary>
    /// An object that can be used for indexing the counter capabilities.
    /// </summary>
    public class CounterCapabilityIndexer
    {
        #region Fields
        private LordaViaCntr m_module;
        #endregion
        
        #region Constructor and Destructor
        /// <summary>
        /// Initializes a new instance of the <see cref="CounterCapabilityIndexer"/> class.
        /// </summary>
        public CounterCapabilityIndexer(LordaViaCntr module)
        {
            m_module = module;
        }
        #endregion

        #region Properties
        ///<summary>
        /// Gets the count of channel.
        /// </summary>
        public int Length
        {
            get
            {
                int value = 0;
                // The property holds the highest channel index, so one is added to get the count;
                // a failed read leaves 0.
                if (m_module.Property.Get(PropertyId.CFG_FeatureChannelNumberMax, out value)== ErrorCode.Success)
                {
                    value++;
                }
                return value;
            }
        }
        /// <summary>
        /// Obtains a specified channel's capbility.
        /// </summary>
        public CounterCapability[] this[int channel]
        {
            get
            {
                // Only channels 0 to 7 map to capability property ids; any other index returns
                // null.
                if (channel >= 0 && channel < 8)
                {
                    // The capability ids are consecutive, so channel n maps to ElementCapability0
                    // plus n.
                    PropertyId id = (PropertyId)PropertyId.ElementCapability0 + channel;
                    int length = m_module.Property.GetLength(id) / 4;
                    if (length > 0)
                    {
                        int[] temp = new int[length];
                        m_module.Property.Get(id, length, temp);
                        return Array.ConvertAll<int, CounterCapability>(temp, delegate(int x)
                        {
                            return (CounterCapability)x;
                        });
                    }
                }
                return null;
            }
        }
        #endregion       
    }
}
