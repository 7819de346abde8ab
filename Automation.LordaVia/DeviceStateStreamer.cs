/*
 * Lets a device control or DAQ control take part in ISerializable serialization by forwarding
 * GetObjectData to the owner's SerializeControl. During deserialization the protected constructor
 * keeps the incoming SerializationInfo and context, and Info and Context expose them so the owner
 * can read its state back. An instance built that way can be serialized again, and every stored
 * entry is then copied unchanged.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Automation.LordaVia
{
    [Serializable]
    public class DeviceStateStreamer : ISerializable
    {
        DeviceCtrlBase m_owner;
        DaqCtrlBase m_daqOwner;
        SerializationInfo m_info;
        StreamingContext m_context;

        public DeviceStateStreamer(DeviceCtrlBase owner)
        {
            this.m_owner = owner;
        }

        public DeviceStateStreamer(DaqCtrlBase owner)
        {
            this.m_daqOwner = owner;
        }

        /// <summary>
        /// The formatter calls this constructor during deserialization. Both owner fields stay
        /// null, so GetObjectData takes the copy branch.
        /// </summary>
        protected DeviceStateStreamer(SerializationInfo info, StreamingContext context)
        {
            this.m_info = info;
            this.m_context = context;
        }

        public SerializationInfo Info
        {
            get { return m_info; }
        }
        public StreamingContext Context
        {
            get { return m_context; }
        }


        #region ISerializable 成员

        /// <summary>
        /// The demand requires callers to hold the SerializationFormatter permission before any
        /// state is written.
        /// </summary>
        [System.Security.Permissions.SecurityPermission(
        System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The device owner takes precedence, and the DAQ owner is used only when it is null.
            if (m_owner != null)
            {
                m_owner.SerializeControl(info, context);

            }
            else if (m_daqOwner != null)
            {
                m_daqOwner.SerializeControl(info, context);
            }
            else
            {
                if (m_info != null)
                {
                    SerializationInfoEnumerator enu = m_info.GetEnumerator();
                    if (enu != null)
                    {
                        while (enu.MoveNext())
                        {
                            // Each name, value and type is re-added as it was stored, so the
                            // output matches the captured info.
                            info.AddValue(enu.Name, enu.Value, enu.ObjectType);
                        }
                        return;
                    }
                }
                else
                {
                    // This is reached only when there is no owner and no captured info, such as an
                    // instance constructed with a null owner.
                    throw new InvalidOperationException("Save device setting failed");
                }
            }
        }

        #endregion
    }
}
