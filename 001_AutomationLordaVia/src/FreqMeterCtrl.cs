using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Drawing;

namespace Automation.LordaVia
{
    #region FreqMeterCtrl

    /// <summary>
    /// A FreqMeterCtrl control is to meausure the frequency of external event.
    /// </summary>
    /// <remarks>
    /// Calculating formulation: value = count/period.<p/>
    /// * High Time Freq Meter(HTFREQ) determines period by measuring a known HIGH frequency 
    ///   period with a new cycle of unkone LOW frequency.It tests for a full period before the
    ///   requested sample period expires.<p/>
    /// * Low Time Freq Meter(LTFREQ) determines period by measuring a known LOW frequency period
    ///   within a cycle of unkone HIGH frequency.It tests for a full period before the requested
    ///   sample period expires.<p/>
    /// * Instant Freq Meter (IFREQ) determines period by rolling the latest HIGH and LOW period 
    ///   into the frequency calculation with each new measurement.It measures a single period 
    ///   and returns a value derived from that time range, and moreover it reports counts
    ///   within the last continuous high and low period.
    /// </remarks>
    [ToolboxBitmap(typeof(FreqMeterCtrl), "Icon.FreqMeterCtrl.bmp")]
    [DefaultProperty("SelectedDevice")]
    [ToolboxItem(true)]
    [DesignTimeVisible(true)]
    [Designer("Automation.LordaVia.Design.FreqMeterDesigner, Automation.LordaVia.Design, Version=1.0.1.0, Culture=neutral, PublicKeyToken=463f5928d60183a0")]
    public class FreqMeterCtrl : CntrCtrlBase
    {
        #region fields

        /// <summary>
        /// Specify a feature description object which holds the features about the counter.
        /// </summary>
        protected FreqMeterFeatures m_features;

        ///<summary>
        /// Frequency measure method.
        /// </summary>
        protected Int32 m_method;

        ///<summary>
        /// Frequency measure collectperiod.
        /// </summary>
        protected double m_collectionPeriod;

        /// <summary>
        /// Specify the state flag which indicate whether the count is working or not.
        /// </summary>
        protected bool m_running;

        /// <summary>
        /// Specify a double variable which will contains the frequency measure value.
        /// </summary>
        protected double m_value;

        #endregion

        #region construction

        /// <summary>
        /// Construct a FreqMeterCtrl control.
        /// </summary>
        public FreqMeterCtrl()
            : base()
        {
            // Both constructors build the features object, since GetFeatures returns it and the
            // base class uses it.
            m_features = new FreqMeterFeatures(this);
        }

        /// <summary>
        /// Initializes a new instance of the FreqMeterCtrl class with a specified container.
        /// </summary>
        /// <param name="container">
        /// An container object which has implement IContainer interface and includes the FreqMeterCtrl object
        /// which is need to add.
        /// </param>
        public FreqMeterCtrl(IContainer container)
            : base(container)
        {
            m_features = new FreqMeterFeatures(this);
        }

        #endregion

        #region counter properties
        /// <summary>
        /// Gets an object which describes all the features of the controling device of this control.
        /// </summary>
        [Browsable(false)]
        public FreqMeterFeatures Features
        {
            get
            {
                return m_features;
            }
        }

        /// <summary>
        /// Gets the frequency measure value of the specific channel.
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        [Description("The current value of the channel.")]
        public double Value
        {
            get
            {
                double newValue;
                // A failed read keeps the last good value, so the getter never throws for a read
                // error and may return a stale value, or 0 before any good read.
                ErrorCode errCode = ((LordaViaCntr)Module).FreqMeasureRead(Channel, out newValue);
                if (errCode == ErrorCode.Success)
                {
                    m_value = newValue;
                }
                return m_value;
            }
        }

        #endregion

        #region operation properties

        /// <summary>
        /// Gets or sets the frequency high frequency measurement method.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Frequency measure method.")]
        [Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia.Design, Version=1.0.1.0, Culture=neutral, PublicKeyToken=463f5928d60183a0", typeof(System.Drawing.Design.UITypeEditor))]
        public FreqMeasureMethod Method
        {
            get
            {
                return (FreqMeasureMethod)m_method;
            }
            set
            {
                // Needs a selected channel, since the value is written per channel.
                if (!Initialized || Channel < 0)
                {
                    throw new Exception(ErrorCode.ErrorFuncNotInited.ToString());
                }
                if (m_method != (int)value)
                {
                    PropertyAttribute attribute = Module.Property.GetAttribute(PropertyId.CFG_FmMethodOfCounters);
                    // The new method is kept only when the device marks the property writable;
                    // otherwise the set is ignored without an error.
                    if ((attribute & PropertyAttribute.Writable) != 0)
                    {
                        m_method = (int)value;
                        // Restarting writes the new method to the device and then reads the value
                        // back, so the property may hold what the device accepted instead of what
                        // was set.
                        StartCounter(true);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the collect period(ms) of the Frequency meaasure counter.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Frequency measure collection period.")]
        public double CollectionPeriod
        {
            get
            {
                return m_collectionPeriod;
            }
            set
            {
                if (!Initialized || Channel < 0)
                {
                    throw new Exception(ErrorCode.ErrorFuncNotInited.ToString());
                }
                if (m_collectionPeriod != value)
                {
                    PropertyAttribute attribute = Module.Property.GetAttribute(
                        PropertyId.CFG_FmCollectionPeriodOfCounters);
                    // As with Method, a read-only property ignores the set without an error.
                    if ((attribute & PropertyAttribute.Writable) != 0)
                    {
                        m_collectionPeriod = value;
                        StartCounter(true);
                    }
                }
            }
        }

        #endregion

        #region override method
        /// <summary>
        /// Whether or not the function is running.
        /// </summary>
        public override bool Running
        {
            get { return m_running; }
        }

        /// <summary>
        /// Birds a capability which describes a wanted counter function which must be satisfied
        /// by the feature capability while to select a valid device for usage.
        /// </summary>
        /// <returns>the desired capability mask value</returns>
        protected override CounterCapability WantedCapability()
        {
            // Both channel listing and device suitability test for this one capability.
            return CounterCapability.InstantFreqMeter;
        }

        /// <summary>
        /// Gets popular features of the counter device, implementation classes must override this
        /// method to return its specific feature object. 
        /// </summary>
        /// <returns>feature description object</returns>
        protected override CntrFeatures GetFeatures()
        {
            return m_features;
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
        /// </see> for the destination of this serialization.
        /// </param>
        internal override void SerializeControl(SerializationInfo info, StreamingContext context)
        {
            base.SerializeControl(info, context);
            // Same skip rule as the base, so the saved keys match what DeserializeControl reads.
            if (!Initialized || SelectedDevice.DeviceMode == OperationMode.Master)
            {
                return;
            }
            info.AddValue("fmMethod", m_method);
            info.AddValue("fmCollectionPeriod", m_collectionPeriod);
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
        /// </see> for the destination of this serialization.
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
                // A missing key is ignored and the values read from the device in
                // InitializeCounter stay.
                m_method = info.GetInt32("fmMethod");
                m_collectionPeriod = info.GetDouble("fmCollectionPeriod");
            }
            catch (SerializationException)
            {
            }
            // Restarts only when the restored enabled flag is set; StartCounter writes the
            // restored settings to the device.
            if (Enabled)
            {
                StartCounter(true);
            }
        }

        #endregion

        #region counter method

        /// <summary>
        /// Initializes the counter with the selected channel resource.
        /// </summary>
        /// <param name="init">true to initialize counter function, false to deinitialize it</param>
        /// <returns>the result code of operation</returns>
        protected override ErrorCode InitializeCounter(bool init)
        {
            // Also covers no channel selected, which is -1.
            if (Channel < 0 || Channel >= Features.ChannelCountMax)
            {
                return ErrorCode.ErrorParamOutOfRange;
            }
            if (init)
            {
                // Loads the device's current settings into the fields; deinitializing leaves them
                // as they are.
                GetPropValueNth(PropertyId.CFG_FmMethodOfCounters, Channel, ref m_method);
                GetPropValueNth(PropertyId.CFG_FmCollectionPeriodOfCounters, Channel, ref m_collectionPeriod);
            }
            
            return ErrorCode.Success;
        }

        /// <summary>
        /// Starts the counter function with selected channel.
        /// </summary>
        /// <param name="start">true to restart counter function, false to stop it</param>
        /// <returns>the result code of operation</returns>
        protected override ErrorCode StartCounter(bool start)
        {
            if (Channel < 0 || Channel >= Features.ChannelCountMax)
            {
                return ErrorCode.ErrorParamOutOfRange;
            }
            // A running count is reset before its settings are rewritten.
            if (m_running)
            {
                ((LordaViaCntr)Module).Reset(Channel, 1);
                m_running = false;
            }
            ErrorCode errorCode;
            // The first result is overwritten; only the collection-period write decides the check
            // below.
            errorCode = SetPropValueNth(PropertyId.CFG_FmMethodOfCounters, Channel, m_method);
            errorCode = SetPropValueNth(PropertyId.CFG_FmCollectionPeriodOfCounters, Channel, m_collectionPeriod);
            // Unless writing was refused for lack of privilege, the values are read back so the
            // fields hold what the device accepted.
            if (errorCode != ErrorCode.ErrorPrivilegeNotHeld)
            {
                GetPropValueNth(PropertyId.CFG_FmMethodOfCounters, Channel, ref m_method);
                GetPropValueNth(PropertyId.CFG_FmCollectionPeriodOfCounters, Channel, ref m_collectionPeriod);
            }
            // Property errors are not returned; only the start result can fail this method.
            errorCode = ErrorCode.Success;
            if (start && Enabled)
            {
                errorCode = ((LordaViaCntr)Module).FreqMeasureStart(Channel, 1);
                // m_running follows the start result, so a failed start leaves the counter marked
                // stopped.
                m_running = errorCode == ErrorCode.Success;
            }
            return errorCode;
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
        public override Object[] GetSupportedValues(ITypeDescriptorContext context)
        {
            string propName = context.PropertyDescriptor.Name;
            switch (propName)
            {
                case "Method":
                    // Only methods the device reports are offered; other properties go to the base
                    // list.
                    return ListablePropertyItem.BuildItems<FreqMeasureMethod>(Features.FmMethods);
                default:
                    return base.GetSupportedValues(context);
            }
        }

        #endregion
    }

    #endregion

    //Features class of counter device
    #region CntrFeatures
    /// <summary>
    /// A class which describes the popular features about a counter device
    /// like 8254,UPDOWNCNT,FREQ meters and so on.
    /// </summary>
    public class CntrFeatures
    {
        #region fields

        /// <summary>
        /// The counter control which owns these features.
        /// </summary>
        protected CntrCtrlBase m_owner;

        #endregion

        #region constructors

        /// <summary>
        /// Private, so every instance has an owner control.
        /// </summary>
        private CntrFeatures()
        {
        }

        internal CntrFeatures(CntrCtrlBase owner)
        {
            m_owner = owner;
        }

        #endregion

        #region properties

        ///<summary>
        /// Indicates that how many channels supported in counter device.
        ///</summary>
        public int ChannelCountMax
        {
            get
            {
                int nChCont = 0;
                // The property holds the highest channel index, so one is added; for a maximum of
                // 3 this gives 4 channels. If the read fails the count is 0.
                if (m_owner.Module.Property.Get(PropertyId.CFG_FeatureChannelNumberMax, out nChCont) == 0)
                {
                    nChCont++;//DeviceProperty.WriteRange(0,N-1),so N = N + 1;
                }
                return nChCont;
            }
        }

        /// <summary>
        /// Specify that how many bits of the data should be counted.
        /// </summary>
        public int Resolution
        {
            get
            {
                int resolutoin = 0;
                m_owner.Module.Property.Get(PropertyId.CFG_FeatureResolutionInBit, out resolutoin);
                return resolutoin;
            }
        }

        /// <summary>
        /// Size of data per channel . 
        /// </summary>
        public int DataSize
        {
            get
            {
                int nDataSize = 0;
                m_owner.Module.Property.Get(PropertyId.CFG_FeatureDataSize, out nDataSize);
                return nDataSize;
            }
        }

        /// <summary>
        /// Describe what functions the counter channels supported.
        /// </summary>
        public CounterCapabilityIndexer Capabilities
        {
            // A new indexer is made on each get over the owner's current module.
            get { return new CounterCapabilityIndexer(m_owner.Module as LordaViaCntr); }
        }

        /// <summary>
        /// Determine if noisefilter device is available.
        /// </summary>
        public bool NoiseFilterSupported
        {
            // Support means the device reports a non-empty per-channel filter array.
            get { return m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureNoiseFilterOfChannels) == 0 ? false : true; }
        }

        /// <summary>
        /// Specify that which channels the counter supports to filter the count pluse.
        /// arr[i] = 1,indicate count <i> supports to filter;
        /// arr[i] = 0,indicate count <i> don not supports to filter,current pluse may not be cleaned.
        /// </summary>
        public Byte[] NoiseFilterOfChannels
        {
            get
            {
                int length = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureNoiseFilterOfChannels);
                // Returns null, not an empty array, when the device reports no data.
                if (length != 0)
                {
                    Byte[] values = new Byte[length];
                    m_owner.Module.Property.Get(PropertyId.CFG_FeatureNoiseFilterOfChannels, length, values);
                    return values;
                }
                return null;
            }
        }

        /// <summary>
        /// Specify the range which contains block settings for the NoiseFilter feature.
        /// get the end value as Length.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public MathInterval NoiseFilterBlockTimeRange
        {
            get
            {
                MathInterval timeRange;
                timeRange = new MathInterval();
                m_owner.Module.Property.Get(PropertyId.CFG_FeatureNoiseFilterBlockTimeRange, out timeRange);
                return timeRange;
            }
        }
        #endregion
    }

    #endregion

    #region FreqMeterFeatures class

    /// <summary>
    /// An class which describes the features about a freq-meters.
    /// </summary>
    public sealed class FreqMeterFeatures : CntrFeatures
    {
        #region construction

        internal FreqMeterFeatures(FreqMeterCtrl owner)
            : base(owner)
        {
        }

        #endregion

        #region features
        /// <summary>
        /// Specify the cascade group of the freq-meters,empty means no.
        /// </summary>
        [Obsolete("The property is obsolete.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public CounterCascadeGroup[] CascadeGroup
        {
            get 
            {
                // Always returns a one-element array with a default entry, whatever the device
                // has.
                CounterCascadeGroup[] temp = new CounterCascadeGroup[1];
                return temp;
            }
        }

        /// <summary>
        /// Specify all the high measure methods supported by the counters,Empty means no.
        /// </summary>
        public FreqMeasureMethod[] FmMethods
        {
            get
            {
                // The length is in bytes, so it is divided by the size of an int to get the number
                // of methods; 12 bytes give 3 methods.
                int nLenth = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureFmMethods) / sizeof(Int32);
                if (nLenth != 0)
                {
                    Int32[] intValues = new Int32[nLenth];
                    m_owner.Module.Property.Get(PropertyId.CFG_FeatureFmMethods, nLenth, intValues);
                    return Array.ConvertAll(intValues, new Converter<Int32, FreqMeasureMethod>((x) => { return (FreqMeasureMethod)x; }));
                }
                // Returns null, not an empty array, when the device lists no methods.
                return null;
            }
        }
        #endregion
    }

    #endregion
}
