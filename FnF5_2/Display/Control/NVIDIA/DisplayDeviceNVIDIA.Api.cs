using System;
using System.Collections.Generic;
using Solvimex.Display.DataType;

namespace Solvimex.Display.Control.NVIDIA
{
    /// <summary>
    /// The NVIDIA driver interface (NvAPI) is not part of this project: where its library is
    /// present the backend is supported, and the queries below, which need it, report NotSupport.
    /// </summary>
    partial class DisplayDeviceNVIDIA
    {
        private const string NvApiLibrary = "nvapi64.dll";
        private IntPtr hNvApi;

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
    }
}
