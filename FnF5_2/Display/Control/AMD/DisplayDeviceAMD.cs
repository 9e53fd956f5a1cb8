/*
 * Adapts an AMD driver, through ADL, to the DisplayDevice contract. Setting a display calls
 * SetCurrentDisplay. On XP the mode may first be rounded on a DisplayItem built from the request,
 * and when the result has a source resolution it is also handed to a DisplayDeviceLegacy with
 * ModeOnly cleared. Preferred modes are parsed from the path's EDID. Comparers and power-control
 * support are reported only when isSupported holds, and I2C, primary resolution and power-state
 * queries return NotSupport.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace Solvimex.Display.Control.AMD
{
    using System.Runtime.InteropServices;
    using System.Security;
    using Solvimex.Display.Control;
    using Solvimex.Display.Control.Intel;
    using Solvimex.Display.Control.Legacy;
    using Solvimex.Display.Control.NVIDIA;
    using Solvimex.Display.DataType;
    using Solvimex.Display.WorkAround;
    using Solvimex.Display.Control.CCD;

    internal partial class DisplayDeviceAMD : DisplayDevice
    {
        /// <summary>
        /// Unloads the library held in hADLApi, if any, and nulls the field so a repeated call
        /// skips FreeLibrary.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool FreeADLFunctions()
        {
            if (hADLApi != null)
            {
                NativeMethods.FreeLibrary((IntPtr)hADLApi);
                hADLApi = null;
            }

            return false;
        }


        /// <summary>
        /// Native ADL library handle; null means none is held, which is the condition
        /// FreeADLFunctions tests before freeing.
        /// </summary>
        unsafe IntPtr* hADLApi;
        const string AMDSignature = "AMD";

        ItemConversion myconConversion = ItemConversion.ForAMD;
        /// <summary>
        /// Only the XP value changes how CallSetCurrentDisplay works; while this holds its initial
        /// Undefine, items go straight to SetCurrentDisplay.
        /// </summary>
        OSType NowOSType = OSType.Undefine;

        /// <summary>
        /// Maps the numeric connector code con to a generic OutputTechnology; type is consulted
        /// only when con has no case that returns. For example, con 3 gives DVI and con 15 gives
        /// DISPLAYPORT_EXTERNAL whatever type is.
        /// </summary>
        private OutputTechnology ConvDevTypeToGeneric(uint con, uint type)
        {
            switch (con)
            {
                case 1:
                    return OutputTechnology.HD15;
                case 2:
                case 3:
                    return OutputTechnology.DVI;
                case 4:
                case 5:
                case 6:
                case 7:
                case 12:
                case 13:
                case 14:
                    return OutputTechnology.SVIDEO;
                case 8:
                case 9:
                    break;
                case 10:
                case 11:
                    return OutputTechnology.HDMI;
                case 15:
                    return OutputTechnology.DISPLAYPORT_EXTERNAL;
            }

            // For example, con 9 with type 2 yields INTERNAL, while con 9 or 0 with any other type
            // yields Unknown.
            if (type == 2)
            {
                return OutputTechnology.INTERNAL;
            }

            return OutputTechnology.Unknown;
        }

        /// <summary>
        /// Returns the result of the ADL set call only; the follow-up legacy call on XP does not
        /// change ret, so its outcome is not reported.
        /// </summary>
        protected internal override DisplayErrorCode CallSetCurrentDisplay(DisplayItem item, ref DisplayProcFlag flag)
        {
            DisplayErrorCode ret;
            if (NowOSType == OSType.XP)
            {
                // A requested mode that is not a source resolution is rounded before the first
                // attempt, instead of only after a failure as in the else branch.
                if (!item.IsSourceResolution)
                {
                    DisplayItem leg = new DisplayItem(item);
                    RoundResolution(ref leg);
                    ret = SetCurrentDisplay(leg, ref flag);
                    // IsSourceResolution is read from leg after RoundResolution, which takes leg
                    // by ref and may change what it reports.
                    if (ret == DisplayErrorCode.Success && leg.IsSourceResolution)
                    {
                        flag &= ~DisplayProcFlag.ModeOnly;
                        // The using block disposes the legacy device right after the call, which
                        // frees its hGDIApi handle if one is held.
                        using (DisplayDeviceLegacy ddlegacy = new DisplayDeviceLegacy())
                        {
                            ddlegacy.CallSetCurrentDisplay(leg, ref flag);
                        }
                    }
                }
                else
                {
                    DisplayItem adl = new DisplayItem(item);
                    ret = SetCurrentDisplay(adl, ref flag);
                    // Only Fail triggers the rounded retry; NotSupport or any other code is
                    // returned without rounding.
                    if (ret == DisplayErrorCode.Fail)
                    {
                        RoundResolution(ref adl);
                        ret = SetCurrentDisplay(adl, ref flag);
                    }
                    if (ret == DisplayErrorCode.Success && adl.IsSourceResolution)
                    {
                        flag &= ~DisplayProcFlag.ModeOnly;
                        using (DisplayDeviceLegacy ddlegacy = new DisplayDeviceLegacy())
                        {
                            ddlegacy.CallSetCurrentDisplay(adl, ref flag);
                        }
                    }
                }
            }
            else
            {
                ret = SetCurrentDisplay(item, ref flag);
            }


            return ret;

        }



        protected override DisplayErrorCode CallSetPrimaryResolution(DisplayItem item)
        {
            return DisplayErrorCode.NotSupport;
        }

        protected override DisplayErrorCode CallGetPreferredMode(DisplayPathInfo path,
            ref TargetModeInfo mode)
        {
            // A missing or unparsable EDID maps to Fail, never NotSupport, since only the parse
            // result is checked.
            bool parseret = GetPreferedModeFromEDID(GetEDID(path), ref mode);
            if (parseret)
            {
                return DisplayErrorCode.Success;
            }
            else
            {
                return DisplayErrorCode.Fail;
            }
        }

        protected override DisplayErrorCode CallReadI2C(DisplayPathInfo path, uint address, uint subaddress, 
            ref List<byte> buffer)
        {
            return DisplayErrorCode.NotSupport;
        }

        protected override DisplayErrorCode CallWriteI2C(DisplayPathInfo path, uint address, uint subaddress, 
            List<byte> buffer)
        {
            return DisplayErrorCode.NotSupport;
        }

        protected override unsafe DisplayErrorCode CallGetComparerForIndexing(ref IComparer<DisplayPathInfo> comparer)
        {
            // Without isSupported the caller's comparer is left as passed in.
            if (!isSupported)
            {
                return DisplayErrorCode.NotSupport;
            }

            comparer = new DisplayPathInfoComparer(true);
            return DisplayErrorCode.Success;
        }
        protected override unsafe DisplayErrorCode CallGetComparerForClone(ref IComparer<DisplayPathInfo> comparer)
        {
            if (!isSupported)
            {
                return DisplayErrorCode.NotSupport;
            }

            comparer = new DisplayPathInfoComparerForClone(true);
            return DisplayErrorCode.Success;
        }

        protected override DisplayErrorCode CallGetMonitorPowerState(DisplayPathInfo path, ref PowerState capable, ref PowerState current)
        {
            return DisplayErrorCode.NotSupport;
        }

        protected override unsafe DisplayErrorCode CallGetSupportedPowerControlFunction(ref PowerControlFunction support)
        {
            if (!isSupported)
            {
                return DisplayErrorCode.NotSupport;
            }
            // Monitor power control is advertised only when the ADL power-state setter has been
            // resolved to a non-null value.
            if(ADL_Display_MonitorPowerState_Set == null)
            {
                return DisplayErrorCode.NotSupport;
            }

            // OR keeps any bits the caller already set in support rather than overwriting them.
            support |= PowerControlFunction.MonitorPower;

            return DisplayErrorCode.Success;

        }
        #region IDisposable メンバ

        /// <summary>
        /// Clean-up on both branches is done by ReleaseManagedResources and
        /// ReleaseUnmanagedResources. The base disposal runs in a finally block either way.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ReleaseManagedResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    ReleaseUnmanagedResources();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }




        #endregion
    }
}
