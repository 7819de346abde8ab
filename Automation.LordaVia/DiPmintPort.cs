/*
 * Wraps one native pattern-match interrupt port for the property grid, keeping a slot of the
 * shared DiPmintPortDataSet in step with the native object. Getters refresh the slot from the
 * native port unless the owner is designing, and setters check the owner's CanEditProperty before
 * writing the slot and then the native port. The obsolete properties forward to Mask and Pattern.
 */
namespace Automation.LordaVia {
	using System;
	using System.ComponentModel;

	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class DiPmintPort {

		#region ... fields ...

		/// <summary>
		/// Supplies the Designing and CanEditProperty flags that gate every read and write.
		/// </summary>
		internal DioCtrlBase m_owner;
		internal DiPmintPortDataSet m_dataset;
		/// <summary>
		/// Handle passed to every TDiPmintPort call.
		/// </summary>
		internal IntPtr m_nativeObj;
		// Index of this port's slot in the shared dataset arrays; it matches the port's position
		// in the native array.
		internal int m_dataIdx;

		#endregion ... fields ...

		#region ... constructors ...

		/// <summary>
		/// Leaves all fields at their defaults; only the internal constructor ties a port to its
		/// owner, dataset slot and native port.
		/// </summary>
		protected DiPmintPort() { }

		internal DiPmintPort(DioCtrlBase owner, DiPmintPortDataSet dataset, int dataIdx, IntPtr nativeDiPmintPort) {
			m_owner = owner;
			m_dataset = dataset;
			m_dataIdx = dataIdx;
			m_nativeObj = nativeDiPmintPort;
		}

		#endregion ... constructors ...

		#region ... properties ...

		/// <summary>
		/// Read from the native port on every access and never cached.
		/// </summary>
		public int Port { get { return TDiPmintPort.getPort(m_nativeObj); } }

		[Description("The channels in the port which will be detected.")]
		public byte Mask {
			// Outside design time the native mask refreshes the cache; at design time the cached
			// value is returned as it is.
			get {
				if (!m_owner.Designing)
					m_dataset.Mask[m_dataIdx] = TDiPmintPort.getMask(m_nativeObj);
				return m_dataset.Mask[m_dataIdx];
			}
			set {
				// The check runs before any write, so a refused edit changes neither the cache nor
				// the native port.
				if (!m_owner.CanEditProperty)
					DaqException.xthrow(ErrorCode.ErrorFuncBusy, "Property value cannot be edited at present!");
				m_dataset.Mask[m_dataIdx] = value;
				TDiPmintPort.setMask(m_nativeObj, value);
			}
		}

		[Description("The pattern match value.")]
		public byte Pattern {
			get {
				// Same design-time rule as Mask.
				if (!m_owner.Designing)
					m_dataset.Pattern[m_dataIdx] = TDiPmintPort.getPattern(m_nativeObj);
				return m_dataset.Pattern[m_dataIdx];
			}
			set {
				if (!m_owner.CanEditProperty)
					DaqException.xthrow(ErrorCode.ErrorFuncBusy, "Property value cannot be edited at present!");
				m_dataset.Pattern[m_dataIdx] = value;
				TDiPmintPort.setPattern(m_nativeObj, value);
			}
		}

		#endregion ... properties ...

		#region ... obsolete fields & methods ...

		[Obsolete("The property is obsolete. Using 'Mask' instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[Description("The channels in the port that enabled pattern match interrupt.")]
		public byte EnabledChannels {
			// Uses the same accessor as Mask.
			get { return Mask; }
			set { Mask = value; }
		}

		[Obsolete("The property is obsolete. Using 'Pattern' instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[Description("The pattern match value.")]
		public byte PatternMatchValue {
			// Uses the same accessor as Pattern.
			get { return Pattern; }
			set { Pattern = value; }
		}

		#endregion ... obsolete fields & methods ...

		#region ... public methods ..
		/// <summary>
		/// The text form of a port is always an empty string.
		/// </summary>
		public override string ToString() {
			return "";
		}
		#endregion

	}
}
