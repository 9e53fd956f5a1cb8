/*
 * Sets up the AMD backend. The constructor loads the ADL library and looks up one export, and
 * support depends only on the library loading. Every query override returns NotSupport whatever
 * isSupported says, so callers get that code even where the library is present. Managed release
 * ends by calling the unmanaged step, so both release paths drop the function pointer before the
 * library is freed.
 */
using System;
using System.Collections.Generic;

namespace Solvimex.Display.Control.AMD
{
    using Solvimex.Display.DataType;
    using Solvimex.Display.WorkAround;

    /// <summary>
    /// The AMD display library (ADL) is not part of this project: where its library is present
    /// the backend is supported, and the queries that need it report NotSupport.
    /// </summary>
    internal partial class DisplayDeviceAMD
    {
        private const string ADLLibrary = "atiadlxx.dll";
        unsafe void* ADL_Display_MonitorPowerState_Set;

        public unsafe DisplayDeviceAMD()
        {
            gpuType = GPUType.AMD;
            NowOSType = WorkAroundFramework.GetNowOS();
            hADLApi = (IntPtr*)NativeMethods.LoadLibrary(ADLLibrary).ToPointer();
            // isSupported reflects only LoadLibrary. If the export is missing, the class is still
            // marked supported and the function pointer is null.
            isSupported = (hADLApi != null);
            if (isSupported)
            {
                // This runs only when the library loaded, so GetProcAddress never gets a null
                // module.
                ADL_Display_MonitorPowerState_Set = NativeMethods.GetProcAddress((IntPtr)hADLApi, "ADL_Display_MonitorPowerState_Set").ToPointer();
            }
        }

        protected override DisplayErrorCode CallGetCurrentDisplay(ref DisplayItem item, ref DisplayProcFlag flag)
        {
            return DisplayErrorCode.NotSupport;
        }

        protected override DisplayErrorCode CallGetAllDisplayPaths(ref DisplayItem item)
        {
            return DisplayErrorCode.NotSupport;
        }

        protected override DisplayErrorCode CallGetAvailableDisplays(QueryMultiPath queryMultiPath, ref List<string> keys)
        {
            return DisplayErrorCode.NotSupport;
        }

        protected internal override DisplayErrorCode CallGetEDID(DisplayPathInfo path, ref List<byte> edid)
        {
            return DisplayErrorCode.NotSupport;
        }

        protected override DisplayErrorCode CallSetGammaRamp(DisplayPathInfo path)
        {
            return DisplayErrorCode.NotSupport;
        }

        protected override DisplayErrorCode CallGetGammaRamp(ref DisplayPathInfo path)
        {
            return DisplayErrorCode.NotSupport;
        }

        protected override DisplayErrorCode CallGetSupportedMultiMonitorsCount(ref int count)
        {
            return DisplayErrorCode.NotSupport;
        }

        protected override DisplayErrorCode CallIsNeedNativeAPI(ref bool isenable)
        {
            return DisplayErrorCode.NotSupport;
        }

        protected override DisplayErrorCode CallSetMonitorPowerState(DisplayPathInfo path, PowerState state)
        {
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>Releases the conversion and the library (managed dispose).</summary>
        private void ReleaseManagedResources()
        {
            if (myconConversion != null)
            {
                myconConversion.Dispose();
                myconConversion = null;
            }
            // Chained so that one managed release also frees the library; the unmanaged step on
            // its own leaves myconConversion alone.
            ReleaseUnmanagedResources();
        }

        /// <summary>Releases the library.</summary>
        private unsafe void ReleaseUnmanagedResources()
        {
            // Cleared before FreeADLFunctions so no pointer into the library survives it.
            ADL_Display_MonitorPowerState_Set = null;
            FreeADLFunctions();
        }
    }
}
