using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace Automation.LordaVia
{
    /// <summary>The base class of counter controls, such as ChannelCounterCtrl, EventCounterCtrl.</summary>
    [ToolboxItem(false)]
	[DesignTimeVisible(false)]
	public partial class CntrCtrlBase : DaqCtrlBase, IListableProperty
	{
		/// <summary>
		/// Upper bound on counter channels per control; a 32-bit channel mask in this class can
		/// hold far more, so the limit is not set by the mask width.
		/// </summary>
		public const int CNTR_COUNT_MAX = 8;

		/// <summary>Gets the hardware features supported by the instantiated object.</summary>
		[Browsable(false)]
		public CntrFeatures Features
		{
			get
			{
				// The features object is built once from the native control and cached, so later
				// calls see the same instance even if the native features change.
				if (m_features == null)
				{
					m_features = new CntrFeatures(TCntrCtrlBase.getFeatures(NativeCtrl));
				}
				return m_features;
			}
		}

		/// <summary>Obsoleted, use 'ChannelStart' instead it.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)] [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Obsolete("The property is obsolete. Use 'ChannelStart' instead.")]
		[Browsable(false)] public int Channel { get { return ChannelStart;} set { ChannelStart = value; } }

		/// <summary>Gets or sets the start channel to operate.</summary>
		/// <remarks>
		///	If the sub-system cann't used independent channel, the range is from 0 to 
		///	-globa_channel_max_._Property-. Otherwise, the range is from 0 to channel_count_max__Property.
		/// </remarks>
		[Description("The start channel to operate.")]
		[Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0",
			    typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual int ChannelStart
	    {
	       get
	       {
	           // Outside design mode the native value is the source of truth and refreshes the
	           // cached field; in the designer the cached field is returned as it stands.
	           if (!DesignMode)
				   m_chStart = TCntrCtrlBase.getChannelStart(NativeCtrl);
		       return m_chStart;
	       }
	       set
	       {
				if (!Initialized)
					DaqException.xthrow(ErrorCode.ErrorDeviceNotOpened);
				// A negative start is accepted without range or capability checks and passed on to
				// the native control, which matches the -1 "no channel" state used after
				// initialize and deinitialize.
				if (value >= 0)
				{
					if (value >= Features.ChannelCountMax)
						DaqException.xthrow(ErrorCode.ErrorParamOutOfRange);
					// The start channel must support the capability the derived control wants, for
					// example AbsoluteCount, not merely exist.
					if (!IsCntrFuncSpted(value, WantedCapability()))
						DaqException.xthrow(ErrorCode.ErrorFuncNotSpted);
				}

		       // The cached value is stored before the native call, so a failed native set still
		       // leaves the new value cached.
		       m_chStart = value;
	           ErrorCode err = TCntrCtrlBase.setChannelStart(NativeCtrl, value);
	           // Native errors are ignored in design mode, so the designer can hold values the
	           // device rejects.
	           if(!DesignMode && err != ErrorCode.Success) DaqException.xthrow(err);
	       }
	    }

	    /// <summary> Gets the count of channel to operate</summary>
	    /// <remarks>
	    ///	If the sub-system can't used independent channel, the range is from 1 to 
	    ///	-globa_channel_max_._Property-. Otherwise, the range is from 1 to channel_count_max__Property.
	    /// </remarks>
		[Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0",
			    typeof(UITypeEditor))]
		[Description("The count of channel to operate.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual int ChannelCount
	    {
	       get
	       {
	           if (!DesignMode)
				   m_chCount = TCntrCtrlBase.getChannelCount(NativeCtrl);
		       return m_chCount;
	       }
	       set
	       {
				if (!Initialized)
					DaqException.xthrow(ErrorCode.ErrorDeviceNotOpened);
				// Valid counts are 1 to ChannelCountMax; zero and negative counts are rejected.
				if ((value <= 0) || (value > Features.ChannelCountMax))
					DaqException.xthrow(ErrorCode.ErrorParamOutOfRange);
	
			    m_chCount = value;
	           ErrorCode err = TCntrCtrlBase.setChannelCount(NativeCtrl, value);
	           if(!DesignMode && err != ErrorCode.Success) DaqException.xthrow(err);
	       }
	    }

	    /// <summary>Enables the counter function.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Enables the counter function.")]
		public bool Enabled
	    {
	       get
	       {
	           if (!DesignMode)
				   m_enabled = (TCntrCtrlBase.getEnabled(NativeCtrl) != 0) ? true : false;
		       return m_enabled;
	       }
	       set
	       {
				// Unlike the channel setters, this reports ErrorFuncNotInited rather than
				// ErrorDeviceNotOpened when the control is not initialized.
				if (!Initialized)
					DaqException.xthrow(ErrorCode.ErrorFuncNotInited);

			    m_enabled = value;
	           ErrorCode err = TCntrCtrlBase.setEnabled(NativeCtrl, value);
	           if(!DesignMode && err != ErrorCode.Success) DaqException.xthrow(err);
	       }
	    }

	    /// <summary>Gets whether or not the function is running </summary>
	    [EditorBrowsable(EditorBrowsableState.Never)]
        [Description("Whether or not the function is running")]
        [Browsable(false)]
	    public bool Running
	    {
	       get
	       {
	           return (TCntrCtrlBase.getRunning(NativeCtrl) != 0) ? true : false;
	       }
	    }

        /// <summary>Gets or sets the value indicates the noise filter's block pulse width of the counter(us).</summary>
        /// <remarks>
        ///	If the sub-system doesn't support noise filter, the value of it is 0.
        ///	If the sub-system support noise filter, the value of it indicates the pulse width.
        /// </remarks>
        [Browsable( false )]
	    [EditorBrowsable( EditorBrowsableState.Never )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
	    public double NoiseFilterBlockTime
	    {
	        get
	        {
				if (!Designing)
					m_nosFltBlockTime = TCntrCtrlBase.getNoiseFilterBlockTime(NativeCtrl);
	            return m_nosFltBlockTime;
	        }
	        set
	        {
				// The native call's result is not checked here; only the edit privilege and the
				// noise filter feature are validated first.
				if (!CanEditProperty)
					DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
				if (!Features.NoiseFilterSupported)
					DaqException.xthrow(ErrorCode.ErrorPropValueNotSpted);
	
	            m_nosFltBlockTime = value;
	            TCntrCtrlBase.setNoiseFilterBlockTime(NativeCtrl, value);
	        }
	    }

		/// <summary>Obsolete. Use the channels' noise filter property instead.</summary>
		[Obsolete("The property is obsolete. Use the channels' noise filter property instead.")]
		[EditorBrowsable( EditorBrowsableState.Never )]
        [Browsable(false)]
	    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public NosFltChannel NoiseFilter
		{
			get
			{
				// Null is returned while no start channel is chosen (m_chStart of -1) or when the
				// device has no noise filter.
				if (!Initialized || (m_chStart < 0) || !Features.NoiseFilterSupported)
					return null;

				IntPtr dat = TCntrCtrlBase.getNoiseFilter(NativeCtrl);
				return new NosFltChannel(this, new NosFltChannelDataSet(dat), dat);
			}
		}

		/// <summary>Gets or sets the timeout (in seconds) number used for measurement.</summary>
		/// <remarks>
		///	If the sub-system doesn't support measurement timeout, the value of it is 0.
		///	If the sub-system supports measurement timeout, the value of it indicates the timeout.
		/// </remarks>
	    [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double MeasurementTimeout
	    {
	        get
	        {
				if (!Designing)
					m_measurementTimeout = TCntrCtrlBase.getMeasurementTimeout(NativeCtrl);
	            return m_measurementTimeout;
	        }
	        set
	        {
				if (!CanEditProperty)
					DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
				// Out-of-range values are clamped to the supported interval instead of being
				// rejected; for example, 99 with a range of 0 to 10 becomes 10.
				MathInterval rg = Features.MeasurementTimeoutRange;
				if (value < rg.Min)
					value = rg.Min;
				else if (value > rg.Max)
					value = rg.Max;

	            m_measurementTimeout = value;
	            TCntrCtrlBase.setMeasurementTimeout(NativeCtrl, value);
	        }
	    }
	}
}
