using System;
using System.Collections.Generic;

namespace Solvimex.Display.Control.NVIDIALEGACY
{
    using Solvimex.Display.DataType;

    /// <summary>
    /// The legacy NVIDIA control panel interface (nvcpl) is not part of this project: where its
    /// library is present the backend is supported, and the queries that need it report NotSupport.
    /// </summary>
    internal partial class DisplayDeviceNVIDIALegacy
    {
        private const string NvCplLibrary = "nvcpl.dll";

        public unsafe DisplayDeviceNVIDIALegacy()
        {
            gpuType = GPUType.nVIDIALegacy;
            hNvCplLib = (IntPtr*)NativeMethods.LoadLibrary(NvCplLibrary).ToPointer();
            isSupported = (hNvCplLib != null);
            if (isSupported)
            {
                referenceLibCnt++;
                ddNVIDIA = new Solvimex.Display.Control.NVIDIA.DisplayDeviceNVIDIA();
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
    }
}
