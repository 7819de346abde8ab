/*
 * Designer component for immediate digital output: each read and write method forwards its
 * arguments unchanged to the device module, cast to LordaViaDio, and returns that module's
 * ErrorCode, so no state is kept here.
 */
using System;

using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;

namespace Automation.LordaVia
{
    [DesignTimeVisible(true)]
    [Designer("Automation.LordaVia.Design.InstantDoDesigner, Automation.LordaVia.Design, Version=1.0.1.0, Culture=neutral, PublicKeyToken=463f5928d60183a0")]
    [ToolboxItem(true)]
    [DefaultProperty("SelectedDevice")]
    [ToolboxBitmap(typeof(InstantDoCtrl), "Icon.InstantDoCtrl.bmp")]
    public class InstantDoCtrl : DoCtrlBase
    {
        public InstantDoCtrl() : base() { }
        public InstantDoCtrl(System.ComponentModel.IContainer container) : base(container) { }

        public ErrorCode Write(int port, byte data)
        {
            // The cast throws InvalidCastException if Module is not a LordaViaDio, so the control
            // must be bound to such a module first.
            return ((LordaViaDio)Module).DoWrite(port, data);
        }
        public ErrorCode Write(int portStart, int portCount, byte[] data)
        {
            return ((LordaViaDio)Module).DoWrite(portStart, portCount, data);
        }
        public ErrorCode WriteBit(int port, int bit, byte data)
        {
            return ((LordaViaDio)Module).DoWriteBit(port, bit, data);
        }

        public ErrorCode Read(int port, out byte data)
        {
            return ((LordaViaDio)Module).DoRead(port, out data);
        }
        /// <summary>
        /// The data buffer is the caller's own, passed through as is.
        /// </summary>
        public ErrorCode Read(int portStart, int portCount, byte[] data)
        {
            return ((LordaViaDio)Module).DoRead(portStart, portCount, data);
        }
        /// <summary>
        /// The bit forms address a single bit within one port.
        /// </summary>
        public ErrorCode ReadBit(int port, int bit, out byte data)
        {
            return ((LordaViaDio)Module).DoReadBit(port, bit, out data);
        }
    }
}
