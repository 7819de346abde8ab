/*
 * Exposes per-channel analog output settings, namely the value range and two external reference
 * voltages, backed by a native channel array. AoChannelDataSet keeps a managed copy of those
 * settings. It fills that copy from the native array when constructed and writes it back through
 * SaveTo. Each AnalogChannel wraps one native channel handle and shares the controller's dataset,
 * indexing it by its channel number. Outside design mode the getters reread the native value into
 * the dataset before returning it, while in design mode they return the stored copy. Setters check
 * edit rights, run state and device feature limits, then update both the dataset and the native
 * channel.
 */
using System;

namespace Automation.LordaVia
{
    /// <summary>
    /// Managed copy of every channel's settings as parallel arrays, where index i holds channel i's
    /// values in all three arrays.
    /// </summary>
    internal class AoChannelDataSet
    {
        /// <summary>
        /// Value range per channel, stored as the integer of the ValueRange enum and cast back when
        /// written to the native side.
        /// </summary>
        public int[] VrgType;
        public double[] ExtRefBipolar;
        public double[] ExtRefUnipolar;

        /// <summary>
        /// The arrays are sized once here from the native array length. Later LoadFrom and SaveTo
        /// calls loop over the native length again, so they expect that length not to grow.
        /// </summary>
        public AoChannelDataSet(IntPtr nativeChannels)
        {
            Int32 arrayLen = TArray.getLength(nativeChannels);
            VrgType = new int[arrayLen];
            ExtRefBipolar = new double[arrayLen];
            ExtRefUnipolar = new double[arrayLen];
            LoadFrom(nativeChannels);
        }

        /// <summary>
        /// Copies each native channel's range and both reference voltages into the arrays at the
        /// same index, overwriting whatever was stored.
        /// </summary>
        public void LoadFrom(IntPtr nativeChannels)
        {
            for (int ch = 0; ch < TArray.getLength(nativeChannels); ch++)
            {
                IntPtr nativeChan = TArray.getItem(nativeChannels, ch);
                VrgType[ch] = (int)TAoChannel.getValueRange(nativeChan);
                ExtRefBipolar[ch] = TAoChannel.getExtRefBipolar(nativeChan);
                ExtRefUnipolar[ch] = TAoChannel.getExtRefUnipolar(nativeChan);
            }
        }

        /// <summary>
        /// Reverse of LoadFrom: pushes every stored value onto the matching native channel, casting
        /// the range from int back to ValueRange.
        /// </summary>
        public void SaveTo(IntPtr nativeChannels)
        {
            for (int ch = 0; ch < TArray.getLength(nativeChannels); ch++)
            {
                IntPtr nativeChan = TArray.getItem(nativeChannels, ch);
                TAoChannel.setValueRange(nativeChan, (ValueRange)VrgType[ch]);
                TAoChannel.setExtRefBipolar(nativeChan, ExtRefBipolar[ch]);
                TAoChannel.setExtRefUnipolar(nativeChan, ExtRefUnipolar[ch]);
            }
        }
    }

    /// <summary>
    /// Provides access to the Analog Output channel properties.
    /// </summary>
    public class AnalogChannel : IListableProperty
    {
        private AoCtrlBase m_owner;
        private AoChannelDataSet m_dataset;
        /// <summary>
        /// Handle of the single native channel this object reads and writes, while the dataset is
        /// shared with the other channels of the same controller.
        /// </summary>
        private IntPtr m_nativeObj;

        /// <summary>
        /// Only code inside the library creates instances. The owner supplies design mode, edit
        /// rights, run state and the feature limits used by the setters.
        /// </summary>
        internal AnalogChannel(AoCtrlBase owner, AoChannelDataSet dataset, IntPtr nativeChannel)
        {
            m_owner = owner;
            m_dataset = dataset;
            m_nativeObj = nativeChannel;
        }

        /// <summary>
        /// Returns an empty string, so the object's own text form is empty wherever it is printed.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        [System.ComponentModel.Browsable(false)]
        public int Channel
        {
            // Reads the channel number from the native channel on every access. The properties
            // below use it as the dataset index, so it must fall within the dataset arrays.
            get { return TAoChannel.getChannel(m_nativeObj); }
        }

        /// <summary>
        /// Gets or sets the value range of the channel.</summary>
        [System.ComponentModel.Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0", typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.Description("Range of the value.")]
        public ValueRange ValueRange
        {
            get
            {
                if (!m_owner.Designing)
                {
                    m_dataset.VrgType[this.Channel] = (int)TAoChannel.getValueRange(m_nativeObj);
                }
                return (ValueRange)m_dataset.VrgType[this.Channel];
            }
            set
            {
                // Checks run in a fixed order: edit rights, then run state, then the value against
                // the device's ValueRanges feature. Only after all three does the value go into
                // the dataset and then to the native channel.
                if (!m_owner.CanEditProperty)
                {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }
                if (m_owner.IsRunning())
                {
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                }

                DaqException.xthrow(Utils.CheckValue(m_owner.Features.ValueRanges, value));

                m_dataset.VrgType[this.Channel] = (int)value;
                TAoChannel.setValueRange(m_nativeObj, value);
            }
        }

        /// <summary>
        /// Specifies the external reference bipolar voltage Unit:V.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.ComponentModel.Browsable(false)]
        public double ExtRefBipolar
        {
            get
            {
                if (!m_owner.Designing)
                {
                    m_dataset.ExtRefBipolar[this.Channel] = TAoChannel.getExtRefBipolar(m_nativeObj);
                }
                return m_dataset.ExtRefBipolar[this.Channel];
            }
            set
            {
                if (!m_owner.CanEditProperty)
                {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }
                if (m_owner.IsRunning())
                {
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                }

                // The bounds come from the controller's ExternalRefRange feature and are
                // inclusive: for a range of 0..10, 10 is accepted and 10.5 raises
                // ErrorPropValueOutOfRange.
                MathInterval range = m_owner.Features.ExternalRefRange;
                // A range with both ends exactly zero is taken as "not supported", so the value is
                // rejected before any bounds check.
                if (range.Max == 0.0 && range.Min == 0.0)
                {
                    DaqException.xthrow(ErrorCode.ErrorPropNotSpted);
                }
                if (value < range.Min || value > range.Max)
                {
                    DaqException.xthrow(ErrorCode.ErrorPropValueOutOfRange);
                }

                m_dataset.ExtRefBipolar[this.Channel] = value;
                TAoChannel.setExtRefBipolar(m_nativeObj, value);
            }
        }

        /// <summary>
        /// Specifies the external reference unipolar voltage Unit:V.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.ComponentModel.Browsable(false)]
        public double ExtRefUnipolar
        {
            get
            {
                if (!m_owner.Designing)
                {
                    m_dataset.ExtRefUnipolar[this.Channel] = TAoChannel.getExtRefUnipolar(m_nativeObj);
                }
                return m_dataset.ExtRefUnipolar[this.Channel];
            }
            set
            {
                if (!m_owner.CanEditProperty)
                {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }
                if (m_owner.IsRunning())
                {
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                }

                // Same validation as ExtRefBipolar, because both voltages share the single
                // ExternalRefRange feature.
                MathInterval range = m_owner.Features.ExternalRefRange;
                if (range.Max == 0.0 && range.Min == 0.0)
                {
                    DaqException.xthrow(ErrorCode.ErrorPropNotSpted);
                }
                if (value < range.Min || value > range.Max)
                {
                    DaqException.xthrow(ErrorCode.ErrorPropValueOutOfRange);
                }

                m_dataset.ExtRefUnipolar[this.Channel] = value;
                TAoChannel.setExtRefUnipolar(m_nativeObj, value);
            }
        }

        [System.ComponentModel.Description("The scaling table of the channel.")]
        [System.ComponentModel.Browsable(false)]
        public MapFuncPiece[] ScaleTable
        {
            get
            {   
                // Goes straight to the native channel on every read, with no dataset copy and no
                // design-mode branch.
                return TAoChannel.getScaleTable(m_nativeObj);
            }
            set
            {
                // This setter checks edit rights only, and the table goes straight to the native
                // channel without being kept in the dataset.
                if (!m_owner.CanEditProperty)
                {
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy, "Property value cannot be edited at present!");
                }
                TAoChannel.setScaleTable(m_nativeObj, value);
            }
        }

        /// <summary>
        /// Supplies the designer's value list: only the ValueRange property gets items, built from
        /// the device's ValueRanges feature, and any other property gets null. Expects context and
        /// its PropertyDescriptor to be non-null.
        /// </summary>
        public virtual object[] GetSupportedValues(System.ComponentModel.ITypeDescriptorContext context)
        {
            if (context.PropertyDescriptor.Name == "ValueRange")
            {
                return ListablePropertyItem.BuildItems(m_owner.Features.ValueRanges);
            }

            return null;
        }
    }

    /// <summary>
    /// Provides access to an Analog Output channel.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class AoChannel : AnalogChannel
    {
        /// <summary>
        /// Passes everything to AnalogChannel unchanged, and AoChannel adds no members of its own.
        /// </summary>
        internal AoChannel(AoCtrlBase ctrl, AoChannelDataSet dataset, IntPtr nativeChan)
            : base(ctrl, dataset, nativeChan)
        { }
    }
}
