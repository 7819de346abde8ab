/*
 * Sequential-layout event payload whose four fields keep their declared order to match a native
 * struct.
 */
using System.Runtime.InteropServices;

namespace Automation.LordaVia
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    struct TBfdCntrEventArgs
    {
        public EventId Id;
        public int Channel;
        public int Offset;
        public int Count;
    }
}
