/*
 * Defines a device event argument that carries no data; its static Empty hides EventArgs.Empty
 * with a typed shared instance.
 */
using System;

namespace Automation.LordaVia
{
    public class DeviceEventArgs : EventArgs
    {
        public DeviceEventArgs()
            : base()
        {
        }

        public static readonly new DeviceEventArgs Empty = new DeviceEventArgs();
    }

    
}
