/*
 * Defines the control states, numbered from Uninited at -1 through Stopped at 3.
 */
using System.Security.Permissions;

namespace Automation.LordaVia {
    public enum ControlState {
        /// <summary>
        /// This is the only negative value, so a default-initialized ControlState reads as Idle
        /// (0), not Uninited.
        /// </summary>
        Uninited = -1,
        Idle = 0,
        Ready = 1,
        Running = 2,
        Stopped = 3,
    };
}
