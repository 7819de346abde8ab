/*
 * Sequential-layout event payload whose id, offset, count and mark count follow the native field
 * order.
 */
using System.Runtime.InteropServices;

namespace Automation.LordaVia
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    struct TBfdAiEventArgs
    {
        public EventId Id;
        public int Offset;
        public int Count;
        public int MarkCount;
    }
}
