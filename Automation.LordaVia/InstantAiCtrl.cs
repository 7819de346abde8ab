using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Automation.LordaVia
{
    /// <summary>
    /// This control offers the interface to read data from instant 
    /// analog input channels.
    /// </summary>
    /// <remarks>
    /// Using this control, you can read the analog input data by 
    /// calling method Read(). 
    /// 
    /// This control provides properties that you can use to determine the 
    /// AI features of your device, for example, the channel count, speed 
    /// type, value ranges, and so on. You can check the status of this 
    /// control by the property: State.
    /// </remarks>
    [ToolboxItem(true)]
    [Designer("Automation.LordaVia.Design.InstantAiDesigner, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0")]
    [DesignTimeVisible(true)]
    [DefaultProperty("SelectedDevice")]
    [ToolboxBitmap(typeof(InstantAiCtrl), "Icon.InstantAiCtrl.bmp")]
    public
    class InstantAiCtrl : AiCtrlBase
    {
        public InstantAiCtrl()
        {
            NativeCtrl = TDaqCtrlBase.Create(Scenario.SceInstantAi);
        }

        public InstantAiCtrl(IContainer container)
            : base(container)
        {
            NativeCtrl = TDaqCtrlBase.Create(Scenario.SceInstantAi);
        }

        //Module properties
        #region Module properties
        /// <summary>
        /// CJC(Cold Junction Compensation) settings.
        /// </summary>
        [Description("CJC(Cold Junction Compensation) settings.")]
        public CjcSetting Cjc
        {
            get
            {
                // Null when uninitialized or when the device has no thermocouple support, so
                // callers must check before use.
                if (!Initialized || !Features.ThermoSupported)
                {
                    return null;
                }

                if (m_cjc == null)
                {
                    // The native pointer is read on first access; the wrapper shares m_cjcDataset,
                    // which is null if InitializeControl found no CJC object.
                    nint pCjc = TInstantAiCtrl.getCjc(NativeCtrl);
                    m_cjc = new CjcSetting(this, m_cjcDataset, pCjc);
                }

                return m_cjc;
            }
        }

        /// <summary>
        /// This property is hidden and only used by Measurement Studio runtime library.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public double AutoConvertClockRate
        {
            get { return TInstantAiCtrl.getAutoConvertClockRate(NativeCtrl); }
            set
            {
                // These hidden setters refuse writes whenever CanEditProperty is false and throw
                // ErrorFuncBusy with a message.
                if (!CanEditProperty)
                {
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy, "Property value cannot be edited at present!");
                }
                TInstantAiCtrl.setAutoConvertClockRate(NativeCtrl, value);
            }
        }

        /// <summary>
        /// This property is hidden and only used by Measurement Studio runtime library.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public int AutoConvertChannelStart
        {
            get { return TInstantAiCtrl.getAutoConvertChannelStart(NativeCtrl); }
            set
            {
                if (!CanEditProperty)
                {
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy, "Property value cannot be edited at present!");
                }
                TInstantAiCtrl.setAutoConvertChannelStart(NativeCtrl, value);
            }
        }

        /// <summary>
        /// This property is hidden and only used by Measurement Studio runtime library.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int AutoConvertChannelCount
        {
            get { return TInstantAiCtrl.getAutoConvertChannelCount(NativeCtrl); }
            set
            {
                if (!CanEditProperty)
                {
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy, "Property value cannot be edited at present!");
                }
                TInstantAiCtrl.setAutoConvertChannelCount(NativeCtrl, value);
            }
        }
        #endregion

        #region Synchronized methods
        /// <summary>
        /// Read a sample from specific analog input channel.
        /// </summary>
        /// <param name="ch">The channel number to read.</param>
        /// <param name="dataScaled">The sample result identifying the channel. The return data is
        /// the scaled data of type doulbe without unit, and the unit is identified by <see cref="AiChannel.ValueUnit"/>.
        /// </param>
        /// <returns>Error code for this method.</returns>
        public
        unsafe ErrorCode Read(int ch, out double dataScaled)
        {
            // The out parameter is pinned so native code can write the single scaled value
            // directly into it.
            fixed (double* pDataScaled = &dataScaled)
            {
                // A count of 1 reads just channel ch; null skips raw data and returns only scaled
                // data.
                return TInstantAiCtrl.ReadAny(NativeCtrl, ch, 1, null, pDataScaled);
            }
        }

        /// <summary>
        /// Read a sample from specific analog input channels.
        /// </summary>
        /// <param name="chStart">The channel number from which to start.</param>
        /// <param name="chCount">The count of channel to operate.</param>
        /// <param name="dataScaled">Received scaled data</param>
        /// <returns>Error code for this method.</returns>
        /// <remarks>
        /// This method reads a sample of the specified count of channels
        /// starting from the specified channel number as an array. The data array result is the
        /// scaled data which is the voltage value in double type, and the unit is
        /// identified by property <see cref="AiChannel.ValueUnit"/>.
        /// 
        /// Notes:
        /// If the count of analog input channel is used by multiple instance of Automation.Lordavia.InstantAiCtrl 
        /// which are running simultaneously in an application program, 
        /// it is necessary to ensure that the channel count does not exceed the max channel 
        /// count of the device.
        /// 
        ///   eg:
        ///   when max channel count of the device is 8, instance A and B are running simultaneously in an
        ///   application program, it is not allowed to set instance A with a channel count as 4, while setting
        ///   instance B with a channel count as 8;
        /// </remarks>
        public
        unsafe ErrorCode Read(int chStart, int chCount, double[] dataScaled)
        {
            // The array must hold at least chCount values, because native code writes through the
            // pinned pointer without a managed bounds check.
            fixed (double* pDataScaled = dataScaled)
            {
                return TInstantAiCtrl.ReadAny(NativeCtrl, chStart, chCount, null, pDataScaled);
            }
        }

        /// <summary>
        /// Read a sample from specific analog input channels, raw and scaled.
        /// </summary>
        /// <param name="chStart">The channel number from which to start.</param>
        /// <param name="chCount">The count of channel to operate.</param>
        /// <param name="dataRaw">Received raw data, or null</param>
        /// <param name="dataScaled">Received scaled data, or null</param>
        /// <returns>Error code for this method.</returns>
        public
        unsafe ErrorCode Read(int chStart, int chCount, short[] dataRaw, double[] dataScaled)
        {
            fixed (short* pDataRaw = dataRaw)
            fixed (double* pDataScaled = dataScaled)
            {
                return TInstantAiCtrl.ReadAny(NativeCtrl, chStart, chCount, pDataRaw, pDataScaled);
            }
        }
        #endregion

        //Override from super class 
        #region Override from super class
        protected override
        bool InitializeControl()
        {
            if (!base.InitializeControl())
                return false;

            nint pCjc = TInstantAiCtrl.getCjc(NativeCtrl);
            // Devices without CJC return a null pointer; the data set then stays null.
            if (pCjc != IntPtr.Zero)
            {
                m_cjcDataset = new CjcDataSet(pCjc);
            }

            return true;
        }

        protected override
        void DeinitializeControl()
        {
            // The wrapper and data set belong to the released device and are cleared before the
            // base teardown.
            m_cjc = null;
            m_cjcDataset = null;

            base.DeinitializeControl();
        }

        internal
        override void SerializeControl(SerializationInfo info, StreamingContext context)
        {
            base.SerializeControl(info, context);

            if (!Initialized || SelectedDevice.DeviceMode == AccessMode.ModeRead)
                return;

            // CJC values are written only for thermocouple-capable devices, matching the Cjc
            // property.
            if (Features.ThermoSupported)
            {
                info.AddValue("cjcChannel", m_cjcDataset.Channel);
                info.AddValue("cjcValue", m_cjcDataset.Value);
                info.AddValue("cjcUpdateFreq", m_cjcDataset.UpdateFreq);
            }
        }

        internal
        override void DeserializeControl(SerializationInfo info, StreamingContext context)
        {
            base.DeserializeControl(info, context);

            if (!Initialized || SelectedDevice.DeviceMode == AccessMode.ModeRead)
                return;

            nint pCjc = TInstantAiCtrl.getCjc(NativeCtrl);
            // With no native CJC object, there is nowhere to restore the values, so loading stops
            // here.
            if (pCjc == IntPtr.Zero)
                return;

            // Older saved data may lack CJC entries; the resulting SerializationException is
            // ignored and the device keeps its current settings.
            try
            {
                m_cjcDataset.Channel = info.GetInt32("cjcChannel");
                m_cjcDataset.Value = info.GetDouble("cjcValue");
                m_cjcDataset.UpdateFreq = info.GetDouble("cjcUpdateFreq");
                m_cjcDataset.SaveTo(pCjc);
            }
            catch (SerializationException) { }
        }
        #endregion
 
        //Generated member variables
        #region Generated member variabled
        private CjcSetting m_cjc;
        private CjcDataSet m_cjcDataset;
        #endregion
    }
}
