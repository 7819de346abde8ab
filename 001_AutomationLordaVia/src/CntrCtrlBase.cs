using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.ComponentModel;

namespace Automation.LordaVia
{
    #region CntrCtrlBase

    /// <summary>
    /// Counter control class, impletment of flowing functions
    /// </summary>
    [DesignTimeVisible(false)]
    [ToolboxItem(false)]
    public partial class CntrCtrlBase : DeviceCtrlBase, IListableProperty, INoiseFilterChannel
    {
        #region fields

        /// <summary>
        /// Select a specific channel to program and access the associated resource.
        /// </summary>
        private int m_channel = -1;

        /// <summary>
        /// A flag to indicate whether the selected channel should work or not
        /// </summary>
        private bool m_enabled;

        /// <summary>
        /// A counter must hold 8 channels at most.
        /// </summary>
        public const int CNTR_COUNT_MAX = 8;

        /// <summary>
        /// A count filter device.
        /// </summary>
        private NoiseFilterChannel m_noiseFilter = null;

        #endregion

        #region construction

        /// <summary>
        /// Construct a counter control.
        /// </summary>
        public CntrCtrlBase()
        {
        }

        /// <summary>
        /// Initializes a new instance of the counter control with a specified container.
        /// </summary>
        /// <param name="container">An container object which includes the control.</param>
        public CntrCtrlBase(IContainer container)
            : base(container)
        {
        }

        #endregion

        #region common properties

        /// <summary>
        /// Gets or sets the selected channel to work.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("The selected channel.")]
        [Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia.Design, Version=1.0.1.0, Culture=neutral, PublicKeyToken=463f5928d60183a0",
            typeof(System.Drawing.Design.UITypeEditor))]
        public int Channel
        {
            // -1 means no channel is selected.
            get
            {
                return m_channel;
            }
            set
            {
                // Checked first because the range and capability checks below read device
                // properties.
                if (!Initialized) // Not initialized
                {
                    throw new Exception(ErrorCode.ErrorDeviceNotOpened.ToString());
                }
                // A negative value skips the checks and deselects the channel, which the code
                // below handles.
                if (value >= 0) // Check now when want to get valid resource.
                {
                    if (value >= GetFeatures().ChannelCountMax)
                    {
                        throw new Exception(ErrorCode.ErrorParamOutOfRange.ToString());
                    }
                    if (!IsCntrFuncSpted(value, WantedCapability()))
                    {
                        throw new Exception(ErrorCode.ErrorFuncNotSpted.ToString());
                    }
                }

                // Setting the same channel again does nothing, so the running counter is not
                // restarted.
                if (m_channel != value)
                {
                    // The old channel is stopped and deinitialized before the index changes,
                    // because both calls act on the channel that is current when they run.
                    StartCounter(false);
                    InitializeCounter(false);

                    m_channel = value;
                    if (m_channel >= 0)
                    {
                        // Loads the new channel's settings from the device before starting, so the
                        // start writes back the device values and not those of the old channel.
                        InitializeCounter(true);
                        ErrorCode errorCode = StartCounter(true);
                        if (errorCode != ErrorCode.Success)
                        {
                            throw new Exception(errorCode.ToString());
                        }
                    }
                    // The filter object is tied to one channel index, so it is dropped and built
                    // again on next access.
                    m_noiseFilter = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets a flag to indicate whether the selected channel should work or not.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Enables the counter function.")]
        public bool Enabled
        {
            get
            {
                return m_enabled;
            }
            set
            {
                // Needs a selected channel, because StartCounter acts on the current channel.
                if (!Initialized || m_channel < 0)
                {
                    throw new Exception(ErrorCode.ErrorFuncNotInited.ToString());
                }
                if (m_enabled != value)
                {
                    m_enabled = value;
                    // Called on both true and false: StartCounter resets any running count and
                    // starts again only when Enabled is true, so turning it off stops the counter.
                    ErrorCode errorCode = StartCounter(true);
                    if (errorCode != ErrorCode.Success)
                    {
                        throw new Exception(errorCode.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Gets a noisefilter device.
        /// </summary>
        public NoiseFilterChannel NoiseFilter
        {
            get
            {
                // Returns null instead of throwing when there is no device, no channel or no
                // filter support.
                if (!Initialized || m_channel < 0 || !GetFeatures().NoiseFilterSupported)
                {
                    return null;
                }
                if (m_noiseFilter == null)
                {
                    // Built lazily and cached until the channel changes or the control is
                    // deinitialized.
                    m_noiseFilter = new NoiseFilterChannel(this, m_channel);
                }
                return m_noiseFilter;
            }
        }

        #endregion

        #region base overrider

        /// <summary>
        /// Birds a module type which describes a module the control need while try to select a valid device.
        /// The derived control class must implement this method to return its own specific module type.
        /// </summary>
        /// <returns>the module type which must be supported by current control</returns>
        protected override ModuleType SptedType()
        {
            return ModuleType.DaqCounter;
        }

        /// <summary>
        /// Birds an access mode array which describes the access modes what control need while try to select a valid device.
        /// The derived control class must implement this method to return its own specific access modes.
        /// </summary>
        /// <returns>access mode array which be expected by current control</returns>
        protected override AccessMode[] SptedModes()
        {
            // The device must be opened with write access, with or without reset.
            return new AccessMode[] { AccessMode.ModeWrite, AccessMode.ModeWriteWithReset };
        }

        /// <summary>
        /// This method is used for being called by SelectDevice method to check whether
        /// a selected device module is suitable or not. A driver can be selected means the
        /// selected device is suitable.
        /// </summary>
        /// <param name="module">device module(DAQ,SS,CNT module) to be checked</param>
        /// <returns>true for suitable and false for unsuitable</returns>
        /// <remarks>
        /// Please call the SelectDevice(DeviceInformation info) or SelectDevice(params)
        /// method only in the implementation while testing whether a device is valid or not.
        /// </remarks>
        protected override bool IsSuitable(LordaViaModule module)
        {
            if (!(module is LordaViaCntr))
            {
                return false;
            }
            int nChCount = 0;
            // The property gives the highest channel index, so a count is one more; if the read
            // fails, nChCount stays 0 and no channel is found.
            if (module.Property.Get(PropertyId.CFG_FeatureChannelNumberMax, out nChCount) == 0)
            {
                nChCount++;//DeviceProperty.WriteRange(0,N-1),so N = N + 1;
            }
            CounterCapabilityIndexer capbData = new CounterCapabilityIndexer(module as LordaViaCntr);
            for (int ch = 0; ch < nChCount; ch++)
            {
                CounterCapability[] caps = capbData[ch];
                // The device is suitable when any one channel offers the wanted capability.
                if (caps != null && Array.IndexOf(caps, WantedCapability()) >= 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Initializes the control.
        /// </summary>
        /// <returns>true to continue the initialize process while returns true, otherwise end it.</returns>
        protected override bool InitializeControl()
        {
            if (!base.InitializeControl())
            {
                return false;
            }
            // A device with no counter channels fails initialization.
            if (GetFeatures().ChannelCountMax == 0) // 0 channel
            {
                return false;
            }

            // No channel is selected after initialization, so a caller must set Channel before
            // Enabled or the operation properties.
            m_channel = -1; // no channel selected
            m_enabled = false;
            return true;
        }

        /// <summary>
        /// Deinitializes the control.
        /// </summary>
        protected override void DeinitializeControl()
        {
            // Stop before deinitialize, the same order the Channel setter uses, and both before
            // the channel index is cleared.
            StartCounter(false);
            InitializeCounter(false);

            m_channel = -1; // no channel selected
            m_enabled = false;
            m_noiseFilter = null;
         
            base.DeinitializeControl();
        }

        /// <summary>
        /// Serializes the control
        /// </summary>
        /// <param name="info">
        /// <see cref="System.Runtime.Serialization.SerializationInfo">
        /// SerializationInfo
        /// </see>
        /// to populate with data.
        /// </param>
        /// <param name="context">
        /// <see cref="System.Runtime.Serialization.StreamingContext">
        /// StreamingContext
        /// </see> 
        /// for the destination of this serialization.
        /// </param>
        internal override void SerializeControl(SerializationInfo info, StreamingContext context)
        {
            base.SerializeControl(info, context);
            // Nothing is saved when uninitialized or when the device runs in master mode;
            // DeserializeControl skips the same cases, so the keys stay matched.
            if (!Initialized || SelectedDevice.DeviceMode == OperationMode.Master)
            {
                return;
            }
            info.AddValue("channel", m_channel);
            info.AddValue("enabled", m_enabled);
        }

        /// <summary>
        /// Deserializes the control
        /// </summary>
        /// <param name="info">
        /// <see cref="System.Runtime.Serialization.SerializationInfo">
        /// SerializationInfo
        /// </see>
        /// to populate with data.
        /// </param>
        /// <param name="context">
        /// <see cref="System.Runtime.Serialization.StreamingContext">
        /// StreamingContext
        /// </see> 
        /// for the destination of this serialization.
        /// </param>
        internal override void DeserializeControl(SerializationInfo info, StreamingContext context)
        {
            base.DeserializeControl(info, context);
            if (!Initialized || SelectedDevice.DeviceMode == OperationMode.Master)
            {
                return;
            }
            try
            {
                // A missing key raises SerializationException, which is ignored, so older data
                // without these values keeps the defaults.
                m_channel = info.GetInt32("channel");
                m_enabled = info.GetBoolean("enabled");
            }
            catch (SerializationException)
            {
            }
            // The channel is restored straight into the field, without the range and capability
            // checks of the Channel setter.
            if (m_channel != -1)
            {
                InitializeCounter(true);
                StartCounter(true);
            }
        }

        #endregion

        #region INoiseFilterChannel 成员

        bool INoiseFilterChannel.IsNosFltSpted(int ch)
        {
            // Only the selected channel answers; any other index reports no filter.
            if (ch != m_channel || m_channel < 0)
            {
                return false;
            }
            if (GetFeatures().NoiseFilterOfChannels[ch] != 0)
            {
                return true;
            }
            return false;
        }

        bool INoiseFilterChannel.getNosFltEnabled(int ch)
        {
            if (ch != m_channel || m_channel < 0)
            {
                return false;
            }
            // The property is read as an 8-byte array, one flag per channel, matching
            // CNTR_COUNT_MAX.
            byte[] flags = new byte[8];
            Module.Property.Get(PropertyId.CFG_NoiseFilterEnabledChannels, 8, flags);
            return flags[m_channel] == 0 ? false : true;
        }

        void INoiseFilterChannel.setNosFltEnabled(int ch, bool value)
        {
            // The control's state is checked before the channel, so a read-only control fails
            // first.
            if (!CanEditProperty)
            {
                throw new Exception("Property value cannot be edited at present!");
            }
            if (ch != m_channel || m_channel < 0)
            {
                throw new Exception(ErrorCode.ErrorFuncNotInited.ToString());
            }
            // Channels without filter support are skipped silently instead of throwing.
            if (GetFeatures().NoiseFilterOfChannels[ch] != 0)
            {
                byte[] flags = new byte[8];
                // Read, change one flag, write back, so the other channels' flags stay as they
                // were.
                Module.Property.Get(PropertyId.CFG_NoiseFilterEnabledChannels, 8, flags);

                // 修改flag，使能。
                flags[m_channel] = (byte)(value ? 1 : 0);
                Module.Property.Set(PropertyId.CFG_NoiseFilterEnabledChannels, 8, flags);
            }
        }
        #endregion

        #region IListableProperty 成员

        /// <summary>
        /// Enumerates the items which will show in a property grid.
        /// </summary>
        /// <param name="context">An <see cref="System.ComponentModel.ITypeDescriptorContext"/></param>
        /// <returns>An Object[] associated with items which will be shown in a property grid.</returns>
        /// <remarks>
        /// Please makes sure the pair value of items must match the property(class);
        /// for example:
        /// String[] items = {"Channel","Value"},this method should return retInt[]{0,0}.
        /// </remarks>
        public virtual Object[] GetSupportedValues(ITypeDescriptorContext context)
        {
            string propName = context.PropertyDescriptor.Name;
            switch (propName)
            {
                case "Channel":
                    List<int> valueLst = new List<int>();
                    // Only channels that support the wanted capability are offered in the property
                    // grid.
                    for (int ch = 0; ch < GetFeatures().ChannelCountMax; ch++)
                    {
                        if (IsCntrFuncSpted(ch, WantedCapability()) == true)
                        {
                            valueLst.Add(ch);
                        }
                    }
                    return ListablePropertyItem.BuildItems<int>(valueLst.ToArray());
            }
            // Properties this class does not list return null.
            return null;
        }

        #endregion

        #region helpers

        /// <summary>
        /// Is the counter function selected supported by the counter with assigned channel.
        /// </summary>
        /// <param name="ch">selected channel of the counter</param>
        /// <param name="func">selected function of the counter</param>
        /// <returns>true if supported, otherwise false</returns>
        protected bool IsCntrFuncSpted(int ch, CounterCapability func)
        {
            // ch is not checked here; callers keep it below ChannelCountMax.
            CounterCapability[] caps = GetFeatures().Capabilities[ch];
            if (caps == null || Array.IndexOf(caps, func) < 0)
            {
                return false;
            }
            return true;
        }

        #endregion
    }


    #endregion
}
