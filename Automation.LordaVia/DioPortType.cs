namespace Automation.LordaVia
{
    /// <summary>
    /// Specifies type of DIO Port.
    /// </summary>
    public enum DioPortType
    {
        /// <summary>
        /// This port is DI only port.
        /// </summary>
        PortDi,
        /// <summary>
        /// This port is DO only port.
        /// </summary>
        PortDo,
        /// <summary>
        /// This port is DI or DO port.
        /// </summary>
        PortDio,
        /// <summary>
        /// This port is 8255A emulator port.
        /// </summary>
        Port8255A,
        /// <summary>
        /// This port is 8255C emulator port.
        /// </summary>
        Port8255C,
        /// <summary>
        /// This port is 8 Individual DIO port.
        /// </summary>
        PortIndvdlDio,
    }
}
