using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Automation.LordaVia
{
    /// <summary>
    ///  <para>DiCosintPort.</para>
    /// </summary>
    ///<para>
    ///  For some multi-channel DI device, we can start a COS D-In scan for the Port COS D-In feature.
    ///  In port COS function application,  the items which have been stored in the array DiCosintPort, 
    ///  then we can get each item by DioFeatures.DiCosintPorts indexer.
    ///</para>
    ///<seealso cref="DioFeatures.DiCosintPorts"/>
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class DiCosintPort
    {
        private DioCtrlBase m_owner;
        private DiCosintPortDataSet m_dataset;

        private IntPtr m_nativeObj;
        /// <summary>
        /// Index of this port's slot in the shared dataset Mask array; it must match the port's
        /// position in the native array.
        /// </summary>
        private int m_dataIdx;          // used in dataset

        // Constructors 
        internal DiCosintPort(DioCtrlBase owner, DiCosintPortDataSet dataset, int dataIdx, IntPtr nativeDiCosintPort)
        {
            m_owner = owner;
            m_dataset = dataset;
            m_nativeObj = nativeDiCosintPort;
            m_dataIdx = dataIdx;
        }
        public override string ToString()
        {
            return "";
        }


        /// <summary>
        /// <para>Gets the port id, one port is consist of a few channels.</para>
        ///   Please refer to LordaViaApi.chm for details of the DIO port.
        /// </summary>
        public Int32 Port
        {
            get
            {
                return TDiCosintPort.getPort(m_nativeObj);
            }
        }

        /// <summary>
        /// <para>Gets or Set : The channels in the port.</para>
        /// </summary>
        [System.ComponentModel.Description("The channels in the port which will be detected.")]
        public byte Mask
        {
            get
            {
                // Outside design time the native mask is authoritative and refreshes the cache. At
                // design time the cached value, which holds the restored settings, is returned as
                // it is.
                if (!m_owner.Designing)
                {
                    m_dataset.Mask[m_dataIdx] = TDiCosintPort.getMask(m_nativeObj);
                }
                return m_dataset.Mask[m_dataIdx];
            }
            set
            {
                // Edits are refused unless the owner is initialized and not in read-only access
                // mode.
                if (!m_owner.CanEditProperty)
                {
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy, "Property value cannot be edited at present!");
                }
                // The cache is written before the native object, so a design-time read returns the
                // new value even though it never consults the native side.
                m_dataset.Mask[m_dataIdx] = value;
                TDiCosintPort.setMask(m_nativeObj, value);
            }
        }
        
        
        
        /// <obsolete version="1.4.0">
        ///   The property is obsolete. Using Mask instead.
        /// </obsolete>
        [Browsable(false)]
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [System.Obsolete("The property is obsolete. Using 'Mask' instead.")]
        [System.ComponentModel.Description("The channels in the port which will be detected.")]
        public byte EnabledChannels
        {
            get { return Mask; }
            // Forwards to Mask, so the same edit check and cache update apply.
            set { Mask = value; }
        }
    }
}
