/*
 * Adapts the Windows display configuration API (CCD) to the generic DisplayDevice hooks. The
 * device holds a loaded library handle with function pointers, plus path and mode buffers
 * allocated from the COM task allocator. Most hooks answer NotSupport. The multi-monitor count and
 * the two comparer hooks first check isSupported and then use realGPUType. Private converters turn
 * native DISPLAYCONFIG values into the generic Topology, OutputTechnology, ScalingType,
 * ScanlineOrdering and Rotation types. On disposal, the buffers are freed before the library
 * handle is released, and that order is kept because arrays and sizes belong to the loaded API.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;
using System.Collections;
using Solvimex.Display.DataType;

namespace Solvimex.Display.Control.CCD
{
    partial class DisplayDeviceCCD : DisplayDevice
    {
        #region private variables...

        /// <summary>
        /// Module handle passed to FreeLibrary. IntPtr.Zero means no library is held, so
        /// FreeCCDFunctions skips the call.
        /// </summary>
        private IntPtr hCcdApi;
        /// <summary>
        /// Element count for PathArray. CleanupArrays resets it to 0 together with the buffer, so
        /// the two stay consistent.
        /// </summary>
        private UInt32 PathArraySize;
        private UInt32 ModeArraySize;
        /// <summary>
        /// Unmanaged buffer from the COM task allocator. It is non-zero only while it owns memory
        /// that CleanupArrays must free.
        /// </summary>
        private IntPtr PathArray;
        private IntPtr ModeArray;
        /// <summary>
        /// FORCE_UINT32 marks this as not yet read. ConvTopologyToGeneric maps that marker to
        /// Unknown.
        /// </summary>
        private DISPLAYCONFIG_TOPOLOGY_ID TopologyId;
        /// <summary>
        /// Read only by the comparer hooks. AMD selects the true flag; every other value selects
        /// false.
        /// </summary>
        private GPUType realGPUType;
        private bool isDPHDMIDock;
        private ItemConversion myconConversion;

        #endregion

        #region implemented the interface of IDisplayDriver

        #region setter/getter...
        /// <summary>
        /// Reports NotSupport without reading item. Unlike the count and comparer hooks, it does
        /// this even when isSupported is true.
        /// </summary>
        protected override DisplayErrorCode CallSetPrimaryResolution(DisplayItem item)
        {
            DisplayErrorCode ret = DisplayErrorCode.NotSupport;
            
            return ret;
        }

        /// <summary>
        /// The edid list passed by reference is left exactly as the caller supplied it, so callers
        /// must check for NotSupport before using it.
        /// </summary>
        protected internal override DisplayErrorCode CallGetEDID(DisplayPathInfo path, ref List<byte> edid)
        {
            DisplayErrorCode ret = DisplayErrorCode.NotSupport;
            
            return ret;
        }

        /// <summary>
        /// Neither path, the addresses nor buffer are read or changed. The caller always receives
        /// NotSupport.
        /// </summary>
        protected override DisplayErrorCode CallReadI2C(DisplayPathInfo path, uint address, uint subaddress
            , ref List<byte> buffer)
        {
            DisplayErrorCode ret = DisplayErrorCode.NotSupport;
            
            return ret;
        }

        /// <summary>
        /// The buffer is never written out. The NotSupport result is the only effect.
        /// </summary>
        protected override DisplayErrorCode CallWriteI2C(DisplayPathInfo path, uint address, uint subaddress
            , List<byte> buffer)
        {
            DisplayErrorCode ret = DisplayErrorCode.NotSupport;
            
            return ret;
        }

        #endregion

        #region getter...

        /// <summary>
        /// Raises the caller's count to at least 2 but never lowers it. RequireNext lets later
        /// handlers in the chain still adjust the value.
        /// </summary>
        protected override DisplayErrorCode CallGetSupportedMultiMonitorsCount(ref int count)
        {
            DisplayErrorCode ret;

            // When unsupported, count is not touched at all. Only the supported branch may raise
            // it.
            if (this.isSupported == false)
            {
                ret = DisplayErrorCode.NotSupport;
            }
            else
            {
                // Example: an incoming count of 1 becomes 2, while an incoming 4 stays 4. This
                // gives a floor, not an assignment.
                if (count < 2)
                {
                    count = 2;
                }
                // RequireNext instead of Success means this result alone does not end the query.
                // The adjusted count is passed on for later handlers to raise further.
                ret = DisplayErrorCode.RequireNext;
            }

            return ret;
        }

        #endregion

        #region setter...

        /// <summary>
        /// Gamma ramps are not handled here. NotSupport is returned for any path.
        /// </summary>
        protected override DisplayErrorCode CallSetGammaRamp(DisplayPathInfo path)
        {
            DisplayErrorCode ret = DisplayErrorCode.NotSupport;

            return ret;
        }

        #endregion

        #region getter...

        /// <summary>
        /// The path passed by reference keeps whatever gamma data it already carried.
        /// </summary>
        protected override DisplayErrorCode CallGetGammaRamp(ref DisplayPathInfo path)
        {
            DisplayErrorCode ret = DisplayErrorCode.NotSupport;

            return ret;
        }

        #endregion

        #region IDriverSpecification use...

        /// <summary>
        /// isenable keeps its incoming value, since only NotSupport is reported.
        /// </summary>
        protected override DisplayErrorCode CallIsNeedNativeAPI(ref bool isenable)
        {
            DisplayErrorCode ret = DisplayErrorCode.NotSupport;

            return ret;
        }

        /// <summary>
        /// Only the boolean passed to the comparer depends on the GPU: true for AMD, false for
        /// every other GPU.
        /// </summary>
        protected override DisplayErrorCode CallGetComparerForIndexing(ref IComparer<DisplayPathInfo> comparer)
        {
            DisplayErrorCode ret;

            // On the unsupported branch the comparer reference stays as passed, which may be null.
            // Callers rely on the return code, not on the argument.
            if (this.isSupported == false)
            {
                ret = DisplayErrorCode.NotSupport;
            }
            else
            {
                // Any GPU type other than exactly AMD, including NONE or a combined flag value,
                // takes the false branch.
                if (realGPUType == GPUType.AMD)
                {
                    comparer = new DisplayPathInfoComparer(true);
                }
                else
                {
                    comparer = new DisplayPathInfoComparer(false);
                }

                ret = DisplayErrorCode.Success;
            }

            return ret;
        }

        /// <summary>
        /// Follows the same pattern as the indexing comparer, but builds the clone-specific
        /// comparer type with the same AMD-dependent flag.
        /// </summary>
        protected override DisplayErrorCode CallGetComparerForClone(ref IComparer<DisplayPathInfo> comparer)
        {
            DisplayErrorCode ret;

            if (this.isSupported == false)
            {
                ret = DisplayErrorCode.NotSupport;
            }
            else
            {
                if (realGPUType == GPUType.AMD)
                {
                    comparer = new DisplayPathInfoComparerForClone(true);
                }
                else
                {
                    comparer = new DisplayPathInfoComparerForClone(false);
                }

                ret = DisplayErrorCode.Success;
            }

            return ret;
        }

        #endregion

        #region DriverExtension use...

        /// <summary>
        /// Both capable and current stay unchanged. Power state is not queried through this device.
        /// </summary>
        protected override DisplayErrorCode CallGetMonitorPowerState(DisplayPathInfo path
            , ref PowerState capable, ref PowerState current)
        {
            DisplayErrorCode ret = DisplayErrorCode.NotSupport;

            return ret;
        }

        /// <summary>
        /// The requested state is not applied to the monitor.
        /// </summary>
        protected override DisplayErrorCode CallSetMonitorPowerState(DisplayPathInfo path
            , PowerState state)
        {
            DisplayErrorCode ret = DisplayErrorCode.NotSupport;

            return ret;
        }

        /// <summary>
        /// support keeps its incoming value because power control functions are not reported here.
        /// </summary>
        protected override DisplayErrorCode CallGetSupportedPowerControlFunction(ref PowerControlFunction support)
        {
            DisplayErrorCode ret = DisplayErrorCode.NotSupport;

            return ret;
        }

        #endregion

        #endregion

        #region private functions...

        /// <summary>
        /// Arrays are freed before the library handle is released.
        /// </summary>
        private void Cleanup()
        {
            CleanupArrays();
            FreeCCDFunctions();
        }
        
        /// <summary>
        /// The function pointers are cleared before FreeLibrary so that none of them can point into
        /// an unloaded module, even if FreeLibrary fails. Returns false when no handle was held.
        /// </summary>
        private bool FreeCCDFunctions()
        {
            this.fncGetDisplayConfigBufferSizes = IntPtr.Zero;
            this.fncQueryDisplayConfig = IntPtr.Zero;
            this.fncSetDisplayConfig = IntPtr.Zero;
            this.fncDisplayConfigGetDeviceInfo = IntPtr.Zero;

            bool ret = false;
            if (this.hCcdApi != IntPtr.Zero)
            {
                // Win32 FreeLibrary returns non-zero on success, so ret is true only when the
                // unload call succeeded.
                ret = (NativeMethods.FreeLibrary(this.hCcdApi) != 0);
                // Zeroed even when FreeLibrary fails, so a second call finds no handle, returns
                // false, and does not free it again.
                this.hCcdApi = IntPtr.Zero;
            }
            return ret;
        }

        /// <summary>
        /// Resets the sizes and topology along with the buffers so that a later query starts from
        /// an empty state. FORCE_UINT32 marks the topology as not yet read. Each pointer is zeroed
        /// after freeing so that a repeated call cannot free it twice.
        /// </summary>
        private void CleanupArrays()
        {
            // The sizes are cleared first, so no code reading them afterwards sees a non-zero
            // count paired with a freed buffer.
            this.PathArraySize = 0;
            this.ModeArraySize = 0;
            this.TopologyId = DISPLAYCONFIG_TOPOLOGY_ID.FORCE_UINT32;

            if (this.PathArray != IntPtr.Zero)
            {
                // PathArray must have come from the COM task allocator, such as
                // Marshal.AllocCoTaskMem. Memory from another allocator cannot be freed here.
                Marshal.FreeCoTaskMem(this.PathArray);
                this.PathArray = IntPtr.Zero;
            }

            if (this.ModeArray != IntPtr.Zero)
            {
                // ModeArray is handled independently of PathArray, so one buffer can be freed
                // while the other was never allocated.
                Marshal.FreeCoTaskMem(this.ModeArray);
                this.ModeArray = IntPtr.Zero;
            }
        }

        #region convert each item... (from driver spec to generic)

        /// <summary>
        /// Takes a raw UInt32 rather than the enum so that any value can be passed in; values
        /// outside the four known topologies map to Unknown.
        /// </summary>
        private Topology ConvTopologyToGeneric(UInt32 d)
        {
            Topology ret;

            // The enum members are cast to UInt32 so the case labels match the raw parameter type.
            // Example: a TopologyId still at FORCE_UINT32 after CleanupArrays matches no case and
            // yields Unknown.
            switch (d)
            {
                case (UInt32)DISPLAYCONFIG_TOPOLOGY_ID.INTERNAL:
                    ret = Topology.Single;
                    break;
                case (UInt32)DISPLAYCONFIG_TOPOLOGY_ID.CLONE:
                    ret = Topology.Clone;
                    break;
                case (UInt32)DISPLAYCONFIG_TOPOLOGY_ID.EXTEND:
                    ret = Topology.Extend;
                    break;
                case (UInt32)DISPLAYCONFIG_TOPOLOGY_ID.EXTERNAL:
                    // An external-only topology becomes a single-display topology flagged as
                    // external, not Extend or Clone.
                    ret = Topology.Single_External;
                    break;
                default:
                    ret = Topology.Unknown;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Output types with no generic counterpart map to Unknown, which ranks 0 in
        /// DevicePriorityComparer.
        /// </summary>
        private OutputTechnology ConvOutputTechnologyToGeneric(DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY d)
        {
            OutputTechnology ret;

            // Each listed native connector maps to the generic member of the same name. Any value
            // not listed becomes Unknown through the default branch.
            switch (d)
            {
                case DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY.HD15:
                    ret = OutputTechnology.HD15;
                    break;
                case DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY.SVIDEO:
                    ret = OutputTechnology.SVIDEO;
                    break;
                case DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY.COMPOSITE_VIDEO:
                    ret = OutputTechnology.COMPOSITE_VIDEO;
                    break;
                case DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY.COMPONENT_VIDEO:
                    ret = OutputTechnology.COMPONENT_VIDEO;
                    break;
                case DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY.DVI:
                    ret = OutputTechnology.DVI;
                    break;
                case DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY.HDMI:
                    ret = OutputTechnology.HDMI;
                    break;
                case DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY.LVDS:
                    ret = OutputTechnology.LVDS;
                    break;
                case DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY.INTERNAL:
                    ret = OutputTechnology.INTERNAL;
                    break;
                case DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY.SDTVDONGLE:
                    ret = OutputTechnology.SDTVDONGLE;
                    break;
                case DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY.SDI:
                    ret = OutputTechnology.SDI;
                    break;
                case DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY.DISPLAYPORT_EXTERNAL:
                    ret = OutputTechnology.DISPLAYPORT_EXTERNAL;
                    break;
                case DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY.DISPLAYPORT_EMBEDDED:
                    ret = OutputTechnology.DISPLAYPORT_EMBEDDED;
                    break;
                case DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY.UDI_EXTERNAL:
                    ret = OutputTechnology.UDI_EXTERNAL;
                    break;
                case DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY.UDI_EMBEDDED:
                    ret = OutputTechnology.UDI_EMBEDDED;
                    break;
                case DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY.D_JPN:
                    ret = OutputTechnology.D_JPN;
                    break;
                default:
                    ret = OutputTechnology.Unknown;
                    break;
            }

            return ret;
        }

        private ScalingType ConvScalingToGeneric(DISPLAYCONFIG_SCALING d)
        {
            ScalingType ret;

            // Six native scaling modes carry over one to one. Any other value, including an unset
            // one, becomes Unknown.
            switch (d)
            {
                case DISPLAYCONFIG_SCALING.IDENTITY:
                    ret = ScalingType.Identity;
                    break;
                case DISPLAYCONFIG_SCALING.CENTERED:
                    ret = ScalingType.Centered;
                    break;
                case DISPLAYCONFIG_SCALING.STRETCHED:
                    ret = ScalingType.Stretched;
                    break;
                case DISPLAYCONFIG_SCALING.ASPECTRATIOCENTEREDMAX:
                    ret = ScalingType.AspectRatioCenterdMax;
                    break;
                case DISPLAYCONFIG_SCALING.CUSTOM:
                    ret = ScalingType.Custom;
                    break;
                case DISPLAYCONFIG_SCALING.PREFERRED:
                    ret = ScalingType.Preferred;
                    break;
                default:
                    ret = ScalingType.Unknown;
                    break;
            }
			
            return ret;
        }

        private ScanlineOrdering ConvScalingOrderingToGeneric(DISPLAYCONFIG_SCANLINE_ORDERING d)
        {
            ScanlineOrdering ret;

            // Only progressive and the two named interlaced field orders are recognised. Every
            // other native ordering maps to Unknown.
            switch (d)
            {
                case DISPLAYCONFIG_SCANLINE_ORDERING.PROGRESSIVE:
                    ret = ScanlineOrdering.Progressive;
                    break;
                case DISPLAYCONFIG_SCANLINE_ORDERING.INTERLACED_UPPER_FIELD_FIRST:
                    ret = ScanlineOrdering.Interlaced_UpperFieldFirst;
                    break;
                case DISPLAYCONFIG_SCANLINE_ORDERING.INTERLACED_LOWER_FIELD_FIRST:
                    ret = ScanlineOrdering.Interlaced_LowerFieldFirst;
                    break;
                default:
                    ret = ScanlineOrdering.Unknown;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Identity and any unrecognised rotation value both map to Rotate0.
        /// </summary>
        private Rotation ConvRotationToGeneric(DISPLAYCONFIG_ROTATION d)
        {
            Rotation ret;

            // Because the default branch returns Rotate0, a caller cannot tell an unrecognised
            // rotation apart from no rotation.
            switch (d)
            {
                case DISPLAYCONFIG_ROTATION.ROTATION90:
                    ret = Rotation.Rotate90;
                    break;
                case DISPLAYCONFIG_ROTATION.ROTATION180:
                    ret = Rotation.Rotate180;
                    break;
                case DISPLAYCONFIG_ROTATION.ROTATION270:
                    ret = Rotation.Rotate270;
                    break;
                default:
                    ret = Rotation.Rotate0;
                    break;
            }

            return ret;
        }


        #endregion

        #endregion
        
        #region Dispose...
        /// <summary>
        /// Disposal through Dispose() goes through DisposeResources; the finalizer path goes
        /// through Cleanup. In both paths the base dispose runs in a finally block, so it still
        /// runs when the cleanup throws.
        /// </summary>
        protected override void Dispose(bool isCalledFromDispose)
        {
            // The true branch is the explicit Dispose path and uses DisposeResources, which is
            // separate from the finalizer's Cleanup.
            if (isCalledFromDispose)
            {
                try
                {
                    this.DisposeResources();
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
                    // The finalizer path calls only Cleanup, which touches just IntPtr fields,
                    // sizes and the topology value. It therefore does not depend on other managed
                    // objects that may already be finalized.
                    this.Cleanup();
                }
                finally
                {
                    // base.Dispose(false) is passed the same flag as the branch, so the base class
                    // also knows this is the finalizer path.
                    base.Dispose(false);
                }
            }
        }
        #endregion
    }
}
