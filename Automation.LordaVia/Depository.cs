namespace Automation.LordaVia
{
    /// <summary>
    /// Specifies the way of data store for the results in <b>Synchronous</b>
    /// access method.
    /// </summary>
    public enum Depository
    {
        /// <summary>
        /// Specifies a value indicating that no data storage is required.
        /// </summary>
        DepositoryNone,
        /// <summary>
        /// Specifies a value indicating that data store on System, which is
        /// used to storage large buffer when connects with a high performance
        /// device.
        /// </summary>
        DepositoryOnSystem,
        /// <summary>
        /// Specifies a value indicating that data store on board or memory
        /// inside the device, which is used to usually connect with devices
        /// with smaller buffer.
        /// </summary>
        DepositoryOnDevice,
    }
}
