/*
 * DaqAny is -1 and no member is 0; DaqDevice through DaqCounter are offsets from DaqGroup = 1,
 * giving 2 to 6.
 */
namespace Automation.LordaVia
{
    public enum ModuleType
    {
        DaqAny     = -1,
        DaqGroup   = 1,
        DaqDevice  = DaqGroup + 1,
        DaqAi      = DaqGroup + 2,
        DaqAo      = DaqGroup + 3,
        DaqDio     = DaqGroup + 4,
        DaqCounter = DaqGroup + 5,
    }
}
