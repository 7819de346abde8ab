/*
 * Sequential-layout event payload holding an event id, an offset and a count in native order.
 */
using System.Runtime.InteropServices;

namespace Automation.LordaVia
{
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
    struct TBfdAoEventArgs
    {
        public EventId Id;
        public int Offset;
        public int Count;
    }
}
