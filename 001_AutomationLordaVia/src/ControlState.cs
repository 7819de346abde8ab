/*
 * Control states with implicit values, from Idle = 0 to Stopped = 3.
 */
namespace Automation.LordaVia
{
    public enum ControlState {
        Idle,
        Ready,
        Running,
        Stopped,
    }
}
