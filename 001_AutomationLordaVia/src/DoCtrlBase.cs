/*
 * Digital-output control that accepts a device module only when it reports at least one defined
 * port type, offers only the two write access modes, and refuses to initialize unless the module
 * exposes output channels. One DoFeatures object is built in each constructor and bound to this
 * control. It is handed to DioCtrlBase through GetFeatures and exposed as Features.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Security.Permissions;

using Automation.LordaVia;

namespace Automation.LordaVia
{
    /// <summary>
    /// Digital Output controller
    /// </summary>
    [ToolboxItem(false)]
    [DesignTimeVisible(false)]
    public class DoCtrlBase : DioCtrlBase
    {
        protected DoFeatures m_features;

        /// <summary>
        /// Construction
        /// </summary>
        public DoCtrlBase() : base()
        {
            // Both constructors build the features object, so Features and GetFeatures never
            // return null once construction has finished.
            m_features = new DoFeatures(this);
        }

        public DoCtrlBase(System.ComponentModel.IContainer container)
            : base(container)
        {
            m_features = new DoFeatures(this);
        }

        [Browsable(false)]
        public DoFeatures Features
        {
            get { return m_features; }
        }

        protected override AccessMode[] SptedModes()
        {
            // Only the two write modes are listed; no read mode is offered for an output control.
            return new AccessMode[] { AccessMode.ModeWrite, AccessMode.ModeWriteWithReset };
        }

        protected override Boolean IsSuitable(LordaViaModule module)
        {
            if (base.IsSuitable(module))
            {
                Int32 portCount;
                // The port count is read first to size the buffer for the port-type query. A count
                // of zero yields an empty array, so the loop does nothing and the module is
                // rejected.
                module.Property.Get(PropertyId.CFG_FeaturePortsCount, out portCount);
                Byte[] portTypes = new Byte[portCount];
                module.Property.Get(PropertyId.CFG_FeaturePortsType, portCount, portTypes);
                foreach (Byte type in portTypes)
                {
                    // One port with a defined type is enough; for example, types {Undef, Undef, X}
                    // accept the module at the third entry.
                    if (type != (Byte)PortType.PortType_Undef)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        protected override DioFeatures GetFeatures()
        {
            return m_features;
        }   

        // support terminal-board command handler(ConfigDialog)
        protected override Boolean InitializeControl()
        {
            if (!base.InitializeControl())
                return false;

            // Initialization fails when the module reports no channels or lacks digital-output
            // support, even if the base setup succeeded.
            if (m_features.ChannelCountMax == 0 || !m_features.DoSupported)
            {
                return false;
            }

            return true;
        }

        protected override void DeinitializeControl()
        {
            base.DeinitializeControl();
        }

        // ISerializable implementation
        internal override void SerializeControl(SerializationInfo info, StreamingContext context)
        {
            base.SerializeControl(info, context);
        }

        // ISerializable implementation
        internal override void DeserializeControl(SerializationInfo info, StreamingContext context)
        {
            base.DeserializeControl(info, context);

            if (!Initialized || SelectedDevice.DeviceMode == AccessMode.ModeNone)
            {
                return;
            }
        }
    }
}
