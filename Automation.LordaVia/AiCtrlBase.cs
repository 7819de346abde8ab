using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.Serialization;
using Automation.LordaVia;

namespace Automation.LordaVia
{
    /// <summary>
    /// To provide a base ability of AI.
    /// </summary>
    [ToolboxItem(false)]
    [DesignTimeVisible(false)]
    public class AiCtrlBase : DaqCtrlBase
    {
        private AiFeatures              m_features       = null;
        private AiChannel[]             m_channels       = null;

        private AiChannelDataSet        m_chanDataset    = null;

//- constructors -----------------------------------------------------

        /// <summary>
        /// Default constructor
        /// </summary>
        protected AiCtrlBase( ) {}

        /// <summary>
        /// Constructor for the designer.
        /// </summary>
        /// <param name="container">
        /// A IContainer contains the control.
        /// </param>
        protected AiCtrlBase(IContainer container)
            : base(container)
        {
        }

//- properties -------------------------------------------------------

        /// <summary>
        /// Returns the object contained the features of this object.
        /// </summary>
        [Browsable(false)]
        public AiFeatures Features
        {
            get {
                if (m_features == null)
                {
                    // Features are queried once from the native control and then cached for the
                    // component's lifetime. DeinitializeControl does not clear them.
                    m_features = new AiFeatures( TAiCtrlBase.getFeatures(NativeCtrl) );
                }
                return m_features;
            }

        }


        /// <summary>
        /// Returns the channel count that the device selected is actually supported now.
        /// </summary>
        [Description("The count of channels.")]
        public Int32 ChannelCount
        {
            get {
                // An uninitialized control reports 0 channels, so no data set or native call is
                // touched.
                if ( !Initialized ) {
                    return 0;
                }

                int  ret = 0;
                // Outside design time, in read-only mode or with a single connection
                // type, just query the device.
                if ( !DesignMode ||
                     SelectedDevice.DeviceMode==AccessMode.ModeRead ||
                     Features.ConnectionTypes.Length==1 )
                {
                    ret = TAiCtrlBase.getChannelCount( NativeCtrl );
                }

                 // If Device support multiple mode in device list.
                 // Only support dynamic query at design time.
                else if ( DesignMode ) {
                    ret = Features.ChannelCountMax;
                    if ( Features.ChannelType==AiChannelType.AllSeDiffAdj ) {
                        // In this mode all channels share one signal type, so only channel 0 is
                        // checked, and differential halves the count.
                        if ( m_chanDataset.SignalType[0]==(int)AiSignalType.Differential ) {
                            ret /= 2;
                        }
                    }
                    else if ( Features.ChannelType==AiChannelType.MixedSeDiffAdj ) {
                        // In mixed mode each even channel starts a pair, and a differential pair
                        // consumes two single-ended channels, giving one fewer channel per
                        // differential pair.
                        for( Int32 i = 0; i < Features.ChannelCountMax; i += 2 ) {
                            if ( m_chanDataset.SignalType[i]==(int)AiSignalType.Differential ) {
                                ret--;
                            }
                        }
                    }
                }

                 return ret;
            }
        }

        /// <summary>
        /// Returns array of analog input channel settings.
        /// </summary>
        [Description("Analog input channel settings.")]
        public AiChannel[] Channels
        {
            get {
                // This returns null, not an empty array, until initialized.
                if(!Initialized) {
                    return null;
                }

                if ( m_channels==null ) {
                    // The array is sized to ChannelCountMax, not ChannelCount. Each wrapper maps
                    // to the native channel item at the same index and shares the one data set.
                    m_channels = new AiChannel[Features.ChannelCountMax];
                    IntPtr pArray = TAiCtrlBase.getChannels( NativeCtrl );
                    for ( Int32 i = 0; i < Features.ChannelCountMax; ++ i ) {
                        m_channels[i] = new AiChannel( this, m_chanDataset, TArray.getItem(pArray, i) );
                    }
                }
                return m_channels;
            }
        }

//- Function ---------------------------------------------------------

        /// <summary>
        /// Use method<see cref="AiCtrlBase.runSensorCalibration(int)"/> instead.
        /// </summary>
        [Obsolete("The method is obsolete.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        unsafe public ErrorCode runSensorCalibration(Int32 ch, CalibrationData data) 
        {
            // The address of the by-value copy is passed, so any data written back by the native
            // call is not seen by the caller.
            return TAiCtrlBase.runSensorCalibration( NativeCtrl, ch, &data );
        }

        /// <summary>
        /// Run the sensor calibration for one channel.
        /// </summary>
        /// <param name="ch">
        /// Specify a channel to run.
        /// </param>
        unsafe public ErrorCode runSensorCalibration(Int32 ch)
        {
            // A null calibration data pointer is passed for this form.
            return TAiCtrlBase.runSensorCalibration( NativeCtrl, ch, null );
        }

        /// <summary>
        /// Get <see cref="ChannelState"/> of each channel.
        /// </summary>
        /// <param name="count">
        /// Specify the element count of Channel state array.
        /// </param>
        /// <param name="state">
        /// Get the value in array.
        /// </param>
        public ErrorCode getChannelState(Int32 count, Int32[] state)
        {
            return TAiCtrlBase.getChannelState( NativeCtrl, count, state );
        }

//- protected methods ------------------------------------------------

        internal override object xFeature
        {
            get { return Features; }
        }


            /// <summary>
            /// You can override this method to implement your own initialization actions
            /// and you must call this method at the beginning of your method.
            /// </summary>
            /// <returns>
            /// True if channel count is more than 0, otherwise false.
            /// </returns>
        protected override Boolean InitializeControl()
        {
            if (!base.InitializeControl())
            {
                return false;
            }

            // A device with no analog input channels leaves the control uninitialized, so no
            // channel data set is created.
            if ( Features.ChannelCountMax==0 ) {
                return false;
            }

            IntPtr pChannels = TAiCtrlBase.getChannels( NativeCtrl );
            // The data set snapshots all native channel settings. Serialization and the
            // design-time ChannelCount both read from it.
            m_chanDataset = new AiChannelDataSet( Features, pChannels );

            return true; 
        }


        /// <summary>
        /// You can override this method to implement your own cleanup actions and make the
        /// control no initialized, and you must call this method at the end of your method.
        /// </summary>
        protected override void DeinitializeControl()
        {
            // Local state is cleared before the base cleanup, which is the reverse of
            // initialization order.
            m_channels = null;
            m_chanDataset = null;

            base.DeinitializeControl();
        }


        /// <summary>
        /// You can override this method to implement your own serialization actions and you must
        /// call this method at the beginning of your method.
        /// </summary>
        /// <param name="info">
        /// A SerializationInfo object to be serialized.
        /// </param>
        /// <param name="context">
        /// A StreamingContext object.
        /// </param>
        internal override void SerializeControl(SerializationInfo info, StreamingContext context)
        {
            base.SerializeControl(info, context);

            // Nothing is saved when uninitialized or read-only, mirroring the guard in
            // DeserializeControl.
            if ( !Initialized || SelectedDevice.DeviceMode==AccessMode.ModeRead ) {
                return;
            }

            // Each key stores one array holding a value per channel. Signal type and range type
            // are always written, and the reader loads them without a fallback.
            info.AddValue( "chanSigType", m_chanDataset.SignalType );
            info.AddValue( "chanVrgType", m_chanDataset.VrgType );

            // Burnout and filter keys are written only when the device has those features. The
            // reader tolerates their absence.
            if ( Features.BurnoutDetectSupported ) {
                info.AddValue( "chanBurnoutRetType", m_chanDataset.BurnoutRetType );
                info.AddValue( "chanBurnoutRetValue", m_chanDataset.BurnoutRetValue );
                info.AddValue( "chanBurnShortRetValue", m_chanDataset.BurnShortRetValue );
            }

            if ( Features.FilterTypes!=null ) {
                info.AddValue( "chanFilterType", m_chanDataset.FilterType );
                info.AddValue( "chanFilterCutoffFreq", m_chanDataset.FilterCutoffFreq );
                info.AddValue( "chanFilterCutoffFreq1", m_chanDataset.FilterCutoffFreq1 );
            }

            info.AddValue( "chanCouplingType", m_chanDataset.CouplingType );
            info.AddValue( "chanIepeType", m_chanDataset.IepeType );
            info.AddValue( "chanImpedanceType", m_chanDataset.ImpedanceType );
            info.AddValue( "chanSensorDesc", m_chanDataset.SensorDescription );
        }


        /// <summary>
        /// You can override this method to implement your own deserialization actions and you must
        /// call this method at the beginning of your method.
        /// </summary>
        /// <param name="info">
        /// A SerializationInfo object to be deserialized.
        /// </param>
        /// <param name="context">
        /// A StreamingContext object.
        /// </param>
        internal override void DeserializeControl(SerializationInfo info, StreamingContext context)
        {
            base.DeserializeControl(info, context);

            if ( !Initialized || SelectedDevice.DeviceMode==AccessMode.ModeRead ) {
                return;
            }

            // These two keys are required, and loading fails if either is missing.
            m_chanDataset.SignalType = (Int32[])info.GetValue( "chanSigType", typeof(Int32[]) );
            m_chanDataset.VrgType = (Int32[])info.GetValue( "chanVrgType", typeof(Int32[]) );

            // Each optional group shares one try block, so a missing key skips the rest of its
            // group. Data set values that are not loaded keep their initialized snapshot.
            try {
                m_chanDataset.BurnoutRetType = (Int32[])info.GetValue( "chanBurnoutRetType", typeof(Int32[]) );
                m_chanDataset.BurnoutRetValue = (Double[])info.GetValue( "chanBurnoutRetValue", typeof(Double[]) );
                m_chanDataset.BurnShortRetValue = (Double[])info.GetValue( "chanBurnShortRetValue", typeof(Double[]) );
            }catch( SerializationException ) {}

            try {
                m_chanDataset.FilterType = (Int32[])info.GetValue( "chanFilterType", typeof(Int32[]) );
                m_chanDataset.FilterCutoffFreq = (Double[])info.GetValue( "chanFilterCutoffFreq", typeof(Double[]) );
                m_chanDataset.FilterCutoffFreq1 = (Double[])info.GetValue( "chanFilterCutoffFreq1", typeof(Double[]) );
            }catch( SerializationException ) {}

            try {
                m_chanDataset.CouplingType = (Int32[])info.GetValue( "chanCouplingType", typeof(Int32[]) );
                m_chanDataset.IepeType = (Int32[])info.GetValue( "chanIepeType", typeof(Int32[]) );
                m_chanDataset.ImpedanceType = (Int32[])info.GetValue( "chanImpedanceType", typeof(Int32[]) );
            }catch( SerializationException ) {}

            try {
                m_chanDataset.SensorDescription = (String[])info.GetValue( "chanSensorDesc", typeof(String[]) );
            }catch( SerializationException ) {}

            // All loaded values are applied to the native channels in one SaveTo call, after every
            // group has been read.
            IntPtr pChannels = TAiCtrlBase.getChannels( NativeCtrl );
            m_chanDataset.SaveTo( pChannels );
        }
    }
}
