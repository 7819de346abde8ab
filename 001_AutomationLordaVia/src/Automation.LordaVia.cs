/*
 * Provides an analog-output device control and the small helper types used to edit device settings
 * in a property grid. AoCtrlBase caches one value-range code per channel and two external
 * reference voltages. InitializeControl loads them from the module's property store,
 * UpdateHardware writes each change back, and serialization saves and restores them. AoFeatures
 * reads capability values from the owner's module each time one is asked for, and InstantAoCtrl
 * adds single-shot writes that forward to the module. The remaining classes are per-channel or
 * per-port views that forward every get and set to an owning interface by index, and
 * ListablePropertyItem builds the choice lists an editor shows for them.
 */
namespace Automation.LordaVia {
	using System;
	using System.Drawing;
	using System.Drawing.Design;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.ComponentModel.Design.Serialization;
	using System.Runtime.Serialization;
	using System.Reflection;
	using System.Resources;
	using System.Text;

	/// <summary>
	/// Holds the cached output configuration. The cached array and values are meaningful only
	/// between InitializeControl and DeinitializeControl, and outside design mode each change is
	/// pushed to the module as soon as it is made.
	/// </summary>
	[ToolboxItem(false)]
	[DesignTimeVisible(false)]
	public class AoCtrlBase : DeviceCtrlBase, IAnalogChannel {

		#region ... fields ...

		// class data member: Features
		private AoFeatures m_features;
		// class data member: the state of the control
		protected ControlState m_ctlState;
		// class data members: access resource
		private AnalogChannel[] m_channels;
		/// <summary>
		/// One ValueRange code per channel, stored as int so the whole array can be passed to and
		/// from the module property store in a single call; its length is the channel count read at
		/// initialization.
		/// </summary>
		private int[] m_chanVrgType;
		// class dat members: configuration stroage
		private double m_extRefValueForUnipolar;
		/// <summary>
		/// The property setters clamp these values to Features.ExternalRefRange, but values loaded
		/// in InitializeControl or restored in DeserializeControl are stored exactly as read.
		/// </summary>
		private double m_extRefValueForBipolar;

		#endregion ... fields ...

		#region ... constructors ...

		public AoCtrlBase() {
			// AoFeatures only keeps a reference to this control and queries its Module when a
			// feature is read, so it can be created here before any module is selected.
			this.m_features = new AoFeatures(this);
		}

		public AoCtrlBase(IContainer container)
			: base(container) {
			this.m_features = new AoFeatures(this);
		}

		#endregion ... constructors ...

		#region ... properties ...

		[Browsable(false)]
		public AoFeatures Features { get { return this.m_features; } }

		/// <summary>
		/// Get channel count
		/// </summary>
		[Description("The count of channels.")]
		public int ChannelCount {
			// Not cached: every read queries the module again through AoFeatures.ChannelCountMax.
			get { return this.m_features.ChannelCountMax; }
		}

		/// <summary>
		/// Get/Set external reference value for unipolar
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double ExtRefValueForUnipolar {
			get { return this.m_extRefValueForUnipolar; }
			set {
				// The value is clamped into the supported range before it is stored. With a range
				// of 0..10, an input of 12 becomes 10 and -3 becomes 0; if Min were above Max, the
				// result would be Min.
				MathInterval range = this.Features.ExternalRefRange;
                this.m_extRefValueForUnipolar = Math.Max(Math.Min(value, range.Max), range.Min);
				// The error code from the hardware write is not checked, so the clamped value
				// stays stored even if the module rejects it.
				UpdateHardware(PropertyId.CFG_ExtRefValueForUnipolar);
			}
		}

		/// <summary>
		/// Get/Set external reference value for bipolar
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double ExtRefValueForBipolar {
			get { return this.m_extRefValueForBipolar; }
			set {
				MathInterval range = this.Features.ExternalRefRange;
                // Same clamping as the unipolar setter, then written to the module under the
                // bipolar property id.
                this.m_extRefValueForBipolar = Math.Max(Math.Min(value, range.Max), range.Min);
				UpdateHardware(PropertyId.CFG_ExtRefValueForBipolar);
			}
		}

		/// <summary>
		/// Get array of channels
		/// </summary>
		[Description("Analog output channel settings.")]
		public AnalogChannel[] Channels {
			get {
				// Returns null until a module has been initialized, so callers and the property
				// grid must allow for a missing array.
				if (!this.Initialized)
					return null;
				if (this.m_channels == null) {
					// Channel views are created on first access and reused until
					// DeinitializeControl clears the cache. Each view stores only this control and
					// its index, so reads and writes always go through IAnalogChannel rather than
					// through a copied value.
					this.m_channels = new AnalogChannel[this.m_features.ChannelCountMax];
					for (int i = 0; i < this.m_features.ChannelCountMax; ++i)
						this.m_channels[i] = new AnalogChannel(this, i);
				}
				return this.m_channels;
			}
		}

		#endregion .. properties ...

		#region ... help methods ...

		/// <summary>
		/// Initialize parameters, return true for success.
		/// The function is generally called immediately after a validate module selected
		/// </summary>
		protected override bool InitializeControl() {
			// The base must succeed first, because every read below goes through Module.
			if (!base.InitializeControl())
				return false;
			// A module that reports no channels is treated as unusable, and the cached array and
			// reference values are left unloaded.
			if (this.m_features.ChannelCountMax == 0)
				return false;
			int chanCnt = this.m_features.ChannelCountMax;
			// load current channel types for each of module channels
			this.m_chanVrgType = new int[chanCnt];
			// The module fills the array in place with one range code per channel; for example,
			// with 4 channels it writes 4 ints.
			this.Module.Property.Get(PropertyId.CFG_VrgTypeOfChannels, chanCnt, this.m_chanVrgType);
			// load current values of external reference voltages
			this.Module.Property.Get(PropertyId.CFG_ExtRefValueForBipolar, out this.m_extRefValueForBipolar);
			this.Module.Property.Get(PropertyId.CFG_ExtRefValueForUnipolar, out this.m_extRefValueForUnipolar);
			return true;
		}

		/// <summary>
		/// Deinitialize control, release member resource.
		/// </summary>
		protected override void DeinitializeControl() {
			// clean all configuration storage
			this.m_chanVrgType = null;
			// Clearing the view cache makes Channels rebuild views sized to the next module's
			// channel count instead of reusing views bound to old indices.
			this.m_channels = null;
			this.m_extRefValueForUnipolar = 0;
			this.m_extRefValueForBipolar = 0;
			base.DeinitializeControl();
		}

		/// <summary>
		/// Serializes this control
		/// Saves access configuration to SerializationInfo.
		/// </summary>
		internal override void SerializeControl(SerializationInfo info, StreamingContext context) {
			// Base state is written first, and the base call runs even when there is no access
			// configuration to save.
			base.SerializeControl(info, context);
			// save access configuration
			if (!this.Initialized || this.SelectedDevice.DeviceMode == AccessMode.ModeNone)
				return;
			// These keys are written only when a module is initialized and an access mode is
			// chosen. DeserializeControl applies the same test and reads the same three key names,
			// so the names and conditions must be kept in step.
			info.AddValue("chanVrgType", this.m_chanVrgType);
			info.AddValue("extRefValueForUnipolar", this.m_extRefValueForUnipolar);
			info.AddValue("extRefValueForBipolar", this.m_extRefValueForBipolar);
		}

		/// <summary>
		/// Deserializes this control
		/// Restores access configuration from SerializationInfo.
		/// </summary>
		internal override void DeserializeControl(SerializationInfo info, StreamingContext context) {
			base.DeserializeControl(info, context);
			// restore configuration
			if (!this.Initialized || this.SelectedDevice.DeviceMode == AccessMode.ModeNone)
				return;
			// Each restored value is sent to the hardware right after it is assigned. Because
			// SerializationInfo throws when a key is missing, a missing key stops the restore and
			// leaves the later values unchanged.
			this.m_chanVrgType = (int[])info.GetValue("chanVrgType", typeof(int[]));
			UpdateHardware(PropertyId.CFG_VrgTypeOfChannels);
			this.m_extRefValueForUnipolar = info.GetDouble("extRefValueForUnipolar");
			UpdateHardware(PropertyId.CFG_ExtRefValueForUnipolar);
			this.m_extRefValueForBipolar = info.GetDouble("extRefValueForBipolar");
			UpdateHardware(PropertyId.CFG_ExtRefValueForBipolar);
		}

		#endregion ... help methods ...

		#region ... protected methods ...

		/// <summary>
		/// Tells the base class that this control works with analog-output modules in the two write
		/// access modes.
		/// </summary>
		protected override ModuleType SptedType() {
			return ModuleType.DaqAo;
		}

		protected override AccessMode[] SptedModes() {
			return new AccessMode[] { AccessMode.ModeWrite, AccessMode.ModeWriteWithReset };
		}

		/// <summary>
		/// Only LordaViaAo modules qualify, which is what lets InstantAoCtrl cast Module to
		/// LordaViaAo.
		/// </summary>
		protected override bool IsSuitable(LordaViaModule module) {
			return (module is LordaViaAo);
		}

		// helper methods
		protected bool IsValidValueRange(ValueRange range) {
			// Performs a linear search of the supported list. If ValueRanges is null,
			// Array.IndexOf throws ArgumentNullException rather than returning -1.
			return Array.IndexOf<ValueRange>(this.m_features.ValueRanges, range) != -1;
		}

		/// <summary>
		/// Updates configuration of access ability to the hardware
		/// It's generally called by the set methods of properties.
		/// </summary>
		protected ErrorCode UpdateHardware(PropertyId id) {
			// In the designer no hardware is touched and success is reported, so design-time edits
			// change only the cached values.
			if (DesignMode)
				return ErrorCode.Success;
			switch (id) {
				case PropertyId.CFG_VrgTypeOfChannels:
					// The whole array is written, not just the channel that changed.
					return Module.Property.Set(id, this.m_chanVrgType.Length, this.m_chanVrgType);
				case PropertyId.CFG_ExtRefValueForUnipolar:
					return Module.Property.Set(id, this.m_extRefValueForUnipolar);
				case PropertyId.CFG_ExtRefValueForBipolar:
					return Module.Property.Set(id, this.m_extRefValueForBipolar);
				default:
					// Property ids other than the three handled above are rejected without
					// touching the module.
					return ErrorCode.ErrorPropNotSpted;
			}
		}

		protected bool IsStateRunning() {
			// Running is only a cached state. While in it, the module's buffered-output-stopped
			// event status is polled, and any nonzero status moves the state to Stopped, so this
			// check can change m_ctlState.
			if (this.m_ctlState == ControlState.Running) {
				int sta = this.Module.Event.GetStatus(EventId.EvtBufferedAoStopped);
				if (sta != 0)
					this.m_ctlState = ControlState.Stopped;
			}
			return this.m_ctlState == ControlState.Running;
		}

		protected bool IsStateReady() {
			// Both Ready and Stopped count as ready.
			return m_ctlState == ControlState.Ready || m_ctlState == ControlState.Stopped;
		}

		protected bool IsStateIdle() {
			return m_ctlState == ControlState.Idle;
		}

		#endregion ... protected methods ...

		#region ... interface implementation ...

		ValueRange[] IAnalogChannel.getSptedValueRanges() {
			return this.m_features.ValueRanges;
		}

		ValueRange IAnalogChannel.getValueRange(int ch) {
			// Reads the cached code, not the hardware. InitializeControl must have filled the
			// array, and ch must be between 0 and the channel count minus one.
			return (ValueRange)this.m_chanVrgType[ch];
		}

		void IAnalogChannel.setValueRange(int ch, ValueRange value) {
			// The checks run in this order: edit privilege, then not running (which may update the
			// state), then membership in the supported list. Each failure throws an Exception
			// whose message is the error code's name and leaves the cache unchanged.
			if (!this.CanEditProperty)
				throw new Exception(ErrorCode.ErrorPrivilegeNotAvailable.ToString());
			if (this.IsStateRunning())
				throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
			if (!this.IsValidValueRange(value))
				throw new Exception(ErrorCode.ErrorPropValueNotSpted.ToString());
			this.m_chanVrgType[ch] = (int)value;
			// If the module rejects the write, the whole array is read back so the cache again
			// matches the hardware instead of holding the rejected value.
			if (UpdateHardware(PropertyId.CFG_VrgTypeOfChannels) != ErrorCode.Success && !DesignMode)
				this.Module.Property.Get(PropertyId.CFG_VrgTypeOfChannels, this.m_chanVrgType.Length, this.m_chanVrgType);
		}

		#endregion ... interface implementation ...

	}

	/// <summary>
	/// A read-only capability view. Each property queries the owner's module when it is read, with
	/// no caching, so results follow the currently selected module and need one to be present.
	/// </summary>
	public sealed class AoFeatures {

		#region ... fields ...

		private AoCtrlBase m_owner;

		#endregion ... fields ...

		#region ... constructors ...

		private AoFeatures() {}
		internal AoFeatures(AoCtrlBase owner) {
			m_owner = owner;
		}

		#endregion ... constructors ...

		#region ... basic members ...

		public int Resolution {
			get {
				int resolution = 0;
				m_owner.Module.Property.Get(PropertyId.CFG_FeatureResolutionInBit, out resolution);
				return resolution;
			}
		}

		public int DataSize {
			get {
				int dataSize = 0;
				m_owner.Module.Property.Get(PropertyId.CFG_FeatureDataSize, out dataSize);
				return dataSize;
			}
		}

		public int DataMask {
			get {
				int dataMask = 0;
				m_owner.Module.Property.Get(PropertyId.CFG_FeatureDataMask, out dataMask);
				return dataMask;
			}
		}

		#endregion ... basic members ...

		#region ... analog output features ...

		public int ChannelCountMax {
			get {
				int m_chanCntMax = 0;
				// A return of 0 from Get is taken as success, and the value read is increased by
				// one; for example, 7 becomes a count of 8. On any other return the value is
				// passed back without the increment.
				if (m_owner.Module.Property.Get(PropertyId.CFG_FeatureChannelNumberMax, out m_chanCntMax) == 0)
					m_chanCntMax += 1;
				return m_chanCntMax;
			}
		}

		public ValueRange[] ValueRanges {
			get {
				// The length from GetLength is treated as bytes and divided by sizeof(int), which
				// is 4, to get the element count; for example, 12 gives 3 entries. The ints are
				// then cast one by one to the enum without validation.
				int count = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureVrgTypes) / sizeof(int);
				if (count != 0) {
					int[] transit = new int[count];
					m_owner.Module.Property.Get(PropertyId.CFG_FeatureVrgTypes, count, transit);
					Converter<int, ValueRange> converter = delegate(int x) { return (ValueRange)x; };
					return Array.ConvertAll<int, ValueRange>(transit, converter);
				}
				// No entries yields null rather than an empty array. Every array-valued feature
				// below follows the same pattern.
				return null;
			}
		}

		#endregion ... analog output featrures ...

		#region ... analog reference featrues ...

		public bool ExternalRefAntiPolar {
			get {
				int m;
				m_owner.Module.Property.Get(PropertyId.CFG_FeatureExtRefAntiPolar, out m);
				// Any nonzero value counts as supported.
				return m != 0;
			}
		}

		public MathInterval ExternalRefRange {
			get {
				MathInterval interval;
				// A nonzero return from Get sets the interval's Type to 10. The interval is
				// returned in both cases, and the reference setters in AoCtrlBase use its Min and
				// Max either way.
				if (m_owner.Module.Property.Get(PropertyId.CFG_FeatureExtRefRange, out interval) != 0) {
					interval.Type = 10;
				}
				return interval;
			}
		}

		#endregion ... analog reference features ...

		#region ... buffered output features ...

		public bool BufferedAoSupported {
			get {
				// Support is inferred from the clock source list having any length at all; a zero
				// test needs no division by the element size.
				int count = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureConvertClockSources);
				return count != 0;
			}
		}

		public SamplingMethod SamplingMethod {
			get {
				int samplingMethod = 0;
				m_owner.Module.Property.Get(PropertyId.CFG_FeatureChannelScanMethod, out samplingMethod);
				// The raw int is cast to SamplingMethod without checking that it names a defined
				// member.
				return (SamplingMethod)samplingMethod;
			}
		}

		public int ChannelStartBase {
			get {
				int chanStartBase = 1;
				m_owner.Module.Property.Get(PropertyId.CFG_FeatureScanChannelStartBase, out chanStartBase);
				return chanStartBase;
			}
		}

		public int ChannelCountBase {
			get {
				int chanCountBase = 1;
				m_owner.Module.Property.Get(PropertyId.CFG_FeatureScanChannelCountBase, out chanCountBase);
				return chanCountBase;
			}
		}

		public SignalDrop[] ConvertClockSources {
			get {
				int count = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureConvertClockSources) / sizeof(int);
				if (count != 0) {
					int[] transit = new int[count];
					m_owner.Module.Property.Get(PropertyId.CFG_FeatureConvertClockSources, count, transit);
					Converter<int, SignalDrop> converter = delegate(int x) { return (SignalDrop)x; };
					return Array.ConvertAll<int, SignalDrop>(transit, converter);
				}
				return null;
			}
		}

		public MathInterval ConvertClockRange {
			get {
				MathInterval interval;
				// Same nonzero-return handling as ExternalRefRange.
				if (m_owner.Module.Property.Get(PropertyId.CFG_FeatureConvertClockRateRange, out interval) != 0) {
					interval.Type = 10;
				}
				return interval;
			}
		}

		public bool TriggerSupported {
			get {
				// Both trigger flags derive from TriggerCount. This one needs at least one
				// trigger, and Trigger1Supported needs at least two, so a count of 2 makes both
				// true.
				return this.TriggerCount != 0;
			}
		}

		public int TriggerCount {
			get {
				int count = 0;
				m_owner.Module.Property.Get(PropertyId.CFG_FeatureTriggersCount, out count);
				return count;
			}
		}

		public SignalDrop[] TriggerSources {
			get {
				int count = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureTriggerSources) / sizeof(int);
				if (count != 0) {
					int[] transit = new int[count];
					m_owner.Module.Property.Get(PropertyId.CFG_FeatureTriggerSources, count, transit);
					Converter<int, SignalDrop> converter = delegate(int x) { return (SignalDrop)x; };
					return Array.ConvertAll<int, SignalDrop>(transit, converter);
				}
				return null;
			}
		}

		public TriggerAction[] TriggerActions {
			get {
				int count = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureTriggerActions) / sizeof(int);
				if (count != 0) {
					int[] transit = new int[count];
					m_owner.Module.Property.Get(PropertyId.CFG_FeatureTriggerActions, count, transit);
					Converter<int, TriggerAction> converter = delegate(int x) { return (TriggerAction)x; };
					return Array.ConvertAll<int, TriggerAction>(transit, converter);
				}
				return null;
			}
		}

		public MathInterval TriggerDelayRange {
			get {
				MathInterval interval;
				if (m_owner.Module.Property.Get(PropertyId.CFG_FeatureTriggerDelayCountRange, out interval) != 0) {
					interval.Type = 10;
				}
				return interval;
			}
		}

		public bool Trigger1Supported {
			get {
				return this.TriggerCount > 1;
			}
		}

		/// <summary>
		/// The Trigger1 members read the second trigger's property ids and otherwise follow the
		/// same pattern as the first trigger.
		/// </summary>
		public SignalDrop[] Trigger1Sources {
			get {
				int count = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureTriggerSources1) / sizeof(int);
				if (count != 0) {
					int[] transit = new int[count];
					m_owner.Module.Property.Get(PropertyId.CFG_FeatureTriggerSources1, count, transit);
					Converter<int, SignalDrop> converter = delegate(int x) { return (SignalDrop)x; };
					return Array.ConvertAll<int, SignalDrop>(transit, converter);
				}
				return null;
			}
		}

		public TriggerAction[] Trigger1Actions {
			get {
				int count = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureTriggerActions1) / sizeof(int);
				if (count != 0) {
					int[] transit = new int[count];
					m_owner.Module.Property.Get(PropertyId.CFG_FeatureTriggerActions1, count, transit);
					Converter<int, TriggerAction> converter = delegate(int x) { return (TriggerAction)x; };
					return Array.ConvertAll<int, TriggerAction>(transit, converter);
				}
				return null;
			}
		}

		public MathInterval Trigger1DelayRange {
			get {
				MathInterval interval;
				if (m_owner.Module.Property.Get(PropertyId.CFG_FeatureTriggerDelayCountRange1, out interval) != 0) {
					interval.Type = 10;
				}
				return interval;
			}
		}

		#endregion ... buffered output featrues ...

	}

	/// <summary>
	/// AnalogOutput control class
	/// </summary>
	[ToolboxBitmap(typeof(InstantAoCtrl), "Icon.InstantAoCtrl.bmp")]
	[Designer("Automation.LordaVia.Design.InstantAoDesigner, Automation.LordaVia.Design, Version=1.0.1.0, Culture=neutral, PublicKeyToken=463f5928d60183a0")]
	[DefaultProperty("SelectedDevice")]
	[DesignTimeVisible(true)]
	[ToolboxItem(true)]
	public class InstantAoCtrl : AoCtrlBase {

		#region ... constructors ...

		/// <summary>
		/// Adds no state of its own; all configuration comes from AoCtrlBase.
		/// </summary>
		public InstantAoCtrl() { }

		public InstantAoCtrl(IContainer container)
			: base(container) { }

		#endregion ... constructors ...

		#region ... functional methods ...

		/// <summary>
		/// Outputs one channel with double scaled data
		/// </summary>
		public ErrorCode Write(int ch, double dataScaled) {
			// The cast assumes the selected module is a LordaViaAo, which IsSuitable requires for this
			// control.
			LordaViaAo module = (LordaViaAo)Module;
			return module.Write(ch, dataScaled);
		}

		/// <summary>
		/// Outputs one channel with short raw data
		/// </summary>
		public ErrorCode Write(int ch, short dataRaw) {
			LordaViaAo module = (LordaViaAo)Module;
			return module.Write(ch, dataRaw);
		}

		/// <summary>
		/// Outputs one channel with int raw data
		/// </summary>
		public ErrorCode Write(int ch, int dataRaw) {
			LordaViaAo module = (LordaViaAo)Module;
			return module.Write(ch, dataRaw);
		}

		/// <summary>
		/// Outputs multiple channel with double scaled data
		/// </summary>
		public ErrorCode Write(int chStart, int chCount, double[] dataScaled) {
			// The multi-channel forms pass chStart, chCount and the array to the module unchanged.
			// This wrapper does no range or array-length checking of its own.
			LordaViaAo module = (LordaViaAo)Module;
			return module.Write(chStart, chCount, dataScaled);
		}

		/// <summary>
		/// Outputs multiple channel with short raw data
		/// </summary>
		public ErrorCode Write(int chStart, int chCount, short[] dataRaw) {
			LordaViaAo module = (LordaViaAo)Module;
			return module.Write(chStart, chCount, dataRaw);
		}


		/// <summary>
		/// Outputs multiple channel with int raw data
		/// </summary>
		public ErrorCode Write(int chStart, int chCount, int[] dataRaw) {
			LordaViaAo module = (LordaViaAo)Module;
			return module.Write(chStart, chCount, dataRaw);
		}

		#endregion ... functional methods ...

	}

	/// <summary>
	/// ListablePropertyItem is for user interface displaying and type conversion.
	/// </summary>
	public class ListablePropertyItem {

		#region ... fields ...

		string m_display;
		object m_value;

		#endregion ... fields ...

		#region ... constructors ...

		/// <summary>
		/// Value is the object the property will hold. Display may be null, in which case ToString
		/// falls back to the value's own text.
		/// </summary>
		public ListablePropertyItem(object value, string display) {
			this.m_value = value;
			this.m_display = display;
		}

		#endregion ... constructors ...

		#region ... properties ...

		public string Display {
			get { return m_display; }
		}

		public object Value {
			get { return m_value; }
		}

		#endregion ... properties ...

		#region ... public methods ...

		public override string ToString() {
			if (this.m_display == null)
				return this.m_value.ToString();
			return this.m_display;
		}

		// helper methods
		public static ListablePropertyItem[] BuildItems(ValueRange[] spted) {
			// Null or empty input yields null, not an empty array.
			if (spted == null || spted.Length == 0)
				return null;
			MathInterval interval;
			ValueUnit unit;
			string display;
			// One buffer is reused for every item. Its text is copied out with ToString before the
			// next pass, and its capacity is the size passed to the lookup.
			StringBuilder buffer = new StringBuilder(256);
			ListablePropertyItem[] items = new ListablePropertyItem[spted.Length];
			for (int i = 0; i < spted.Length; i++) {
				// The call is given the buffer's capacity as its size.
				if (LordaViaApi.AdxGetValueRangeInformation(spted[i], buffer.Capacity, buffer, out interval, out unit) == ErrorCode.Success)
					display = buffer.ToString();
				else
					display = spted[i].ToString();
				items[i] = new ListablePropertyItem(spted[i], display);
			}
			return items;
		}

		// helper methods
		public static ListablePropertyItem[] BuildItems(SignalDrop[] spted) {
			if (spted == null || spted.Length == 0)
				return null;
			SignalPosition pos;
			string display;
			StringBuilder buffer = new StringBuilder(256);
			ListablePropertyItem[] items = new ListablePropertyItem[spted.Length];
			for (int i = 0; i < spted.Length; i++) {
				// Same approach for signal sources; the returned signal position is not used.
				if (LordaViaApi.AdxGetSignalConnectionInformation(spted[i], buffer.Capacity, buffer, out pos) == ErrorCode.Success)
					display = buffer.ToString();
				else
					display = spted[i].ToString();
				items[i] = new ListablePropertyItem(spted[i], display);
			}
			return items;
		}

		// helper methods
		public static ListablePropertyItem[] BuildItems<T>(T[] spted) {
			if (spted == null || spted.Length == 0)
				return null;
			ListablePropertyItem[] items = new ListablePropertyItem[spted.Length];
			for (int i = 0; i < spted.Length; i++)
				items[i] = new ListablePropertyItem(spted[i], null);	// pass null; will convert to text by object.ToString method
			return items;
		}

		// helper methods
		public static ListablePropertyItem FindItem(ListablePropertyItem[] items, object value) {
			// Items match when the ToString text of the stored value equals that of the requested
			// value, so values of different types with equal text also match. The first match
			// wins, null is returned when nothing matches, and both items and value are
			// dereferenced, so neither may be null.
			for (int i = 0; i < items.Length; i++)
				if (items[i].Value.ToString() == value.ToString())
					return items[i];
			return null;
		}

		#endregion ... public methods ...

	}
	
	/// <summary>
	/// Holds only the owner and a channel index. Every property reads or writes through the owner,
	/// so the view never holds values of its own that could go stale.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class AnalogChannel : IListableProperty {

		#region ... fields ...
	
		internal IAnalogChannel m_owner;
		internal int m_ch;

		#endregion ... fields ...

		#region ... constructors ...

		protected AnalogChannel() { }

		internal AnalogChannel(IAnalogChannel owner, int ch) {
			this.m_owner = owner;
			this.m_ch = ch;
		}

		#endregion ... constructors ...

		#region ... properties ...

		[Browsable(false)]
		public int Channel { get { return this.m_ch; } }

		[Description("Range of the value.")]
		[Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia.Design, Version=1.0.1.0, Culture=neutral, PublicKeyToken=463f5928d60183a0",
			typeof(UITypeEditor))]
		public ValueRange ValueRange {
			get { return m_owner.getValueRange(m_ch); }
			set { m_owner.setValueRange(m_ch, value); }
		}
		#endregion ... properties ...

		#region ... public methods ..

		public override string ToString() {
			// The empty string keeps the expandable grid row free of summary text, so only the
			// expanded child properties show values.
			return "";
		}

		public virtual object[] GetSupportedValues(ITypeDescriptorContext context) {
			// Only ValueRange offers a choice list. Its items come from the owner's supported
			// ranges, with display text looked up by the ValueRange overload of BuildItems.
			if (context.PropertyDescriptor.Name == "ValueRange")
				return ListablePropertyItem.BuildItems(this.m_owner.getSptedValueRanges());
			return null;
		}

		#endregion ... public methods ...

	}

	/// <summary>
	/// The constructor accepts only an IAnalogInputChannel owner, which is why the casts of m_owner
	/// in the properties below succeed.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class AnalogInputChannel : AnalogChannel {

		#region ... constructors ...

		private AnalogInputChannel() { }

		internal AnalogInputChannel(IAnalogInputChannel owner, int ch)
			: base(owner, ch) { }

		#endregion ... constructors ...

		#region ... properties ...

		[Browsable(false)]
		[Description("Signal type of the analog input channel.")]
		[Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia.Design, Version=1.0.1.0, Culture=neutral, PublicKeyToken=463f5928d60183a0",
			typeof(UITypeEditor))]
		public AiSignalType SignalType {
			get { return ((IAnalogInputChannel)m_owner).getSignalType(m_ch); }
			set { ((IAnalogInputChannel)m_owner).setSignalType(m_ch, value); }
		}


		[Browsable(false)]
		[Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia.Design, Version=1.0.1.0, Culture=neutral, PublicKeyToken=463f5928d60183a0",
			typeof(UITypeEditor))]
		[Description("The return type of burnout detect.")]
		public BurnoutRetType BurnoutRetType {
			get { return ((IAnalogInputChannel)m_owner).getBurnoutRetType(m_ch); }
			set { ((IAnalogInputChannel)m_owner).setBurnoutRetType(m_ch, value); }
		}

		[Browsable(false)]
		[Description("The return value of burnout detect.")]
		public double BurnoutRetValue {
			get { return ((IAnalogInputChannel)m_owner).getBurnoutRetValue(m_ch); }
			set { ((IAnalogInputChannel)m_owner).setBurnoutRetValue(m_ch, value); }
		}

		#endregion

		#region ... public methods ...

		public override object[] GetSupportedValues(ITypeDescriptorContext context) {
			switch (context.PropertyDescriptor.Name) {
				case "SignalType":
					// The generic BuildItems is used here, so entries show the enum text. Names
					// not handled here fall through to the base class, which supplies the
					// ValueRange list.
					return ListablePropertyItem.BuildItems<AiSignalType>(((IAnalogInputChannel)m_owner).getSptedSignalTypes());
				case "BurnoutRetType":
					return ListablePropertyItem.BuildItems<BurnoutRetType>(((IAnalogInputChannel)m_owner).getSptedBurnoutRetTypes());
				default:
					return base.GetSupportedValues(context);
			}
		}

		#endregion ... public methods...

	}

	/// <summary>
	/// Per-channel view of the noise-filter enable flag, forwarding every read and write to the
	/// owner by channel index.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class NoiseFilterChannel {

		#region ... fields ...
		internal INoiseFilterChannel m_owner;
		internal int m_ch;
	
		#endregion

		#region ... constructors ...

		protected NoiseFilterChannel() { }

		internal NoiseFilterChannel(INoiseFilterChannel owner, int ch) {
			this.m_owner = owner;
			this.m_ch = ch;
		}

		#endregion ... constructors ...

		#region ... properties ...

		public int Channel { get { return this.m_ch; } }

		[Description("Enables the noise filter function.")]
		public bool Enabled {
			get { return m_owner.getNosFltEnabled(m_ch); }
			set { m_owner.setNosFltEnabled(m_ch, value); }
		}

		#endregion ... properties ...

		#region ... public methods ..

		public override string ToString() {
			return "";
		}
		#endregion ... public methods ...

	}

	/// <summary>
	/// Per-channel interrupt settings view. Enabled, Gated and TrigEdge each forward to the owner
	/// by channel index.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class DiintChannel : IListableProperty {

		#region ... fields ...

	
		internal IDiintChannel m_owner;
		internal int m_ch;

		#endregion ... fields ...

		#region ... constructors ...

		protected DiintChannel() { }

		internal DiintChannel(IDiintChannel owner, int ch) {
			this.m_owner = owner;
			this.m_ch = ch;
		}

		#endregion ... constructors ...

		#region ... properties ...

		public int Channel { get { return m_ch; } }


		[Description("Enables the interrupt of the channel.")]
		public bool Enabled {
			get { return m_owner.getIntEnabled(m_ch); }
			set { m_owner.setIntEnabled(m_ch, value); }
		}

		[Description("Enables the gate of the channel's interrupt.")]
		public bool Gated {
			get { return m_owner.getGated(m_ch); }
			set { m_owner.setGated(m_ch, value); }
		}

		[Description("The trigger edge of the interrupt.")]
		[Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia.Design, Version=1.0.1.0, Culture=neutral, PublicKeyToken=463f5928d60183a0",
			typeof(UITypeEditor))]
		public ActiveSignal TrigEdge {
			get { return m_owner.getIntTrigEdge(m_ch); }
			set { m_owner.setIntTrigEdge(m_ch, value); }
		}

		#endregion ... properties ...

		#region ... obsolete fields & methods ...

		[Obsolete("The property is obsolete. Using 'Gated' instead.")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Description("Enables the gate of the channel's interrupt.")]
		public bool GateEnabled {
			// Uses the same owner getter and setter as Gated, so the two properties always report
			// and change the same setting.
			get { return m_owner.getGated(m_ch); }
			set { m_owner.setGated(m_ch, value); }
		}

		#endregion ... obsolete fields & methods ...

		#region ... public methods ...

		public override string ToString() {
			return "";
		}

		public virtual object[] GetSupportedValues(ITypeDescriptorContext context) {
			switch (context.PropertyDescriptor.Name) {
				case "TrigEdge":
					// Only TrigEdge offers a choice list, built from the edges the owner reports
					// as supported. Every other property name yields null.
					return ListablePropertyItem.BuildItems<ActiveSignal>(m_owner.getSptedTrigEdge());
				default:
					return null;
			}
		}

		#endregion ... public methods ...

	}

	/// <summary>
	/// Per-port view over the owner's change-detection mask, with one byte per port.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class DiCosintPort {

		#region ... fields ...

		internal IDiCosintPort m_owner;
		internal int m_port;

		#endregion ... fields ...

		#region ... constructors ...

		protected DiCosintPort() { }

		internal DiCosintPort(IDiCosintPort owner, int port) {
			this.m_owner = owner;
			this.m_port = port;
		}

		#endregion ... constructors ...

		#region ... properties ...

		public int Port { get { return m_port; } }

		[Description("The channels in the port which will be detected.")]
		public byte Mask {
			get { return m_owner.getMask(m_port); }
			set { m_owner.setMask(m_port, value); }
		}
		#endregion ... properties ...

		#region ... obsolete fields & methods ...

		[Obsolete("The property is obsolete. Using 'Mask' instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[Description("The channels in the port which will be detected.")]
		public byte EnabledChannels {
			// Reads and writes the same owner mask as Mask.
			get { return m_owner.getMask(m_port); }
			set { m_owner.setMask(m_port, value); }
		}

		#endregion ... obsolete fields & methods ...

		#region ... public methods ..
		public override string ToString() {
			return "";
		}
		#endregion ... public methods ...

	}


	/// <summary>
	/// Per-port direction view. Unlike the channel views, its choice list is requested from the
	/// owner for this specific port.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class PortDirection : IListableProperty {

		#region ... fields ...

		internal IPortDirection m_owner;
		internal int m_port;

		#endregion ... fields ...

		#region ... constructors ...

		protected PortDirection() { }

		internal PortDirection(IPortDirection owner, int port) {
			m_owner = owner;
			m_port = port;
		}

		#endregion ... constructors ...

		#region ... properties ...

		public int Port { get { return m_port; } }

		[Description("The port direction, each bit for one channel, input:0, output:1")]
		[Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia.Design, Version=1.0.1.0, Culture=neutral, PublicKeyToken=463f5928d60183a0",
			typeof(UITypeEditor))]
		public DioPortDir Direction {
			get { return m_owner.getPortDirection(m_port); }
			set { m_owner.setPortDirection(m_port, value); }
		}

		#endregion ... properties ...

		#region ... public methods ..
		public override string ToString() {
			return "";
		}
		public virtual object[] GetSupportedValues(ITypeDescriptorContext context) {
			if (context.PropertyDescriptor.Name == "Direction")
				return ListablePropertyItem.BuildItems<DioPortDir>(m_owner.getSptedDirection(m_port));
			return null;
		}
		#endregion ... public methods ...
	}
}
