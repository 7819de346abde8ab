/*
 * Wraps the digital ports of a device: DioPortDataSet caches each port's direction mask and DI
 * inversion mask in arrays indexed by port number, and PortDirection exposes one port through its
 * native handle and that shared cache. Direction reads refresh the cache at run time, while
 * DiInversePort reads come from the cache alone; setters check edit permission and write the cache
 * before the native port. Other port settings go straight to the native object. GetSupportedValues
 * and IsPortDirValid derive the allowed directions from the port type in the owner's features.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace Automation.LordaVia {
	internal class DioPortDataSet {
		public Byte[] Direction;
		public Byte[] DiInversePort;

		public DioPortDataSet (IntPtr nativePorts) {
			// With no ports both arrays stay null; otherwise they are sized once here, so a native
			// array given later to LoadFrom or SaveTo must not hold more ports than this one.
			Int32 count = TArray.getLength(nativePorts);
			if (count == 0) {
				return;
			}
			Direction = new Byte[count];
			DiInversePort = new Byte[count];
			LoadFrom(nativePorts);
		}
		public void LoadFrom (IntPtr nativePorts) {
			// Copies each port's settings from native into the cache; SaveTo is the reverse,
			// writing cached values back to the native ports in the same index order.
			for (Int32 i = 0; i < TArray.getLength(nativePorts); i++) {
				IntPtr port = TArray.getItem(nativePorts, i);
				Direction[i] = (Byte)TDioPort.getDirection(port);
				DiInversePort[i] = TDioPort.getDiInversePort(port);
			}
		}
		public void SaveTo (IntPtr nativePorts) {
			for (Int32 i = 0; i < TArray.getLength(nativePorts); i++) {
				IntPtr port = TArray.getItem(nativePorts, i);
				TDioPort.setDirection(port, Direction[i]);
				TDioPort.setDiInversePort(port, DiInversePort[i]);
			}
		}
	}

	public class PortDirection : IListableProperty {

		private DioCtrlBase           m_owner;
		private DioPortDataSet m_dataset;
		private IntPtr          m_nativeObj;

		internal PortDirection (DioCtrlBase owner, DioPortDataSet dataset, IntPtr nativePort) {
			m_owner = owner;
			m_dataset = dataset;
			m_nativeObj = nativePort;
		}
		/// <summary>
		/// An empty string gives the port no summary text of its own in a property grid.
		/// </summary>
		public override string ToString () {
			return "";
		}

		/// <summary>
		/// Read from the native port on each access and used as the index into the dataset arrays.
		/// </summary>
		public Int32 Port {
			get { return TDioPort.getPort(m_nativeObj); }
		}
        //comment obsolete warning because we are checking it here
#pragma warning disable 0618
        [Obsolete("The property is obsolete. Use 'DirectionMask' instead.")]
        [Browsable(false)]
		[Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral," +
            " PublicKeyToken=463f5928d60183a0", typeof(UITypeEditor))]
		[Description("The port direction, each bit for one channel, input:0, output:1")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public DioPortDir Direction {
			// Obsolete alias over DirectionMask, casting between the enum and the raw byte, so
			// both share the same checks and cache.
			get {
				return (DioPortDir)DirectionMask;
			}
			set {
				DirectionMask = (Byte)value;
			}
		}
#pragma warning restore 0618
        [Description("The port direction, each bit for one channel, input:0, output:1")]
        public Byte DirectionMask {
            get {
                // At run time the native direction is copied into the cache before returning; in
                // design mode the cached mask is returned.
                if (!m_owner.Designing) {
                    m_dataset.Direction[Port] = (Byte)TDioPort.getDirection(m_nativeObj);
                }
                return m_dataset.Direction[Port];
            }
            // Checks in order: edit permission, then that the device allows programmable ports,
            // then that IsPortDirValid accepts this mask for the port's type; only then are the
            // cache and native port written.
            set {
                //check
                if (!m_owner.CanEditProperty) {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotAvailable);
                }
                if (!m_owner.Features.PortProgrammable) {
                    DaqException.xthrow(ErrorCode.ErrorPropReadOnly);
                }
                if (!IsPortDirValid(Port, value)) {
                    DaqException.xthrow(ErrorCode.ErrorPropValueNotSpted);
                }

                //update dataset
                m_dataset.Direction[Port] = value;
                //update critical properties to native
                TDioPort.setDirection(m_nativeObj, value);
            }
        }
		[Description("Whether the driver should inverse the DI port data or not. Each bit for one channel, inverse:1, not inverse:0")]
		public Byte DiInversePort {
			get {
				// Served from the cache only, with no native read even at run time.
				return m_dataset.DiInversePort[Port];
			}
			set {
				if (!m_owner.CanEditProperty) {
					DaqException.xthrow(ErrorCode.ErrorPrivilegeNotAvailable);
				}
				m_dataset.DiInversePort[Port] = value;
                TDioPort.setDiInversePort(m_nativeObj, value);
			}
		}
		/// <summary>
		/// DiOpenState, DoPresetValue and DoCircuitType have no cache; reads and writes go to the
		/// native port, and the native setter's error code is passed to DaqException.xthrow.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Byte DiOpenState {
			get {
				return TDioPort.getDiOpenState(m_nativeObj);
			}
			set {
				DaqException.xthrow(TDioPort.setDiOpenState(m_nativeObj, value));
			}
		}
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Byte DoPresetValue {
			get {
				return TDioPort.getDoPresetValue(m_nativeObj);
			}
			set {
				DaqException.xthrow(TDioPort.setDoPresetValue(m_nativeObj, value));
			}
		}
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public DoCircuitType DoCircuitType {
			get {
				return (DoCircuitType)TDioPort.getDoCircuitType(m_nativeObj);
			}
			set {
				DaqException.xthrow(TDioPort.setDoCircuitType(m_nativeObj, (Int32)value));
			}
		}

		public virtual Object[] GetSupportedValues (ITypeDescriptorContext context) {
			Object value = null;
			// Only the Direction property gets a list, chosen by the port's type; any other
			// property or port type yields null.
			if (context.PropertyDescriptor.Name == "Direction") {
				Byte portType = m_owner.Features.PortsType[Port];
				if (portType == (byte)DioPortType.Port8255A || portType == (byte)DioPortType.PortDio) {
					value = new DioPortDir[]{DioPortDir.Input, DioPortDir.Output};
				} else if (portType == (byte)DioPortType.Port8255C) {
					value = new DioPortDir[]{DioPortDir.Input, DioPortDir.Output, DioPortDir.LoutHin, DioPortDir.LinHout};
				} else if (portType == (byte)DioPortType.PortDi) {
					value = new DioPortDir[]{DioPortDir.Input};
				}else if (portType == (byte)DioPortType.PortDo) {
					value = new DioPortDir[]{DioPortDir.Output};
				}
			}
			if (value == null) {
				return null;
			}
			return ListablePropertyItem.BuildItems(value);
		}

		/// <summary>
		/// Type 5 accepts any mask, 2 and 3 only Input or Output, 4 also the two mixed directions; every
		/// other type code is rejected, so setting DirectionMask on such a port always throws.
		/// </summary>
		internal bool IsPortDirValid(int port, byte value) {
			//check if port support this dir
			byte type = m_owner.Features.PortsType[port];
			if (type == (byte)DioPortType.PortIndvdlDio) {
				return true;
			}
			if (type == (byte)DioPortType.Port8255A || type == (byte)DioPortType.PortDio) {
				return (value == (byte)DioPortDir.Input) || (value == (byte)DioPortDir.Output) ;
			} else if (type == (byte)DioPortType.Port8255C) {
				switch (value) {
				case (byte)DioPortDir.Input:
				case (byte)DioPortDir.Output:
				case (byte)DioPortDir.LinHout:
				case (byte)DioPortDir.LoutHin:
					return true;
				}
				return false;
			}

			return false;
		}

	}

	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class DioPort : PortDirection {
		/// <summary>
		/// Adds only the ExpandableObjectConverter for expandable display in a property grid.
		/// </summary>
		internal DioPort (DioCtrlBase ctrl, DioPortDataSet dataset, IntPtr nativePort) : base(ctrl, dataset, nativePort) {
		}
	}
}
