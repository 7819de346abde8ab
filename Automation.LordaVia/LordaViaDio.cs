using System;
using System.Security.Permissions;

namespace Automation.LordaVia
{
    #region LordaViaDio

    /// <summary>
    /// Provides a full set of methods to control the Dio modules.
    /// </summary>
    /// <remarks>
    /// All the operations in this class is performed synchronously.
    /// </remarks>
    public abstract class LordaViaDio : LordaViaModule
    {
        #region common methods

        /// <summary>
        /// Reads the data from one port of the digital input channels.
        /// </summary>
        /// <param name="port">
        /// Specify the port to be read.Range{0~<see cref="Automation.LordaVia.DiDoFeatures.PortCount"/>-1}.
        /// </param>
        /// <param name="data">
        /// A byte variable which will contain to the reading valid data, note that, the high n-bits of the
        /// byte will lose when the port byte size is n.
        /// </param>
        /// <returns>
        /// Returns the result of the operation.If the operation encounters any error, it will return an
        /// error code to indicate the error information;otherwise return <see cref="Automation.LordaVia.ErrorCode.Success"/>.
        /// </returns>
        public unsafe ErrorCode DiRead(int port ,out byte data)
        {
            // The out byte is pinned so the native call can write straight into the caller's
            // variable; the call asks for exactly one port.
            fixed (byte* pData = &data)
            {
                return LordaViaApi.AdxDiReadPorts(Handle, port, 1, pData);
            }
        }

        /// <summary>
        /// Reads the data from multiple(n) ports of the digital input channels at one time.
        /// </summary>
        /// <param name="portStart">
        /// Specify the start port number of the sequence of ports.Range{0~<see cref="Automation.LordaVia.DiDoFeatures.PortCount"/>-1}.
        /// </param>
        /// <param name="portCount">
        /// Specify the port count of the sequence of ports.RANGE{1~<see cref="Automation.LordaVia.DiDoFeatures.PortCount"/>-portStart}.
        /// </param>
        /// <param name="data">
        /// A byte array which will contain to the reading valid data,the high n-bits of the first port lose if the portCount
        /// is n, the low 8-n bits of the last port is invalid if the sum of portCount and portStart is <see cref="Automation.LordaVia.DiDoFeatures.PTCount"/>
        /// </param>
        /// <returns>
        /// Returns the result of the operation.If the operation encounters any error, it will return an
        /// error code to indicate the error information;otherwise return <see cref="Automation.LordaVia.ErrorCode.Success"/>.
        /// </returns>
        public unsafe ErrorCode DiRead(int portStart, int portCount, byte[] data)
        {
            // The caller sizes the array; the length is not checked here, so it must hold at least
            // portCount bytes or the native side writes past it. A null array pins as a null
            // pointer.
            fixed (byte* pData = data)
            {
                return LordaViaApi.AdxDiReadPorts(Handle, portStart, portCount, pData);
            }
        }

        /// <summary>
        /// Reads a single bit of one input port into data through a pinned pointer, as DiRead does
        /// for a whole port.
        /// </summary>
        public unsafe ErrorCode DiReadBit(int port, int bit, out byte data)
        {
            fixed (byte* pData = &data)
            {
                return LordaViaApi.AdxDiReadBit(Handle, port, bit, pData);
            }
        }

        /// <summary>
        /// Output the data to one port of the digital output channels.
        /// </summary>
        /// <param name="port">
        /// Specify the port to be written.Range{0~<see cref="Automation.LordaVia.DiDoFeatures.PortCount"/>-1}.
        /// </param>
        /// <param name="data">
        /// The writing valid data, note that, the high n-bits of the byte will lose if the port byte size is n.
        /// </param>
        /// <returns>
        /// Returns the result of the operation.If the operation encounters any error, it will return an
        /// error code to indicate the error information;otherwise return <see cref="Automation.LordaVia.ErrorCode.Success"/>.
        /// </returns>
        public unsafe ErrorCode DoWrite(int port, byte data)
        {
            // Taking the address of the by-value parameter needs no fixed block, since a parameter
            // lives on the stack and cannot be moved by the collector.
            return LordaViaApi.AdxDoWritePorts(Handle, port, 1, &data);
        }

        /// <summary>
        /// Output the data to multiple(n) ports of the digital output channels.
        /// </summary>
        /// <param name="portStart">
        /// Specify the start port number of the sequence of ports.Range{0~<see cref="Automation.LordaVia.DiDoFeatures.PortCount"/>-1}.
        /// </param>
        /// <param name="portCount">
        /// Specify the port count of the sequence of ports.RANGE{1~<see cref="Automation.LordaVia.DiDoFeatures.PortCount"/>-portStart}.
        /// </param>
        /// <param name="data">
        /// The writing valid data, note that the high n-bits of the first port lose if the portCount
        /// is n, the low 8-n bits of the last port is invalid if the sum of portCount and portStart is <see cref="Automation.LordaVia.DiDoFeatures.PTCount"/>
        /// 
        /// </param>
        /// <returns>
        /// Returns the result of the operation.If the operation encounters any error, it will return an
        /// error code to indicate the error information;otherwise return <see cref="Automation.LordaVia.ErrorCode.Success"/>.
        /// </returns>
        public unsafe ErrorCode DoWrite(int portStart, int portCount, byte[] data)
        {
            // The array must hold at least portCount bytes; its length is not compared with
            // portCount before the pointer is passed on.
            fixed (byte* pData = data)
            {
                return LordaViaApi.AdxDoWritePorts(Handle, portStart, portCount, pData);
            }
        }

        /// <summary>
        /// The bit value goes over by value, so nothing needs pinning here, unlike the bit read
        /// methods.
        /// </summary>
        public ErrorCode DoWriteBit(int port, int bit, byte data)
        {
            return LordaViaApi.AdxDoWriteBit(Handle, port, bit, data);
        }

        /// <summary>
        /// Reads the backed data from one port of the digital output channels.
        /// </summary>
        /// <param name="port">
        /// Specify the port to be read.Range{0~<see cref="Automation.LordaVia.DiDoFeatures.PortCount"/>-1}.
        /// </param>
        /// <param name="data">
        /// A byte variable which will contain to the valid data which is last written already, note that, the high n-bits of the
        /// byte will lose when the port byte size is n.
        /// </param>
        /// <returns>
        /// Returns the result of the operation.If the operation encounters any error, it will return an
        /// error code to indicate the error information;otherwise return <see cref="Automation.LordaVia.ErrorCode.Success"/>.
        /// </returns>
        public unsafe ErrorCode DoRead(int port, out byte data)
        {
            // Reads back what was last written to the output port, not the level sensed on the
            // pins.
            fixed (byte* pData = &data)
            {
                return LordaViaApi.AdxDoReadBackPorts(Handle, port, 1, pData);
            }
        }

        /// <summary>
        /// Reads the data from multiple(n) ports of the digital output channels at one time.
        /// </summary>
        /// <param name="portStart">
        /// Specify the start port number of the sequence of ports.Range{0~<see cref="Automation.LordaVia.DiDoFeatures.PortCount"/>-1}.
        /// </param>
        /// <param name="portCount">
        /// Specify the port count of the sequence of ports.RANGE{1~<see cref="Automation.LordaVia.DiDoFeatures.PortCount"/>-portStart}.
        /// </param>
        /// <param name="data">
        /// A byte array which will contain to the valid data which is last written already,the high n-bits of the first port lose if the portCount
        /// is n, the low 8-n bits of the last port is invalid if the sum of portCount and portStart is <see cref="Automation.LordaVia.DiDoFeatures.PTCount"/>
        /// </param>
        /// <returns>
        /// Returns the result of the operation.If the operation encounters any error, it will return an
        /// error code to indicate the error information;otherwise return <see cref="Automation.LordaVia.ErrorCode.Success"/>.
        /// </returns>
        public unsafe ErrorCode DoRead(int portStart, int portCount, byte[] data)
        {
            // The array must hold at least portCount bytes, as in the multi-port DiRead.
            fixed (byte* pData = data)
            {
                return LordaViaApi.AdxDoReadBackPorts(Handle, portStart, portCount, pData);
            }
        }

        /// <summary>
        /// Reads back one bit of an output port into data through a pinned pointer.
        /// </summary>
        public unsafe ErrorCode DoReadBit(int port, int bit, out byte data)
        {
            fixed (byte* pData = &data)
            {
                return LordaViaApi.AdxDoReadBackBit(Handle, port, bit, pData);
            }
        }

        /// <summary>
        /// The buffer pointer comes from the native side and is only handed out here; this wrapper
        /// does not release it.
        /// </summary>
        public ErrorCode DiSnapStart(EventId id, int portStart, int portCount, out IntPtr buffer)
        {
            return LordaViaApi.AdxDiSnapStart(Handle, id, portStart, portCount, out buffer);
        }

        /// <summary>
        /// Stops the snap started with the same event id.
        /// </summary>
        public ErrorCode DiSnapStop(EventId id)
        {
            return LordaViaApi.AdxDiSnapStop(Handle, id);
        }

        #endregion

        #region buffered DI methods

        /// <summary>
        /// Prepares a buffered input transfer of dataCount items; data receives a native buffer
        /// pointer that this class never frees itself.
        /// </summary>
        public ErrorCode BfdDiPrepare(int dataCount, out IntPtr data)
        {
            return LordaViaApi.AdxBufferedDiPrepare(Handle, dataCount, out data);
        }

        /// <summary>
        /// The flag goes to the native call as an int, 1 for true and 0 for false.
        /// </summary>
        public ErrorCode BfdDiRunOnce(bool asynchronous)
        {
            return LordaViaApi.AdxBufferedDiRunOnce(Handle, Convert.ToInt32(asynchronous));
        }

        /// <summary>
        /// Starts the buffered input transfer without the once-only form.
        /// </summary>
        public ErrorCode BfdDiRun()
        {
            return LordaViaApi.AdxBufferedDiRun(Handle);
        }

        /// <summary>
        /// Stops a running buffered input transfer.
        /// </summary>
        public ErrorCode BfdDiStop()
        {
            return LordaViaApi.AdxBufferedDiStop(Handle);
        }

        /// <summary>
        /// Releases what BfdDiPrepare set up, so it belongs after the transfer has stopped.
        /// </summary>
        public ErrorCode BfdDiRelease()
        {
            return LordaViaApi.AdxBufferedDiRelease(Handle);
        }
        #endregion

        #region buffered DO methods

        /// <summary>
        /// Prepares a buffered output transfer of dataCount items; data receives a native buffer
        /// pointer.
        /// </summary>
        public ErrorCode BfdDoPrepare(int dataCount, out IntPtr data)
        {
            return LordaViaApi.AdxBufferedDoPrepare(Handle, dataCount, out data);
        }

        /// <summary>
        /// The flag goes to the native call as an int, 1 for true and 0 for false.
        /// </summary>
        public ErrorCode BfdDoRunOnce(bool asynchronous)
        {
            return LordaViaApi.AdxBufferedDoRunOnce(Handle, Convert.ToInt32(asynchronous));
        }

        /// <summary>
        /// Starts the buffered output transfer without the once-only form.
        /// </summary>
        public ErrorCode BfdDoRun()
        {
            return LordaViaApi.AdxBufferedDoRun(Handle);
        }

        /// <summary>
        /// action is passed to the native stop call unchanged and not checked here.
        /// </summary>
        public ErrorCode BfdDoStop(int action)
        {
            return LordaViaApi.AdxBufferedDoStop(Handle, action);
        }

        /// <summary>
        /// Releases what BfdDoPrepare set up, so it belongs after the transfer has stopped.
        /// </summary>
        public ErrorCode BfdDoRelease()
        {
            return LordaViaApi.AdxBufferedDoRelease(Handle);
        }

        #endregion

        #region constructor

        /// <summary>
        /// Internal, so instances come only from inside this assembly; the handle is kept by the
        /// base module.
        /// </summary>
        internal LordaViaDio(IntPtr dioHandle)
            : base(dioHandle)
        {
        }

        #endregion
    }

    #endregion
}
