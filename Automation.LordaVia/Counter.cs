/*
 * Keeps per-channel counter settings for the event counting and frequency measurement modes. The
 * internal data set classes hold one array per setting, sized from the native channel array, and
 * copy every channel from or to the native objects through LoadFrom and SaveTo. EcChannel and
 * FmChannel each wrap one native channel and index the shared data set by the channel number that
 * the native object reports. Their getters refresh the cached entry from the native channel unless
 * the owner is designing. Their setters check edit rights and device support, then write the cache
 * followed by the native channel.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.Security.Permissions;

namespace Automation.LordaVia
{
    /// <summary>
    /// Enum settings are kept as int here and cast back to SignalDrop or SignalPolarity in SaveTo.
    /// </summary>
    internal class EcChannelDataSet
    {
        public bool[]   NoiseFiltered;
        public int[]    ClockSource; 
        public int[]    ClockPolarity;
        public int[]    GatePolarity;
        public bool[]   Gated;
        public EcChannelDataSet(IntPtr nativeChannels)
        {
            // Example: a native array of 8 channels gives five arrays of length 8, filled with the
            // values of channels 0 to 7 by LoadFrom.
            int count = TArray.getLength(nativeChannels);
            NoiseFiltered  = new bool[count];
            ClockSource    = new int[count];
            ClockPolarity  = new int[count];
            GatePolarity   = new int[count];
            Gated          = new bool[count];
            
            LoadFrom(nativeChannels);
        }

        public void LoadFrom(IntPtr nativeChannels)
        {
            for (int i = 0; i < TArray.getLength(nativeChannels); i++)
            {
                IntPtr nativeChannel = TArray.getItem(nativeChannels, i);
                // Native flags come back as integers, and any non-zero value counts as true.
                NoiseFiltered[i]   = (TEcChannel.getNoiseFiltered(nativeChannel) != 0);
                ClockSource[i]     = (int)TEcChannel.getClockSource(nativeChannel);
                ClockPolarity[i]   = (int)TEcChannel.getClockPolarity(nativeChannel);
                GatePolarity[i]    = (int)TEcChannel.getGatePolarity(nativeChannel);
                Gated[i]           = (TEcChannel.getGated(nativeChannel) != 0);
            }
        }
      
        public void SaveTo(IntPtr nativeChannels)
        {
            // The loop bound is read from the native array, while the managed arrays keep the
            // length fixed at construction.
            for (int i = 0; i < TArray.getLength(nativeChannels); i++)
            {
                IntPtr nativeChannel = TArray.getItem(nativeChannels, i);
                TEcChannel.setNoiseFiltered(nativeChannel, NoiseFiltered[i]);
                TEcChannel.setClockSource(nativeChannel, (SignalDrop)ClockSource[i]);
                TEcChannel.setClockPolarity(nativeChannel, (SignalPolarity)ClockPolarity[i]);
                TEcChannel.setGatePolarity(nativeChannel, (SignalPolarity)GatePolarity[i]);
                TEcChannel.setGated(nativeChannel, Gated[i]);
            }
        }
    }

    #region EcChannel
    /// <summary>
    /// A class that provides the settings of a specified channel of 
    /// CounterChannelCollection to be used for the event counting mode.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class EcChannel
    {
        /// <summary>
        /// The owner supplies Designing, CanEditProperty and Features, and the data set is indexed
        /// by Channel in every property below.
        /// </summary>
        CntrCtrlBase m_owner;
        EcChannelDataSet m_dataset;
        IntPtr    m_nativeObj;

        /// <summary>
        /// Constructs an EcChannel from the native EcChannel.
        /// </summary>
        internal EcChannel(CntrCtrlBase owner, EcChannelDataSet dataset, IntPtr nativeChannel)
        {
            m_owner = owner;
            m_dataset = dataset;
            m_nativeObj = nativeChannel ;
        }

        [Browsable(false)]
        public int  Channel
        {
            // Read from the native object each time; every data set access uses it as the index,
            // so it must be below the data set's length.
            get { return TEcChannel.getChannel(m_nativeObj); }
        }
   
        /// <summary>
        /// Gets or sets whether a noise filter is applied to counter's clock or not.
        /// </summary> 
        [Description("Enable/Disable noise filter.")]
        public bool  NoiseFiltered
        {
            get 
            {
                // Outside design mode the cache entry is refreshed from the native channel before
                // it is returned; in design mode only the cached value is used.
                if (!m_owner.Designing) {
                    m_dataset.NoiseFiltered[Channel] = (TEcChannel.getNoiseFiltered(m_nativeObj) != 0);
                }
                return m_dataset.NoiseFiltered[Channel]; 
            }
            set 
            { 
                // The checks come first, and the cache is written before the native channel, so
                // once the setter completes both hold the new value.
                if (!m_owner.CanEditProperty) {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }
                if (!m_owner.Features.NoiseFilterSupported) {
                    DaqException.xthrow(ErrorCode.ErrorPropNotSpted);
                }
                m_dataset.NoiseFiltered[Channel] = value;
                TEcChannel.setNoiseFiltered(m_nativeObj, value);
            }
        }

        /// <summary>
        /// Gets or sets the counting signal source.
        /// </summary> 
        [Browsable(false)]
        [Description("Clock signal source.")]
        public SignalDrop  ClockSource
        {
            get 
            {
                if (!m_owner.Designing) {
                    m_dataset.ClockSource[Channel] = (int)TEcChannel.getClockSource(m_nativeObj);
                }
                return (SignalDrop)m_dataset.ClockSource[Channel]; 
            }
            set 
            { 
                if (!m_owner.CanEditProperty) {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }
                
                // Clock sources are checked against a list kept per channel,
                // EcClockSources[Channel], unlike the polarities below; the CheckValue result goes
                // to DaqException.xthrow.
                DaqException.xthrow( Utils.CheckValue<SignalDrop>(
                    m_owner.Features.EcClockSources[Channel], value) );
                m_dataset.ClockSource[Channel] = (int)value;
                TEcChannel.setClockSource(m_nativeObj, value);
            }
        }

        /// <summary>
        /// Gets or sets the counter's clock signal polarity
        /// </summary> 
        [Browsable(false)]
        [Description("Clock signal polarity")]
        public SignalPolarity ClockPolarity
        {
            get 
            {
                if (!m_owner.Designing) {
                    m_dataset.ClockPolarity[Channel] = (int)TEcChannel.getClockPolarity(m_nativeObj);
                }
                return (SignalPolarity)m_dataset.ClockPolarity[Channel];     
            }
            set 
            { 
                if (!m_owner.CanEditProperty) {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }
                // Clock polarity is checked against one device-wide list rather than a per-channel
                // one.
                DaqException.xthrow( Utils.CheckValue<SignalPolarity>(
                    m_owner.Features.EcClockPolarities, value) );
                m_dataset.ClockPolarity[Channel] = (int)value;
                TEcChannel.setClockPolarity(m_nativeObj, value);
            }
        }

        [Browsable(false)]
        [Description("Gate signal polarity")]
        public SignalPolarity GatePolarity
        {
            get 
            {
                if (!m_owner.Designing) {
                    m_dataset.GatePolarity[Channel] = (int)TEcChannel.getGatePolarity(m_nativeObj);
                }
                return (SignalPolarity)m_dataset.GatePolarity[Channel]; 
            }
            set 
            { 
                if (!m_owner.CanEditProperty) {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }
                // Gate polarity uses its own device-wide list, separate from the clock polarities.
                DaqException.xthrow( Utils.CheckValue<SignalPolarity>(
                    m_owner.Features.EcGatePolarities, value) );
                m_dataset.GatePolarity[Channel] = (int)value;
                TEcChannel.setGatePolarity(m_nativeObj, value);
            }
        }

        /// <summary>
        /// Gets or sets whether gate control is enabled.
        /// </summary> 
        [Browsable(false)]
        [Description("Enable/Disable gate control.")]
        public bool  Gated
        {
            get 
            {
                if (!m_owner.Designing) {
                    m_dataset.Gated[Channel] = (TEcChannel.getGated(m_nativeObj) != 0);
                }
                return m_dataset.Gated[Channel]; 
            }
            set 
            { 
                if (!m_owner.CanEditProperty) {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }
                // Gate control is allowed per channel; a zero entry in EcGateControlOfChannels for
                // this channel leads to ErrorPropValueNotSpted.
                if ( m_owner.Features.EcGateControlOfChannels[Channel] == 0) {
                    DaqException.xthrow(ErrorCode.ErrorPropValueNotSpted);
                }
                m_dataset.Gated[Channel] = value;
                TEcChannel.setGated(m_nativeObj, value);
            }
        }
    } //end of class EcChannel

    #endregion


    /// <summary>
    /// Same pattern as EcChannelDataSet for frequency measurement: the method is kept as int, and
    /// the period and time-up values are kept as double.
    /// </summary>
    internal class FmChannelDataSet
    {
        public bool[]   NoiseFiltered;
        public int[]    FmMethod;
        public double[] CollectionPeriod;
        public double[] Timeup; 
        public FmChannelDataSet(IntPtr nativeChannels)
        {
            int count = TArray.getLength(nativeChannels);
            NoiseFiltered = new bool[count];
            FmMethod = new int[count];
            CollectionPeriod = new double[count];
            Timeup = new double[count];
            LoadFrom(nativeChannels);

        }
       
        public void LoadFrom(IntPtr nativeChannels)
        {
            for (int i = 0; i < TArray.getLength(nativeChannels); i++)
            {
                IntPtr nativeChannel = TArray.getItem(nativeChannels, i);
                // A non-zero native flag means the filter is on.
                NoiseFiltered[i]   = (TFmChannel.getNoiseFiltered(nativeChannel) != 0);
                FmMethod[i]        = (int)TFmChannel.getFmMethod(nativeChannel);
                CollectionPeriod[i] = TFmChannel.getCollectionPeriod(nativeChannel);
                Timeup[i]           = TFmChannel.getTimeup(nativeChannel);
            }
        }
      
        public void SaveTo(IntPtr nativeChannels)
        {
            for (int i = 0; i < TArray.getLength(nativeChannels); i++)
            {
                IntPtr nativeChannel = TArray.getItem(nativeChannels, i);
                TFmChannel.setNoiseFiltered(nativeChannel, NoiseFiltered[i]);
                // The stored int is cast back to FreqMeasureMethod when written to the native
                // channel.
                TFmChannel.setFmMethod(nativeChannel, (FreqMeasureMethod)FmMethod[i]);
                TFmChannel.setCollectionPeriod(nativeChannel, CollectionPeriod[i]);
                TFmChannel.setTimeup(nativeChannel, Timeup[i]);
            }
        }
    }

    /// <summary>
    /// A class that provides the settings of a specified channel of 
    /// CounterChannelCollection to be used for the frequency measurement mode.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class FmChannel : IListableProperty
    {
        /// <summary>
        /// The fields play the same roles as in EcChannel, with the frequency measurement data set.
        /// </summary>
        CntrCtrlBase m_owner;
        FmChannelDataSet m_dataset;
        IntPtr    m_nativeObj;

        /// <summary>
        /// Constructs an FmChannel from the native FmChannel.
        /// </summary>
        internal FmChannel(CntrCtrlBase owner, FmChannelDataSet dataset, IntPtr nativeChannel)
        {
            m_owner = owner;
            m_dataset = dataset;
            m_nativeObj = nativeChannel ;
        }
       
        [Browsable(false)]
        public int  Channel
        {
            get { return TFmChannel.getChannel(m_nativeObj);}
        }
     
        /// <summary>
        /// Gets or sets whether a noise filter is applied to counter's clock or not.
        /// </summary>
        [Description("Enable/Disable noise filter.")]
        public bool  NoiseFiltered
        {
            get 
            {
                if (!m_owner.Designing) {
                    // Same refresh rule as the other getters: native read outside design mode,
                    // cache only while designing.
                    m_dataset.NoiseFiltered[Channel] = (TFmChannel.getNoiseFiltered(m_nativeObj) != 0);
                }
                return m_dataset.NoiseFiltered[Channel]; 
            }
            set
            { 
                if (!m_owner.CanEditProperty) {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }
                if (!m_owner.Features.NoiseFilterSupported) {
                    DaqException.xthrow(ErrorCode.ErrorPropNotSpted);
                }
                m_dataset.NoiseFiltered[Channel] = value;
                TFmChannel.setNoiseFiltered(m_nativeObj, value);
            }
        }

        /// <summary>
        /// Gets or sets the method to be used for measuring the frequency of 
        /// an input counting signal.
        /// </summary> 
        [Editor("Automation.LordaVia.Design.ListablePropertyEditor," + DaqDesignAssembly.Name,
            typeof(UITypeEditor))]
        [Description("Frequency measurement method.")]
        public FreqMeasureMethod FmMethod
        {
            get 
            {
                if (!m_owner.Designing) {
                    m_dataset.FmMethod[Channel] = (int)TFmChannel.getFmMethod(m_nativeObj);
                }
                return (FreqMeasureMethod)m_dataset.FmMethod[Channel];         
            }
            set 
            { 
                if (!m_owner.CanEditProperty) {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }
                // The method must appear in the device's FmMethods list, the same list that
                // GetSupportedValues offers to the editor.
                DaqException.xthrow( Utils.CheckValue<FreqMeasureMethod>(
                    m_owner.Features.FmMethods, value));
                m_dataset.FmMethod[Channel] = (int)value;
                TFmChannel.setFmMethod(m_nativeObj, value);
            }
        }
     
        /// <summary>
        /// Gets or sets the collection period for frequency measurement.
        /// </summary>
        [Description("Frequency measurement collection period.")]
        public double CollectionPeriod
        {
            get 
            {
                if (!m_owner.Designing) {
                    m_dataset.CollectionPeriod[Channel] = TFmChannel.getCollectionPeriod(m_nativeObj);
                }
                return m_dataset.CollectionPeriod[Channel]; 
            }
            set 
            { 
                if (!m_owner.CanEditProperty) {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }

                // No range check is made here; the period goes into the cache and then to the
                // native channel as given.
                m_dataset.CollectionPeriod[Channel] = value;
                TFmChannel.setCollectionPeriod(m_nativeObj, value);
            }
        }

        /// <summary>
        /// Gets or sets Width of time up area.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Description("Frequency measurement time up setting.")]
        public double Timeup
        {
            get 
            {
                if (!m_owner.Designing) {
                    m_dataset.Timeup[Channel] = TFmChannel.getTimeup(m_nativeObj);
                }
                return m_dataset.Timeup[Channel]; 
            }
            set 
            {
                if (!m_owner.CanEditProperty) {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }

                // Like CollectionPeriod, the time-up value is stored without a range check.
                m_dataset.Timeup[Channel] = value;
    		    TFmChannel.setTimeup(m_nativeObj, value); 
            }
        }

        /// <summary>
        /// Supplies the value list for the ListablePropertyEditor on FmMethod; context must carry a
        /// PropertyDescriptor, since its Name is read directly.
        /// </summary>
        public virtual object[] GetSupportedValues(ITypeDescriptorContext context)
        {
            object rawArray =null;
            if ( context.PropertyDescriptor.Name == "FmMethod" ) {
                rawArray = m_owner.Features.FmMethods;
            }
            // Any other property name, or a device with no FmMethods list, yields null.
            if ( rawArray == null ) {
                return null;
            }
            return ListablePropertyItem.BuildItems(rawArray);
        }

    } //end of class FmChannel
}
