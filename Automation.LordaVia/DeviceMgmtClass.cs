/*
 * Describes data acquisition devices for selection and display. DeviceInformation holds a device
 * number, access mode, module index and description, and its converter and editor attributes name
 * design-time types in a separate design assembly that is loaded by that name. DeviceTreeNode
 * pairs a device number and description with a list of module indexes. Both types show their
 * description through ToString.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Security.Permissions;

using PrgException = Automation.LordaVia.DaqException;

namespace Automation.LordaVia
{
    //
    // DeviceInformation Structure
    //
    [StructLayout(LayoutKind.Sequential)]
    [TypeConverter("Automation.LordaVia.Design.DeviceInformationConverter, Automation.LordaVia.Design, Version=1.0.1.0, Culture=neutral, PublicKeyToken=463f5928d60183a0")]
    [Editor("Automation.LordaVia.Design.DeviceInformationEditor, Automation.LordaVia.Design, Version=1.0.1.0, Culture=neutral, PublicKeyToken=463f5928d60183a0", typeof(System.Drawing.Design.UITypeEditor))]
    public struct DeviceInformation
    {
        private Int32 m_deviceNumber;
        private Int32 m_moduleIndex;
        private AccessMode m_deviceMode;
        private string m_deviceDesc;

        /// <summary>
        /// Both short constructors default to ModeWriteWithReset and module index 0, and the
        /// description-only one stores -1 as the device number.
        /// </summary>
        public DeviceInformation(Int32 deviceNumber) : this(deviceNumber, null, AccessMode.ModeWriteWithReset, 0) { }
        public DeviceInformation(string description) : this(-1, description, AccessMode.ModeWriteWithReset, 0) { }
        public DeviceInformation(Int32 deviceNumber, string deviceDesc, AccessMode deviceMode, Int32 moduleIndex)
        {
            this.m_deviceNumber = deviceNumber;
            this.m_deviceMode = deviceMode;
            this.m_moduleIndex = moduleIndex;
            this.m_deviceDesc = deviceDesc;
        }

        /// <summary>
        /// ReadOnly(true) only makes a property grid show the value as read-only, and code can
        /// still call the setter.
        /// </summary>
        [ReadOnly(true)]
        public Int32 DeviceNumber
        {
            set { this.m_deviceNumber = value; }
            get { return this.m_deviceNumber; }
        }

        [ReadOnly(true)]
        public string Description
        {
            // Trim strips NUL characters from both ends, so AB followed by two NULs becomes AB. A
            // null value throws NullReferenceException here, although the constructors accept a
            // null description.
            set { this.m_deviceDesc = value.Trim(new char[] { (char)0x00 }); }
            get { return this.m_deviceDesc; }
        }

        [ReadOnly(true)]
        public AccessMode DeviceMode
        {
            set { this.m_deviceMode = value; }
            get { return this.m_deviceMode; }
        }

        [ReadOnly(true)]
        public Int32 ModuleIndex
        {
            set { this.m_moduleIndex = value; }
            get { return this.m_moduleIndex; }
        }

        public override string ToString()
        {
            // A null description reads as "No device", while an empty description returns an empty
            // string.
            if (m_deviceDesc == null)
                return "No device";
            else
                return this.m_deviceDesc;
        }
    }

    public struct DeviceTreeNode
    {
        public Int32 DeviceNumber;
        public string Description;
        /// <summary>
        /// Nothing here allocates this list, so it is null in a default-constructed node.
        /// </summary>
        public List<Int32> ModulesIndex;

        public override string ToString()
        {
            return Description;
        }
    }
}
