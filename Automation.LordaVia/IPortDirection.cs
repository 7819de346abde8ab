/*
 * Per-port type as a byte, direction get and set as DioPortDir, and a getSptedDirection array for
 * each port.
 */
namespace Automation.LordaVia
{
    internal interface IPortDirection
    {
        byte          getPortType     (int port);
        DioPortDir[]  getSptedDirection(int port);
        DioPortDir    getPortDirection(int port);
        void          setPortDirection(int port, DioPortDir value);
    }
}
