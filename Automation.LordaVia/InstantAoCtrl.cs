/*
 * Component that writes analog output values immediately through the native instant-AO scenario.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace Automation.LordaVia
{
    [ToolboxItemAttribute(true),
    ToolboxBitmapAttribute(typeof(InstantAoCtrl), "Icon.InstantAoCtrl.bmp"),
    DefaultProperty("SelectedDevice"),
    Designer("Automation.LordaVia.Design.InstantAoDesigner, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0"),
    DesignTimeVisible(true)]
    public class InstantAoCtrl : AoCtrlBase
    {
        public InstantAoCtrl()
        {
            this.NativeCtrl = TDaqCtrlBase.Create(Scenario.SceInstantAo);
        }
        public InstantAoCtrl(IContainer container)
            : base(container)
        {
            this.NativeCtrl = TDaqCtrlBase.Create(Scenario.SceInstantAo);
        }

        /// <summary>
        /// Each single-value overload passes the address of its own parameter with a count of 1. A
        /// scaled value goes in the second pointer and a raw value in the first, and the unused
        /// pointer is null.
        /// </summary>
        public unsafe ErrorCode Write(int ch, double dataScaled)
        {
            return TInstantAoCtrl.WriteAny(NativeCtrl, ch, 1, null, &dataScaled);
        }

        public unsafe ErrorCode Write(int ch, short dataRaw)
        {
            return TInstantAoCtrl.WriteAny(NativeCtrl, ch, 1, &dataRaw, null);
        }
        public unsafe ErrorCode Write(int ch, int dataRaw)
        {
            return TInstantAoCtrl.WriteAny(NativeCtrl, ch, 1, &dataRaw, null);
        }

        /// <summary>
        /// The array is pinned for the call, so it must hold at least chCount values starting at
        /// chStart.
        /// </summary>
        public unsafe ErrorCode Write(int chStart, int chCount, double[] dataScaled)
        {
            fixed (double* pData = dataScaled)
            {
                return TInstantAoCtrl.WriteAny(NativeCtrl, chStart, chCount, null, pData);
            }
        }
    }
}
