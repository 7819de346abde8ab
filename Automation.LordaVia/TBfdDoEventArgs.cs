/*
 * Sequential-layout payload whose three fields must keep their order to match the native struct.
 */
using System.Runtime.InteropServices;

namespace Automation.LordaVia
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    struct TBfdDoEventArgs
    {
        public EventId Id;
        public int Offset;
        public int Count;
    }
}
