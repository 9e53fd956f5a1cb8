/*
 * Intel graphics backend whose constructor tries to load igfxDHLib.dll and marks the backend
 * supported only when a module handle comes back. Every device query and setter reports NotSupport
 * whether or not the library loaded, and GetIsLCDeDP answers false. The handle is the one piece of
 * state shared between the constructor and Dispose: Dispose frees it once, zeroes it, and then
 * calls the base class's Dispose. The Instance property builds a backend, keeps it only when
 * supported, and otherwise disposes it at once.
 */
using System;
using System.Collections.Generic;

namespace Solvimex.Display.Control.Intel
{
    using Solvimex.Display.DataType;

    /// <summary>
    /// The Intel graphics backend. The Intel driver interface is not part of this project: where
    /// its library is present the backend is supported, and the queries that need it report
    /// NotSupport.
    /// </summary>
    internal class DisplayDeviceIntel : DisplayDevice
    {
        private const string IntelLibrary = "igfxDHLib.dll";
        /// <summary>
        /// Module handle of the Intel library. It is IntPtr.Zero when the load failed or after
        /// Dispose, and Dispose tests for that before freeing.
        /// </summary>
        private IntPtr hIntelApi;

        public DisplayDeviceIntel()
        {
            gpuType = GPUType.Intel;
            hIntelApi = NativeMethods.LoadLibrary(IntelLibrary);
            // NativeMethods.LoadLibrary turns both a missing library and a missing loader into
            // IntPtr.Zero, so either case makes the backend unsupported.
            isSupported = (hIntelApi != IntPtr.Zero);
        }

        /// <summary>A supported Intel backend, or null.</summary>
        public static DisplayDeviceIntel Instance
        {
            get
            {
                // Each read of Instance builds a new backend and loads the library again. The
                // caller owns the returned object and must dispose it.
                DisplayDeviceIntel intel = new DisplayDeviceIntel();
                if (intel.IsSupported()) return intel;
                // Disposing the unsupported backend still runs the base class's Dispose. Its
                // handle is already zero, so FreeLibrary is skipped.
                intel.Dispose();
                return null;
            }
        }

        /// <summary>Whether the internal panel is attached over embedded DisplayPort.</summary>
        public bool GetIsLCDeDP()
        {
            return false;
        }

        /// <summary>
        /// Each override below returns NotSupport without touching its arguments, so ref outputs
        /// keep whatever the caller passed in.
        /// </summary>
        protected internal override DisplayErrorCode CallSetCurrentDisplay(DisplayItem item, ref DisplayProcFlag flag) { return DisplayErrorCode.NotSupport; }
        protected override DisplayErrorCode CallSetPrimaryResolution(DisplayItem item) { return DisplayErrorCode.NotSupport; }
        protected override DisplayErrorCode CallGetCurrentDisplay(ref DisplayItem item, ref DisplayProcFlag flag) { return DisplayErrorCode.NotSupport; }
        protected override DisplayErrorCode CallGetAllDisplayPaths(ref DisplayItem item) { return DisplayErrorCode.NotSupport; }
        protected override DisplayErrorCode CallGetAvailableDisplays(QueryMultiPath queryMultiPath, ref List<string> keys) { return DisplayErrorCode.NotSupport; }
        protected internal override DisplayErrorCode CallGetEDID(DisplayPathInfo path, ref List<byte> edid) { return DisplayErrorCode.NotSupport; }
        protected override DisplayErrorCode CallGetPreferredMode(DisplayPathInfo path, ref TargetModeInfo mode) { return DisplayErrorCode.NotSupport; }
        protected override DisplayErrorCode CallReadI2C(DisplayPathInfo path, uint address, uint subaddress, ref List<byte> buffer) { return DisplayErrorCode.NotSupport; }
        protected override DisplayErrorCode CallWriteI2C(DisplayPathInfo path, uint address, uint subaddress, List<byte> buffer) { return DisplayErrorCode.NotSupport; }
        protected override DisplayErrorCode CallSetGammaRamp(DisplayPathInfo path) { return DisplayErrorCode.NotSupport; }
        protected override DisplayErrorCode CallGetGammaRamp(ref DisplayPathInfo path) { return DisplayErrorCode.NotSupport; }
        protected override DisplayErrorCode CallGetSupportedMultiMonitorsCount(ref int count) { return DisplayErrorCode.NotSupport; }
        protected override DisplayErrorCode CallIsNeedNativeAPI(ref bool isenable) { return DisplayErrorCode.NotSupport; }
        protected override DisplayErrorCode CallGetComparerForIndexing(ref IComparer<DisplayPathInfo> comparer) { return DisplayErrorCode.NotSupport; }
        protected override DisplayErrorCode CallGetComparerForClone(ref IComparer<DisplayPathInfo> comparer) { return DisplayErrorCode.NotSupport; }
        protected override DisplayErrorCode CallGetMonitorPowerState(DisplayPathInfo path, ref PowerState capable, ref PowerState current) { return DisplayErrorCode.NotSupport; }
        protected override DisplayErrorCode CallSetMonitorPowerState(DisplayPathInfo path, PowerState state) { return DisplayErrorCode.NotSupport; }
        protected override DisplayErrorCode CallGetSupportedPowerControlFunction(ref PowerControlFunction support) { return DisplayErrorCode.NotSupport; }

        protected override void Dispose(bool disposing)
        {
            // The zero test covers both a library that never loaded and a second Dispose call.
            if (hIntelApi != IntPtr.Zero)
            {
                NativeMethods.FreeLibrary(hIntelApi);
                // Zeroing the handle after FreeLibrary makes any later Dispose skip the free, so
                // the module is released at most once.
                hIntelApi = IntPtr.Zero;
            }
            base.Dispose(disposing);
        }
    }
}
