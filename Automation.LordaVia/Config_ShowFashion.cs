using System;

namespace Automation.LordaVia
{
    /// <summary>
    /// How the device configuration dialog is shown. Passed as the "modal" argument of
    /// AdxDeviceShowConfigDialogBox: non-zero for a modal dialog, zero for a modeless (popup or embedded) one.
    /// </summary>
    public enum Config_ShowFashion
    {
        Config_ShowFashionModaless = 0,
        Config_ShowFashionModal = 1,
    }
}
