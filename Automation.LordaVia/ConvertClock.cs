/*
 * Exposes a controller's convert clock source and rate, backed by a native convert clock handle.
 * ConvertClockDataSet holds a managed copy, filled on construction and written back by SaveTo.
 * ConvertClock shares that copy and, outside design mode, rereads the native values before
 * returning them. Setters refuse changes while the owner is running. They take their limits from a
 * feature whose name depends on whether the owner is a BufferedDiCtrl, a BufferedDoCtrl or another
 * controller. A source outside the allowed list is rejected, while an out-of-range rate is clamped
 * to the nearest bound.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace Automation.LordaVia
{
    /// <summary>
    /// Managed copy of the clock's source and rate, loaded from the native clock as soon as it is
    /// created.
    /// </summary>
    internal class ConvertClockDataSet
    {
        public SignalDrop Source;
        public double Rate;

        public ConvertClockDataSet(IntPtr nativeConvertClock)
        {
            LoadFrom(nativeConvertClock);
        }

        public void LoadFrom(IntPtr nativeConvertClock)
        {
            this.Source = TConvertClock.getSource(nativeConvertClock);
            this.Rate = TConvertClock.getRate(nativeConvertClock);
        }

        public void SaveTo(IntPtr nativeConvertClock)
        {
            // Writes the source first, then the rate, onto the native clock.
            TConvertClock.setSource(nativeConvertClock, this.Source);
            TConvertClock.setRate(nativeConvertClock, this.Rate);
        }
    }

    /// <summary>
    /// ExpandableObjectConverter lets a property grid show Source and Rate as nested entries under
    /// the clock.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ConvertClock : IListableProperty
    {
        private DaqCtrlBase m_owner;
        private ConvertClockDataSet m_dataset;
        private IntPtr m_nativeObj;

        /// <summary>
        /// The owner is a general DaqCtrlBase, and its runtime type decides which feature names the
        /// setters read.
        /// </summary>
        internal ConvertClock(DaqCtrlBase owner, ConvertClockDataSet dataset, IntPtr nativeConvertClock)
        {
            m_owner = owner;
            m_dataset = dataset;
            m_nativeObj = nativeConvertClock;
        }

        public override string ToString()
        {
            // Returns an empty string, so the object's own text form is empty wherever it is
            // printed.
            return "";
        }

        [Description("The source of convert clock.")]
        [Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0", typeof(UITypeEditor))]
        public SignalDrop Source
        {
            get
            {
                if (!m_owner.Designing)
                {
                    m_dataset.Source = TConvertClock.getSource(m_nativeObj);
                }
                return m_dataset.Source;
            }
            set
            {
                if (m_owner.IsRunning())
                {
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                }

                // Feature name by owner type: BufferedDiCtrl reads DiConvertClockSources,
                // BufferedDoCtrl reads DoConvertClockSources, and any other controller reads
                // ConvertClockSources. The result is cast to SignalDrop[].
                SignalDrop[] vals;
                if (m_owner is BufferedDiCtrl)
                {
                    vals = (SignalDrop[])m_owner.ReadFeature("DiConvertClockSources");
                }
                else if (m_owner is BufferedDoCtrl)
                {
                    vals = (SignalDrop[])m_owner.ReadFeature("DoConvertClockSources");
                }
                else
                {
                    vals = (SignalDrop[])m_owner.ReadFeature("ConvertClockSources");
                }
                // The value must pass CheckValue against that list before the dataset and the
                // native clock are updated.
                DaqException.xthrow(Utils.CheckValue(vals, value));

                m_dataset.Source = value;
                TConvertClock.setSource(m_nativeObj, value);
            }
        }

        [Description("The convert clock rate of each channel(AI/AO) or port(DI/DO).")]
        public double Rate
        {
            get
            {
                if (!m_owner.Designing)
                {
                    m_dataset.Rate = TConvertClock.getRate(m_nativeObj);
                }
                return m_dataset.Rate;
            }
            set
            {
                if (m_owner.IsRunning())
                {
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                }
                MathInterval range;
                if (m_owner is BufferedDiCtrl)
                {
                    range = (MathInterval)m_owner.ReadFeature("DiConvertClockRange");
                    
                }
                else if (m_owner is BufferedDoCtrl)
                {
                    range = (MathInterval)m_owner.ReadFeature("DoConvertClockRange");
                }
                else
                {
                    range = (MathInterval)m_owner.ReadFeature("ConvertClockRange");
                }
                // Out-of-range rates are clamped, not rejected: with a range of 1..1000, 5000 is
                // stored as 1000 and 0.5 as 1.
                if (value < range.Min)
                {
                    value = range.Min;
                }
                else if (value > range.Max)
                {
                    value = range.Max;
                }

                // The clamped value is what the dataset and the native clock receive, so reading
                // Rate back can differ from the value assigned.
                m_dataset.Rate = value;
                TConvertClock.setRate(m_nativeObj, value);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("The property is obsolete. Using 'Rate' instead.")]
        [Description("The convert clock rate of each channel.")]
        [Browsable(false)]
        public double RatePerChannel
        {
            // Forwards both ways to Rate, including its clamping and run-state check.
            get { return this.Rate; }
            set { this.Rate = value; }
        }

        /// <summary>
        /// The designer list uses the same sources feature as the Source setter for the controller
        /// kind.
        /// </summary>
        object[] IListableProperty.GetSupportedValues(ITypeDescriptorContext context)
        {
            // Stays null for any property other than Source, or when the feature read gives null.
            // In either case null is returned instead of an item list.
            object vals = null;

            string name = context.PropertyDescriptor.Name;
            if (name == "Source")
            {
                vals = m_owner.ReadFeature(m_owner is BufferedDiCtrl ? "DiConvertClockSources"
                    : m_owner is BufferedDoCtrl ? "DoConvertClockSources" : "ConvertClockSources");
            }

            if (vals == null)
            {
                return null;
            }

            return ListablePropertyItem.BuildItems(vals);
        }
    }

}
