/*
 * Holds and applies the scan-port settings of a buffered digital control. ScanPortDataSet mirrors
 * the native scan-port object and copies it in bulk through LoadFrom and SaveTo. ScanPort is the
 * property-grid face of the same settings: at runtime its getters refresh the shared data set from
 * native, and in the designer they return the stored values. Its setters throw while the owner is
 * running and clamp or override values before writing them to both the data set and native.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing.Design;

namespace Automation.LordaVia
{
    internal class ScanPortDataSet
    {
        public int PortStart;
        public int PortCount;
        public int SectionLength;
        public int SectionCount;
        public int Cycles;
        public Byte[] PortMap;

        public ScanPortDataSet(IntPtr nativeScanPort, int portMapLen)
        {
            // A zero length leaves PortMap null. LoadFrom and SaveTo then skip the map, and the
            // ScanPort.PortMap setter rejects writes with ErrorPropReadOnly.
            if (portMapLen != 0) PortMap = new Byte[portMapLen];
            LoadFrom(nativeScanPort);
        }

        /// <summary>
        /// Copies every field from the native scan port into this object.
        /// </summary>
        public void LoadFrom(IntPtr nativeScanPort)
        {
            PortStart = TScanPort.getPortStart(nativeScanPort);
            PortCount = TScanPort.getPortCount(nativeScanPort);
            SectionLength = TScanPort.getSectionLength(nativeScanPort);
            SectionCount = TScanPort.getSectionCount(nativeScanPort);
            Cycles = TScanPort.getCycles(nativeScanPort);

            if (PortMap != null)
                TScanPort.getPortMap(nativeScanPort, PortMap.Length, PortMap);
        }


        /// <summary>
        /// Writes every field from this object to the native scan port, in the same order LoadFrom
        /// reads them.
        /// </summary>
        public void SaveTo(IntPtr nativeScanPort)
        {
            TScanPort.setPortStart(nativeScanPort, PortStart);
            TScanPort.setPortCount(nativeScanPort, PortCount);
            TScanPort.setSectionLength(nativeScanPort, SectionLength);
            TScanPort.setSectionCount(nativeScanPort, SectionCount);
            TScanPort.setCycles(nativeScanPort, Cycles);

            if (PortMap != null)
                TScanPort.setPortMap(nativeScanPort, PortMap.Length, PortMap);
        }
    }

    /*-------------------------------------------------------------
     * ScanPort class
     *-------------------------------------------------------------*/
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ScanPort : IListableProperty
    {
        private DaqCtrlBase m_owner;
        private ScanPortDataSet m_dataset;
        /// <summary>
        /// The owner supplies the Designing and IsRunning state and the features used for clamping.
        /// The data set is shared with whatever else holds it.
        /// </summary>
        private IntPtr m_nativeObj;

        internal ScanPort(DaqCtrlBase owner, ScanPortDataSet dataset, IntPtr nativeScanPort)
        {
            m_owner = owner;
            m_dataset = dataset;
            m_nativeObj = nativeScanPort;
        }

        /// <summary>
        /// An empty string means the property grid shows no summary for the collapsed object.
        /// </summary>
        public override string ToString() { return ""; }

        [Description("The start port to scan.")]
        [Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0", typeof(UITypeEditor))]
        public int PortStart
        {
            get
            {
                if (!m_owner.Designing)
                    m_dataset.PortStart = TScanPort.getPortStart(m_nativeObj);
                return m_dataset.PortStart;
            }
            set
            {
                if (m_owner.IsRunning())
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                // Clamped to 0 through PortCount feature minus one. With a PortCount feature of 4,
                // -1 becomes 0 and 7 becomes 3.
                if (value < 0)
                    value = 0;
                else
                {
                    int uBound = (int)m_owner.ReadFeature("PortCount");
                    if (value >= uBound)
                        value = uBound - 1;
                }
                m_dataset.PortStart = value;
                TScanPort.setPortStart(m_nativeObj, value);
            }
        }

        [Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0", typeof(UITypeEditor))]
        [Description("The port count to scan.")]
        public int PortCount
        {
            get
            {
                if (!m_owner.Designing)
                    m_dataset.PortCount = TScanPort.getPortCount(m_nativeObj);
                return m_dataset.PortCount;
            }
            set
            {
                if (m_owner.IsRunning())
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                // Clamped to 1 through the PortCount feature. With a feature of 4, 0 becomes 1 and
                // 9 becomes 4.
                int LoBound = 1;
                if (value < LoBound)
                    value = LoBound;
                int uBound = (int)m_owner.ReadFeature("PortCount");
                if (value > uBound)
                    value = uBound;
                m_dataset.PortCount = value;
                TScanPort.setPortCount(m_nativeObj, value);
            }
        }
        [Description("The length of data section, in samples.")]
        public int SectionLength
        {
            get
            {
                if (!m_owner.Designing)
                    m_dataset.SectionLength = TScanPort.getSectionLength(m_nativeObj);
                return m_dataset.SectionLength;
            }
            set
            {
                if (m_owner.IsRunning())
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                // Stored and written without range checks.
                m_dataset.SectionLength = value;
                TScanPort.setSectionLength(m_nativeObj, value);
            }
        }
        [Description("The count of data section.")]
        public int SectionCount
        {
            get
            {
                if (!m_owner.Designing)
                    m_dataset.SectionCount = TScanPort.getSectionCount(m_nativeObj);
                return m_dataset.SectionCount;
            }
            set
            {
                if (m_owner.IsRunning())
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                // Stored and written without range checks.
                m_dataset.SectionCount = value;
                TScanPort.setSectionCount(m_nativeObj, value);
            }
        }
        [Description("The cyclic count, zero for infinitely running.")]
        public int Cycles
        {
            get
            {
                if (!m_owner.Designing)
                    m_dataset.Cycles = TScanPort.getCycles(m_nativeObj);
                return m_dataset.Cycles;
            }
            set
            {
                if (m_owner.IsRunning())
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                // Only a BufferedDiCtrl or BufferedDoCtrl whose device reports retriggering
                // support keeps the requested count. Every other owner has Cycles forced to 1.
                bool Supported = false;
                if (m_owner is BufferedDiCtrl)
                    Supported = (bool)m_owner.ReadFeature("DiRetriggerable");
                else if (m_owner is BufferedDoCtrl)
                    Supported = (bool)m_owner.ReadFeature("DoRetriggerable");
                if (!Supported) value = 1;
                m_dataset.Cycles = value;
                TScanPort.setCycles(m_nativeObj, value);
            }
        }

        [Description("The ports to scan. This property is supported by some device.")]
        public Byte[] PortMap
        {
            get
            {
                Byte[] portMap = null;
                // Returns null when the device has no port map. Otherwise it returns a copy, so
                // edits to the returned array do not reach the data set.
                if (m_dataset.PortMap != null)
                {
                    if (!m_owner.Designing)
                        TScanPort.getPortMap(m_nativeObj, m_dataset.PortMap.Length, m_dataset.PortMap);
                    portMap = new Byte[m_dataset.PortMap.Length];
                    m_dataset.PortMap.CopyTo(portMap, 0);
                }
                return portMap;
            }
            set
            {
                if (m_owner.IsRunning())
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                if (m_dataset.PortMap == null)
                    DaqException.xthrow(ErrorCode.ErrorPropReadOnly);
                // Only the overlapping part is copied. With a 4-entry map and a 2-entry value,
                // entries 2 and 3 keep their previous contents.
                Array.Copy(value, m_dataset.PortMap, Math.Min(value.Length, m_dataset.PortMap.Length));
                TScanPort.setPortMap(m_nativeObj, m_dataset.PortMap.Length, m_dataset.PortMap);
                if (!m_owner.Designing)
                    TScanPort.setPortMap(m_nativeObj, m_dataset.PortMap.Length, m_dataset.PortMap);
            }
        }

        #region IListableProperty member
        object[] IListableProperty.GetSupportedValues(ITypeDescriptorContext context)
        {
            // Property names other than PortStart and PortCount leave item null, and null is
            // returned.
            object item = null;
            string propertyName = context.PropertyDescriptor.Name;
            switch (propertyName)
            {
                case "PortStart":
                    // With a PortCount feature of 3, PortStart offers 0, 1 and 2.
                    Int32[] portStartList = new Int32[(int)m_owner.ReadFeature("PortCount")];
                    for (int i = 0; i < portStartList.Length; i++) portStartList[i] = i;
                    item = portStartList;
                    break;
                case "PortCount":
                    // With a PortCount feature of 3, PortCount offers 1, 2 and 3.
                    Int32[] portCountList = new Int32[(int)m_owner.ReadFeature("PortCount")];
                    for (int i = 0; i < portCountList.Length; i++) portCountList[i] = i + 1;
                    item = portCountList;
                    break;

            }
            if (item == null)
                return null;
            return ListablePropertyItem.BuildItems(item);
        }
        #endregion
    }
}
