using System;
using System.ComponentModel;

namespace Automation.LordaVia
{
    /// <summary>
    /// Managed copy of the record (buffer) settings. It holds values in design mode and moves them
    /// to or from the native object.
    /// </summary>
    internal class RecordDataSet
    {
        public int SectionLength;
        public int SectionCount;
        public int Cycles;

        /// <summary>
        /// Loads at once, so the cache starts out equal to the native record rather than zeroed.
        /// </summary>
        public RecordDataSet(IntPtr nativeRecord)
        {
            LoadFrom(nativeRecord);
        }

        public void LoadFrom(IntPtr nativeRecord)
        {
            SectionLength = TRecord.getSectionLength(nativeRecord);
            SectionCount = TRecord.getSectionCount(nativeRecord);
            Cycles = TRecord.getCycles(nativeRecord);
        }

        public void SaveTo(IntPtr nativeRecord)
        {
            TRecord.setSectionLength(nativeRecord, SectionLength);
            TRecord.setSectionCount(nativeRecord, SectionCount);
            TRecord.setCycles(nativeRecord, Cycles);
        }
    }

    /// <summary>
    /// Buffer settings of a buffered control: section length, section count and cycles.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class Record
    {
        private DaqCtrlBase m_owner;
        private RecordDataSet m_dataset;
        private IntPtr m_nativeObj;

        internal Record(DaqCtrlBase owner, RecordDataSet dataset, IntPtr nativeRecord)
        {
            m_owner = owner;
            m_dataset = dataset;
            m_nativeObj = nativeRecord;
        }

        /// <summary>
        /// Empty so the expandable row shows no summary text of its own; the three settings appear
        /// as its child rows.
        /// </summary>
        public override string ToString() { return ""; }

        [Description("The length of data section, in samples.")]
        public int SectionLength
        {
            get
            {
                // Outside design mode the native value is read back first and cached, so the cache
                // follows changes made on the native side; in design mode only the cache is used.
                if (!m_owner.Designing)
                    m_dataset.SectionLength = TRecord.getSectionLength(m_nativeObj);
                return m_dataset.SectionLength;
            }
            set
            {
                // Refused with ErrorFuncBusy while the owner runs. Otherwise the cache and the
                // native record both take the value, so a value set in design mode is still there
                // for SaveTo.
                if (m_owner.IsRunning())
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                m_dataset.SectionLength = value;
                TRecord.setSectionLength(m_nativeObj, value);
            }
        }

        [Description("The count of data section.")]
        public int SectionCount
        {
            get
            {
                if (!m_owner.Designing)
                    m_dataset.SectionCount = TRecord.getSectionCount(m_nativeObj);
                return m_dataset.SectionCount;
            }
            set
            {
                if (m_owner.IsRunning())
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                m_dataset.SectionCount = value;
                TRecord.setSectionCount(m_nativeObj, value);
            }
        }

        [Description("The cyclic count, zero for infinitely running.")]
        public int Cycles
        {
            get
            {
                if (!m_owner.Designing)
                    m_dataset.Cycles = TRecord.getCycles(m_nativeObj);
                return m_dataset.Cycles;
            }
            set
            {
                if (m_owner.IsRunning())
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                m_dataset.Cycles = value;
                TRecord.setCycles(m_nativeObj, value);
            }
        }
    }
}
