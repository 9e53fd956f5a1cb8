/*
 * Provides a DisplayDevice whose path, EDID, mode, I2C, multi-monitor, gamma, native-API, comparer
 * and power overrides all return NotSupport and leave their ref arguments untouched. Its only
 * resource is the hGDIApi library handle, which is released on either disposal path before the
 * base Dispose runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Solvimex.Display.Control.Legacy
{
    using Solvimex.Display.Control;
    using Solvimex.Display.DataType;
    using System.Runtime.InteropServices;
    using System.Security;
    internal partial class DisplayDeviceLegacy : DisplayDevice
    {
        /// <summary>
        /// item keeps whatever the caller passed; no path enumeration stands behind this result.
        /// </summary>
        protected override DisplayErrorCode CallGetAllDisplayPaths(ref DisplayItem item)
        {
            DisplayErrorCode ret = DisplayErrorCode.NotSupport;
            return ret;
        }
        protected override DisplayErrorCode CallGetAvailableDisplays(QueryMultiPath queryMultiPath, ref List<string> keys)
        {
            DisplayErrorCode ret = DisplayErrorCode.NotSupport;
            return ret;
        }

        /// <summary>
        /// edid is not filled, so a caller that checks for Success before reading the bytes reads
        /// nothing.
        /// </summary>
        protected internal override DisplayErrorCode CallGetEDID(DisplayPathInfo path, 
            ref List<byte> edid)
        {
            DisplayErrorCode ret = DisplayErrorCode.NotSupport;
            return ret;
        }


        protected override DisplayErrorCode CallGetPreferredMode(DisplayPathInfo path,
            ref TargetModeInfo mode)
        {
            return DisplayErrorCode.NotSupport;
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

        /// <summary>
        /// No comparer is produced here, whereas the NVIDIA legacy and AMD devices build one when
        /// isSupported is set.
        /// </summary>
        protected override DisplayErrorCode CallGetComparerForIndexing(ref IComparer<DisplayPathInfo> comparer)
        {
            return DisplayErrorCode.NotSupport;
        }

        protected override DisplayErrorCode CallGetComparerForClone(ref IComparer<DisplayPathInfo> comparer)
        {
            return DisplayErrorCode.NotSupport;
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
        /// ReleaseManagedResources only forwards to ReleaseUnmanagedResources, so both branches
        /// free the same handle; the finally blocks still run base.Dispose with the matching flag
        /// if freeing throws.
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


        void ReleaseManagedResources()
        {
            ReleaseUnmanagedResources();
        }
        /// <summary>
        /// Nulling after FreeLibrary, together with the null check, makes a repeated call skip the
        /// library instead of freeing it twice.
        /// </summary>
        unsafe void ReleaseUnmanagedResources()
        {
            if (hGDIApi != null)
            {
                NativeMethods.FreeLibrary((IntPtr)hGDIApi);
                hGDIApi = null;
            }
        }


        #endregion

        /// <summary>
        /// Null when no library is held, and set to null again once freed.
        /// </summary>
        unsafe IntPtr* hGDIApi;

    }
}
