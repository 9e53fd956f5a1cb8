/*
 * Adapts an NVIDIA legacy device to the DisplayDevice contract, with most operations gated on
 * isSupported. Setting a display calls SetDisplayDeviceOnly and turns its Success into RequireNext
 * when the item carries a source resolution. EDID reads are forwarded to a DisplayDeviceNVIDIA
 * instance, and GetTargetDeviceName parses those bytes. The hNvCplLib handle is shared through
 * referenceLibCnt in FreeNvidiaLibrary, while disposal frees it outright when isSupported is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace Solvimex.Display.Control.NVIDIALEGACY
{
    using Solvimex.Display.Control;
    using Solvimex.Display.Control.Legacy;
    using Solvimex.Display.DataType;
    using System.Runtime.InteropServices;
    using System.Security;
    internal partial class DisplayDeviceNVIDIALegacy : DisplayDevice
    {
        protected internal override DisplayErrorCode CallSetCurrentDisplay(DisplayItem item, ref DisplayProcFlag flag)
        {
            if (!isSupported)
            {
                return DisplayErrorCode.NotSupport;
            }

            DisplayErrorCode ret = DisplayErrorCode.Fail;
            unsafe
            {
                ret = SetDisplayDeviceOnly(item, ref flag);

                // Success is reported only when the item has no source resolution; otherwise the
                // caller receives RequireNext even though the call itself succeeded.
                if ((ret == DisplayErrorCode.Success)
                   && (item.IsSourceResolution == true)
                   )
                {
                    ret = DisplayErrorCode.RequireNext;
                }
            }

            return ret;
        }

        

        protected override DisplayErrorCode CallSetPrimaryResolution(DisplayItem item)
        {
            return DisplayErrorCode.NotSupport;
        }

        protected internal override DisplayErrorCode CallGetEDID(DisplayPathInfo path, 
            ref List<byte> edid)
        {
            if (!isSupported)
            {
                return DisplayErrorCode.NotSupport;
            }

            // The EDID comes entirely from ddNVIDIA, so GetTargetDeviceName depends on it as well.
            return ddNVIDIA.CallGetEDID(path, ref edid);
        }

        protected override DisplayErrorCode CallGetPreferredMode(DisplayPathInfo path,
            ref TargetModeInfo mode)
        {

            // Any EDID that fails to parse becomes Fail; this method does not check isSupported
            // itself.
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

        protected override DisplayErrorCode CallGetSupportedMultiMonitorsCount(ref int count)
        {
            if (!isSupported)
            {
                return DisplayErrorCode.NotSupport;
            }
            // A fixed count of 2 is reported whenever the device is supported.
            count = 2;
            return DisplayErrorCode.Success;
        }

        protected override DisplayErrorCode CallSetGammaRamp(DisplayPathInfo path)
        {
            return DisplayErrorCode.NotSupport;
        }

        protected override DisplayErrorCode CallGetGammaRamp(ref DisplayPathInfo path)
        {
            return DisplayErrorCode.NotSupport;
        }

        protected override DisplayErrorCode CallIsNeedNativeAPI(ref bool isenable)
        {
            return DisplayErrorCode.NotSupport;
        }

        protected override unsafe DisplayErrorCode CallGetComparerForIndexing(ref IComparer<DisplayPathInfo> comparer)
        {
            if (!isSupported)
            {
                return DisplayErrorCode.NotSupport;
            }

            // false is passed to both comparers here, where the AMD device passes true.
            comparer = new DisplayPathInfoComparer(false);
            return DisplayErrorCode.Success;
        }
        protected override unsafe DisplayErrorCode CallGetComparerForClone(ref IComparer<DisplayPathInfo> comparer)
        {
            if (!isSupported)
            {
                return DisplayErrorCode.NotSupport;
            }

            comparer = new DisplayPathInfoComparerForClone(false);
            return DisplayErrorCode.Success;
        }

        protected override DisplayErrorCode CallGetMonitorPowerState(DisplayPathInfo path, ref PowerState capable, ref PowerState current)
        {
            return DisplayErrorCode.NotSupport;
        }

        protected override DisplayErrorCode CallSetMonitorPowerState(DisplayPathInfo path, PowerState state)
        {
            return DisplayErrorCode.NotSupport;
        }

        protected override DisplayErrorCode CallGetSupportedPowerControlFunction(ref PowerControlFunction support)
        {
            return DisplayErrorCode.NotSupport;
        }

        #region IDisposable メンバ

        /// <summary>
        /// Dispose(true) reaches ReleaseUnmanagedResources via ReleaseManagedResources, and
        /// base.Dispose runs in a finally block either way.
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


        unsafe void ReleaseManagedResources()
        {
            ReleaseUnmanagedResources();
        }
        unsafe void ReleaseUnmanagedResources()
        {
            // When isSupported is false the handle is left as is; when true it is freed regardless
            // of referenceLibCnt and then nulled.
            if (isSupported)
            {
                if (hNvCplLib != null)
                {
                    NativeMethods.FreeLibrary((IntPtr)hNvCplLib);

                }
                hNvCplLib = null;
            }
        }

        #endregion
        /// <summary>
        /// Reads the EDID through CallGetEDID and lets ParseEDID fill tdn; a failed read, a parse
        /// failure or any exception all yield false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool GetTargetDeviceName(DisplayPathInfo path, ref TargetDeviceName tdn)
        {
            List<byte> edid = new List<byte>();
            try
            {
                if (CallGetEDID(path, ref edid) == DisplayErrorCode.Success)
                {
                    return ParseEDID(edid.ToArray(), ref tdn);
                }
            }
            catch (Exception)
            {
            }

            return false;
        }
        /// <summary>
        /// Parses a short device string into a connector and a zero-based target id. One leading
        /// '#' and then one leading '-' are stripped, so "#-DB" becomes "DB", giving
        /// DISPLAYPORT_EXTERNAL and targetid 1; "AA" gives HD15 and 0.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe bool ParseDeviceStr(string dev, int* targetid, OutputTechnology* tech)
        {
            *targetid = -1;
            *tech = OutputTechnology.OTHER;

            if (dev.StartsWith("#"))
            {
                dev = dev.Remove(0, 1);
            }
            // '-' is stripped only after '#', so "-#DA" becomes "#DA" and is rejected below.
            if (dev.StartsWith("-"))
            {
                dev = dev.Remove(0, 1);
            }
            if (dev.Length < 2)
            {
                return false;
            }

            // *tech is assigned here, before the second character is validated, so "D1" returns
            // false with DISPLAYPORT_EXTERNAL in *tech and -1 in *targetid.
            if (dev.StartsWith("D"))
            {
                *tech = OutputTechnology.DISPLAYPORT_EXTERNAL;
            }
            else if (dev.StartsWith("A"))
            {
                *tech = OutputTechnology.HD15;
            }
            else
            {
                return false;
            }

            int capnum;
            // This is the second character's offset from 'A': 'B' gives 1, while a digit such as
            // '1' gives 49 - 65 = -16 and is rejected.
            capnum = Convert.ToInt32(dev[1]) - Convert.ToInt32('A');
            if (capnum < 0)
            {
                return false;
            }
            *targetid = 0;
            *targetid += capnum;

            return true;
        }

        DisplayErrorCode SetDisplayAll(DisplayItem item, ref DisplayProcFlag flag)
        {
            // Both outcomes are NotSupport; the isSupported check does not change the result.
            if (!isSupported)
            {
                return DisplayErrorCode.NotSupport;
            }

            return DisplayErrorCode.NotSupport;
        }
        /// <summary>
        /// Drops one reference; only when referenceLibCnt reaches 0 or below is hNvCplLib freed,
        /// and the count is clamped back to 0. With two holders, the first call leaves 1 and frees
        /// nothing, and the second frees the library.
        /// </summary>
        unsafe void FreeNvidiaLibrary()
        {
            referenceLibCnt--;
            if (referenceLibCnt <= 0)
            {
                if (hNvCplLib != null)
                {
                    NativeMethods.FreeLibrary((IntPtr)hNvCplLib);
                    hNvCplLib = null;
                }
                referenceLibCnt = 0;
            }
        }


        const string NVSignature = "nv0";
        unsafe IntPtr* hNvCplLib;
        Solvimex.Display.Control.NVIDIA.DisplayDeviceNVIDIA ddNVIDIA = null;

        /// <summary>
        /// Number of holders of hNvCplLib, decremented by FreeNvidiaLibrary.
        /// </summary>
        int referenceLibCnt = 0;
    }
}
