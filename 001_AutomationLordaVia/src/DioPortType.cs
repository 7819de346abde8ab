/*
 * Port kinds with implicit values from PortDi = 0 to PortIndvdlDio = 5.
 */
namespace Automation.LordaVia
{
    public enum DioPortType
    {
        PortDi,
        PortDo,
        PortDio,
        Port8255A,
        Port8255C,
        PortIndvdlDio,
    }
}
