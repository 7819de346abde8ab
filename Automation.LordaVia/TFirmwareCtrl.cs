/*
 * Declares native "biodaq" entry points for a firmware object reached through an IntPtr handle.
 * The description, notice, activation title and both version getters return an IntPtr to native
 * text, and nothing here converts it to a managed string. The loading and overwrite calls take a
 * managed string, encode it with LordaViaApi.StringToUTFArray and pass the resulting byte array to
 * a private extern. Those two calls report their result as an ErrorCode.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Automation.LordaVia
{
    internal static class TFirmwareCtrl
    {
        #region Methods
        /// <summary>
        /// Returns a pointer to native text, not a managed string. The caller turns it into a
        /// String.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TFirmware_getDescription", CharSet = CharSet.Unicode), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getDescription(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TFirmware_getNotice", CharSet = CharSet.Unicode), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getNotice(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TFirmware_getActivationTitle", CharSet = CharSet.Unicode), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getActivationTitle(IntPtr obj);

        /// <summary>
        /// The version read from the device and the version read from the loaded file come from
        /// separate entry points.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TFirmware_getVersionOnDevice", CharSet = CharSet.Unicode), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getVersionOnDevice(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TFirmware_getVersionOnFile", CharSet = CharSet.Unicode), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getVersionOnFile(IntPtr obj);

        /// <summary>
        /// Overwrite progress is returned as a plain Int32 rather than a pointer.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TFirmware_getOverwriteProgressing", CharSet = CharSet.Unicode), SuppressUnmanagedCodeSecurity]
        public static extern Int32 getOverwriteProgressing(IntPtr obj);

        /// <summary>
        /// The path is passed as a byte array built by LordaViaApi.StringToUTFArray rather than as a
        /// marshalled string, so the native side receives that exact encoding.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TFirmware_LoadFwFile", CharSet = CharSet.Unicode), SuppressUnmanagedCodeSecurity]
        private static extern ErrorCode LoadFwFile(IntPtr obj, byte[] utfxFilePath);
        /// <summary>
        /// Public entry for loading a firmware file. It encodes the path and hands the bytes to the
        /// private extern above.
        /// </summary>
        public static ErrorCode LoadFwFile(IntPtr obj, String filePath)
        {
            return LoadFwFile(obj, LordaViaApi.StringToUTFArray(filePath));
        }

        /// <summary>
        /// Private extern overload that takes the already encoded activation code as bytes.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TFirmware_Overwrite", CharSet = CharSet.Unicode), SuppressUnmanagedCodeSecurity]
        private static extern ErrorCode Overwrite(IntPtr obj, Int32 action, byte[] utfxCode);
        /// <summary>
        /// Passes action through unchanged and encodes only the activation code before calling the
        /// native overwrite.
        /// </summary>
        public static ErrorCode Overwrite(IntPtr obj, Int32 action, String activationCode)
        {
            return Overwrite(obj, action, LordaViaApi.StringToUTFArray(activationCode));
        }

        #endregion
    }
}
