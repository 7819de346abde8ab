using System;

using System.ComponentModel;
using System.Drawing; 
using System.Security.Permissions; 

namespace Automation.LordaVia
{
    /// <summary>
    /// Defines the <see cref="InstantDoCtrl"/> control class.
    /// This control is used to manage and control the operation process of DO device.
    /// </summary>
    [DefaultProperty("SelectedDevice")]
    [ToolboxBitmap(typeof(InstantDoCtrl), "Icon.InstantDoCtrl.bmp")]
    [DesignTimeVisible(true)]
    [ToolboxItem(true)]
    [Designer("Automation.LordaVia.Design.InstantDoDesigner, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0")]
    public class InstantDoCtrl : DioCtrlBase
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="InstantDoCtrl"/> class.
        /// </summary>
        public InstantDoCtrl()
        {
            // Binds this control to the instant DO scenario in the native layer.
            NativeCtrl = TDaqCtrlBase.Create(Scenario.SceInstantDo);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InstantDoCtrl"/> class.
        /// </summary>
        /// <param name="container">
        /// Represents the container control of <see cref="InstantDoCtrl"/>.
        /// </param>
        public InstantDoCtrl(System.ComponentModel.IContainer container)
            : base(container)
        {
            // Same native binding as the parameterless constructor, with the control also
            // registered in the designer container.
            NativeCtrl = TDaqCtrlBase.Create(Scenario.SceInstantDo);
        }
        #endregion

        /// <summary>
        /// Writes the DO data to a specified port, and This method along with the base class property <see cref="DioCtrlBase.SelectedDevice"/> provide comprehensive
        /// method to manipulate single DO port.
        /// </summary>
        /// <param name="port">Specify the start port number to write digital output data, and the available range of value could be got from
        ///  the property <see cref="InstantDoCtrl.SelectedDevice"/>.</param>
        /// <param name="data">The digital output data.</param>
        /// <returns>
        /// Returns an <see cref="ErrorCode">status code</see>  reflecting the result of the method.
        /// </returns>
        public ErrorCode Write(int port, byte data)
        {
            // A single port is written through WriteAny with a count of 1 and a one-byte array.
            byte[] optData = new byte[1] { data };
            return TInstantDoCtrl.WriteAny(NativeCtrl, port, 1, optData);
        }
       
        /// <summary>
        /// Writes the DO data to a series of ports, and This method along with the base class property <see cref="DioCtrlBase.SelectedDevice"/> provide comprehensive
        /// method to manipulate multiple DO port.
        /// </summary>
        /// <param name="portStart">Specify the number of the first port where digital output starts.</param>
        /// <param name="portCount">Specify the number of ports to write.</param>
        /// <param name="data">The array of digital output data.</param>
        /// <returns>
        /// Returns an <see cref="ErrorCode">status code</see>  reflecting the result of the method.
        /// </returns>
        public ErrorCode Write(int portStart, int portCount, byte[] data)
        {
            // data must hold at least portCount bytes. Here the array and count go to the driver
            // without any check in this method.
            return TInstantDoCtrl.WriteAny(NativeCtrl, portStart, portCount, data);
        }

        /// <summary>
        /// Writes a single bit data to a specified port, and This method along with the base class property <see cref="DioCtrlBase.SelectedDevice"/> provide comprehensive
        /// method to manipulate single DO bit.
        /// </summary>
        /// <param name="port">Specify the number of the port to write single bit data.</param>
        /// <param name="bit">Specify the number of the bit to write.</param>
        /// <param name="data">The single bit output data to write.</param>
        /// <returns>
        /// Returns an <see cref="ErrorCode">status code</see>  reflecting the result of the method.
        /// </returns>
        public ErrorCode WriteBit(int port, int bit, byte data)
        {
            // data holds the bit value to write; no conversion is done here.
            return TInstantDoCtrl.WriteBit(NativeCtrl, port, bit, data);
        }

        /// <summary>
        /// Reads the DO data from a specified port, and This method along with the base class property <see cref="DioCtrlBase.SelectedDevice"/> provide comprehensive
        /// method to manipulate single DO port.
        /// </summary>
        /// <param name="port">Specify the start port number to read digital output data, and the available range of value could be got from
        ///  the property <see cref="InstantDoCtrl.SelectedDevice"/>.</param>
        /// <param name="data">An output parameter to receive the data read from the port.</param>
        /// <returns>
        /// Returns an <see cref="ErrorCode">status code</see>  reflecting the result of the method.
        /// </returns>
        public ErrorCode Read(int port, out byte data)
        {
            // Reads through the same multi-port call as the array overload, with a count of 1.
            byte[] iptData = new byte[1];
            ErrorCode ret = TInstantDoCtrl.ReadAny(NativeCtrl, port, 1, iptData);
            // data is taken from the buffer even when ret reports failure, so callers should check
            // ret before using it.
            data = iptData[0];
            return ret;
        }

        /// <summary>
        /// Reads the DO data from a series of ports, and This method along with the base class property <see cref="DioCtrlBase.SelectedDevice"/> provide comprehensive
        /// method to manipulate multiple DO port.
        /// </summary>
        /// <param name="portStart">Specify the number of the first port where reading starts.</param>
        /// <param name="portCount">Specify the number of ports to read.</param>
        /// <param name="data">The array to receive the data read from the ports.</param>
        /// <returns>
        /// Returns an <see cref="ErrorCode">status code</see>  reflecting the result of the method.
        /// </returns>
        public ErrorCode Read(int portStart, int portCount, byte[] data)
        {
            // data must hold at least portCount bytes to receive the result.
            return TInstantDoCtrl.ReadAny(NativeCtrl, portStart, portCount, data);
        }

        /// <summary>
        /// Reads a single bit data from a specified port, and This method along with the base class property <see cref="DioCtrlBase.SelectedDevice"/> provide comprehensive
        /// method to manipulate single DO bit.
        /// </summary>
        /// <param name="port">Specify the number of the port to read single bit data.</param>
        /// <param name="bit">Specify the number of the bit to read.</param>
        /// <param name="data"> An output parameter to receive the single bit output data.</param>
        /// <returns>
        /// Returns an <see cref="ErrorCode">status code</see>  reflecting the result of the method.
        /// </returns>
        public ErrorCode ReadBit(int port, int bit, out byte data)
        {
            return TInstantDoCtrl.ReadBit(NativeCtrl, port, bit, out data);
        }
    }
}
