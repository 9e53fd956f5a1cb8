/*
 * Drives Windows' display configuration API through function pointers loaded in the constructor;
 * the class is supported only when all four exports are found. Every read starts with QueryConfig,
 * which replaces PathArray and ModeArray. GetPath, GetMode and ConvPathToGeneric read from
 * whatever it last filled, so indexes from an earlier query do not carry over. For writes,
 * BuildConfig copies matching paths from a full query into managed lists, ApplyItem picks the
 * flags, and SetConfig marshals the lists into temporary buffers for SetDisplayConfig, either to
 * apply or only to validate. Results read back are passed through the conversion delegates before
 * they are returned.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Solvimex.Display.DataType;

namespace Solvimex.Display.Control.CCD
{
    /// <summary>
    /// The display configuration API half: the functions are loaded from user32.dll, the paths
    /// and modes are queried into PathArray/ModeArray, and layouts are applied with
    /// SetDisplayConfig.
    /// </summary>
    partial class DisplayDeviceCCD
    {
        /// <summary>
        /// QDC_DATABASE_CURRENT is the only query flag used here that also reports a topology, so
        /// QueryConfig passes its topology buffer only with that flag.
        /// </summary>
        private const uint QDC_ALL_PATHS = 0x1;
        private const uint QDC_DATABASE_CURRENT = 0x4;
        /// <summary>
        /// SDC flags are ORed: ApplyItem joins one action (SDC_APPLY or SDC_VALIDATE) with either a
        /// topology bit or SDC_USE_SUPPLIED_DISPLAY_CONFIG.
        /// </summary>
        private const uint SDC_USE_SUPPLIED_DISPLAY_CONFIG = 0x20;
        private const uint SDC_VALIDATE = 0x40;
        private const uint SDC_APPLY = 0x80;
        private const uint SDC_SAVE_TO_DATABASE = 0x200;
        private const uint SDC_ALLOW_CHANGES = 0x400;
        private const uint DISPLAYCONFIG_PATH_ACTIVE = 0x1;
        /// <summary>
        /// Written into a path's mode index so that the path refers to no entry in the mode array;
        /// GetMode rejects it because it is never below ModeArraySize.
        /// </summary>
        private const uint DISPLAYCONFIG_PATH_MODE_IDX_INVALID = 0xFFFFFFFF;
        private const uint DISPLAYCONFIG_MODE_INFO_TYPE_SOURCE = 1;
        private const uint DISPLAYCONFIG_MODE_INFO_TYPE_TARGET = 2;
        private const uint DEVICE_INFO_GET_TARGET_NAME = 2;
        private const uint DEVICE_INFO_GET_TARGET_PREFERRED_MODE = 3;
        private const uint DEVICE_INFO_GET_ADAPTER_NAME = 4;

        /// <summary>
        /// Each pointer stays IntPtr.Zero when user32.dll does not load or does not export the
        /// function.
        /// </summary>
        private IntPtr fncGetDisplayConfigBufferSizes;
        private IntPtr fncQueryDisplayConfig;
        private IntPtr fncSetDisplayConfig;
        private IntPtr fncDisplayConfigGetDeviceInfo;

        /// <summary>
        /// Each delegate mirrors its export's signature; the exports return 0 on success, and every
        /// caller here treats any other value as failure.
        /// </summary>
        private delegate int GetDisplayConfigBufferSizesFunc(uint flags, out uint numPathArrayElements, out uint numModeInfoArrayElements);
        private delegate int QueryDisplayConfigFunc(uint flags, ref uint numPathArrayElements, IntPtr pathArray, ref uint numModeInfoArrayElements, IntPtr modeInfoArray, IntPtr currentTopologyId);
        private delegate int SetDisplayConfigFunc(uint numPathArrayElements, IntPtr pathArray, uint numModeInfoArrayElements, IntPtr modeInfoArray, uint flags);
        private delegate int DisplayConfigGetDeviceInfoFunc(IntPtr requestPacket);

        /// <summary>
        /// Strides for walking the unmanaged arrays: 72 bytes per path and 64 per mode.
        /// </summary>
        private static readonly int PathSize = Marshal.SizeOf(typeof(DISPLAYCONFIG_PATH_INFO));
        private static readonly int ModeSize = Marshal.SizeOf(typeof(DISPLAYCONFIG_MODE_INFO));

        public DisplayDeviceCCD()
        {
            // A placeholder until a QDC_DATABASE_CURRENT query stores the real topology.
            this.TopologyId = DISPLAYCONFIG_TOPOLOGY_ID.FORCE_UINT32;
            this.gpuType = GPUType.Generic;
            this.hCcdApi = NativeMethods.LoadLibrary("user32.dll");
            if (this.hCcdApi != IntPtr.Zero)
            {
                this.fncGetDisplayConfigBufferSizes = NativeMethods.GetProcAddress(this.hCcdApi, "GetDisplayConfigBufferSizes");
                this.fncQueryDisplayConfig = NativeMethods.GetProcAddress(this.hCcdApi, "QueryDisplayConfig");
                this.fncSetDisplayConfig = NativeMethods.GetProcAddress(this.hCcdApi, "SetDisplayConfig");
                this.fncDisplayConfigGetDeviceInfo = NativeMethods.GetProcAddress(this.hCcdApi, "DisplayConfigGetDeviceInfo");
            }
            // All four exports are required. If any is missing, every override below returns
            // NotSupport.
            this.isSupported = this.fncGetDisplayConfigBufferSizes != IntPtr.Zero && this.fncQueryDisplayConfig != IntPtr.Zero
                && this.fncSetDisplayConfig != IntPtr.Zero && this.fncDisplayConfigGetDeviceInfo != IntPtr.Zero;
            if (!this.isSupported)
            {
                FreeCCDFunctions();
                // Returns before realGPUType and the conversion are set; each override checks
                // isSupported first, so none of them reaches the null myconConversion.
                return;
            }
            this.realGPUType = GetRealGPUType();
            this.myconConversion = new ItemConversion();
            // The workaround converters are attached once here; after each read, Convert is given
            // realGPUType rather than the Generic gpuType.
            this.myconConversion.ConversionDelegate += WA_0003_Intel_Misrecognize_dp_as_dvi.Converter;
            this.myconConversion.ConversionDelegate += WA_0004_Convert_amd_digital_as_dpdvihdmi.Converter;
            this.myconConversion.ConversionDelegate += WA_0004_Convert_intel_digital_as_dpdvihdmi.Converter;
            this.myconConversion.ConversionDelegate += WA_0005_Convert_dport_as_vga_onAT.Converter;
        }

        private void DisposeResources()
        {
            // Cleanup comes first; myconConversion is then disposed and set to null, so a second
            // call skips it.
            Cleanup();
            if (this.myconConversion != null)
            {
                this.myconConversion.Dispose();
                this.myconConversion = null;
            }
        }

        #region display configuration calls

        private T Function<T>(IntPtr fnc) where T : class
        {
            // Wraps a loaded export in a new delegate on each call; T must be the delegate type
            // above that matches that export's signature.
            return Marshal.GetDelegateForFunctionPointer(fnc, typeof(T)) as T;
        }

        /// <summary>Queries the paths and modes into PathArray and ModeArray (and the topology with QDC_DATABASE_CURRENT).</summary>
        private bool QueryConfig(uint flags)
        {
            // Clears the previous arrays before new ones are allocated, so reads never mix two
            // queries.
            CleanupArrays();
            uint np, nm;
            // The first call sizes the buffers for the same flags; if it fails, the method returns
            // false with nothing allocated.
            if (Function<GetDisplayConfigBufferSizesFunc>(this.fncGetDisplayConfigBufferSizes)(flags, out np, out nm) != 0)
            {
                return false;
            }
            // Math.Max keeps each allocation at least one element, so a count of 0 still gives
            // AllocCoTaskMem a positive size; for example, np = 3 gives 216 bytes.
            this.PathArray = Marshal.AllocCoTaskMem(PathSize * (int)Math.Max(np, 1));
            this.ModeArray = Marshal.AllocCoTaskMem(ModeSize * (int)Math.Max(nm, 1));
            IntPtr topology = Marshal.AllocCoTaskMem(4);
            try
            {
                // The topology pointer is passed only with QDC_DATABASE_CURRENT; for other flags
                // the parameter is null.
                int ret = Function<QueryDisplayConfigFunc>(this.fncQueryDisplayConfig)(flags, ref np, this.PathArray, ref nm, this.ModeArray,
                    (flags & QDC_DATABASE_CURRENT) != 0 ? topology : IntPtr.Zero);
                if (ret != 0) return false;
                // The call updates np and nm to the counts actually written, which can be lower
                // than the first call's sizes; later loops are bounded by these counts.
                this.PathArraySize = np;
                this.ModeArraySize = nm;
                if ((flags & QDC_DATABASE_CURRENT) != 0)
                {
                    // Reading the Int32 and casting it through uint keeps values with the high bit
                    // set, such as FORCE_UINT32.
                    this.TopologyId = (DISPLAYCONFIG_TOPOLOGY_ID)(uint)Marshal.ReadInt32(topology);
                }
                return true;
            }
            finally
            {
                // Only the topology buffer is freed here, even on failure; PathArray and ModeArray
                // stay allocated in fields for GetPath and GetMode.
                Marshal.FreeCoTaskMem(topology);
            }
        }

        private DISPLAYCONFIG_PATH_INFO GetPath(int index)
        {
            // There is no bounds check, so callers must loop below PathArraySize; for example,
            // index 2 reads at PathArray + 144.
            return (DISPLAYCONFIG_PATH_INFO)Marshal.PtrToStructure(new IntPtr(this.PathArray.ToInt64() + index * PathSize), typeof(DISPLAYCONFIG_PATH_INFO));
        }

        private bool GetMode(uint index, uint infoType, out DISPLAYCONFIG_MODE_INFO mode)
        {
            mode = default(DISPLAYCONFIG_MODE_INFO);
            // Rejects any index at or past ModeArraySize, including
            // DISPLAYCONFIG_PATH_MODE_IDX_INVALID.
            if (index >= this.ModeArraySize) return false;
            mode = (DISPLAYCONFIG_MODE_INFO)Marshal.PtrToStructure(new IntPtr(this.ModeArray.ToInt64() + index * ModeSize), typeof(DISPLAYCONFIG_MODE_INFO));
            // When the entry is the other kind, mode is still filled but the result is false, and
            // callers read it only on true.
            return mode.infoType == infoType;
        }

        /// <summary>Fills a device info packet whose header is set; false when the call fails.</summary>
        private bool GetDeviceInfo<T>(ref T packet) where T : struct
        {
            IntPtr buffer = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(T)));
            try
            {
                // The caller must set the header's type, size, adapter and id first, because the
                // API reads them from this buffer.
                Marshal.StructureToPtr(packet, buffer, false);
                if (Function<DisplayConfigGetDeviceInfoFunc>(this.fncDisplayConfigGetDeviceInfo)(buffer) != 0) return false;
                // The packet is copied back only on success; on failure it keeps what the caller
                // put in.
                packet = (T)Marshal.PtrToStructure(buffer, typeof(T));
                return true;
            }
            finally
            {
                Marshal.FreeCoTaskMem(buffer);
            }
        }

        private static DISPLAYCONFIG_DEVICE_INFO_HEADER Header(uint type, Type packet, LUID adapter, uint id)
        {
            DISPLAYCONFIG_DEVICE_INFO_HEADER header = new DISPLAYCONFIG_DEVICE_INFO_HEADER();
            header.type = type;
            header.size = (uint)Marshal.SizeOf(packet);
            header.adapterId = adapter;
            header.id = id;
            return header;
        }

        private string GetAdapterName(LUID adapter)
        {
            DISPLAYCONFIG_ADAPTER_NAME name = new DISPLAYCONFIG_ADAPTER_NAME();
            name.header = Header(DEVICE_INFO_GET_ADAPTER_NAME, typeof(DISPLAYCONFIG_ADAPTER_NAME), adapter, 0);
            // Returns an empty string on failure. BuildConfig and CallGetPreferredMode compare
            // these names, so an unreadable adapter matches only a path whose AdapterDevicePath is
            // also empty.
            return GetDeviceInfo(ref name) ? name.adapterDevicePath : "";
        }

        private TargetDeviceName GetTargetName(LUID adapter, uint target)
        {
            DISPLAYCONFIG_TARGET_DEVICE_NAME name = new DISPLAYCONFIG_TARGET_DEVICE_NAME();
            name.header = Header(DEVICE_INFO_GET_TARGET_NAME, typeof(DISPLAYCONFIG_TARGET_DEVICE_NAME), adapter, target);
            // Returns a default TargetDeviceName when the name cannot be read.
            if (!GetDeviceInfo(ref name)) return new TargetDeviceName();
            return new TargetDeviceName(ConvOutputTechnologyToGeneric(name.outputTechnology), name.edidManufactureId,
                name.edidProductCodeId, name.monitorFriendlyDeviceName, name.monitorDevicePath);
        }

        #endregion

        #region conversion between the API and DisplayPathInfo

        private static TargetModeInfo ConvTargetModeToGeneric(DISPLAYCONFIG_VIDEO_SIGNAL_INFO s)
        {
            return new TargetModeInfo((long)s.pixelRate,
                new Rational(s.hSyncFreq.Numerator, s.hSyncFreq.Denominator),
                new Rational(s.vSyncFreq.Numerator, s.vSyncFreq.Denominator),
                new Region2D(s.activeSize.cx, s.activeSize.cy),
                new Region2D(s.totalSize.cx, s.totalSize.cy),
                s.videoStandard,
                ScanlineOrdering.Unknown);
        }

        private DisplayPathInfo ConvPathToGeneric(DISPLAYCONFIG_PATH_INFO p)
        {
            DisplayPathInfo info = new DisplayPathInfo();
            bool active = (p.flags & DISPLAYCONFIG_PATH_ACTIVE) != 0;
            // An inactive path gets InvalidSourceID, and its mode indexes are not followed below.
            info.SourceID = active ? p.sourceInfo.id : DisplayPathInfo.InvalidSourceID;
            info.TargetID = p.targetInfo.id;
            info.IsTargetAvailable = p.targetInfo.targetAvailable != 0;
            // Makes one device info call per converted path.
            info.AdapterDevicePath = GetAdapterName(p.targetInfo.adapterId);
            info.OutputConnector = ConvOutputTechnologyToGeneric(p.targetInfo.outputTechnology);
            info.Rotation = ConvRotationToGeneric(p.targetInfo.rotation);
            info.Scaling = ConvScalingToGeneric(p.targetInfo.scaling);
            info.ScanLineOrdering = ConvScalingOrderingToGeneric(p.targetInfo.scanLineOrdering);
            info.RefreshRate = new Rational(p.targetInfo.refreshRate.Numerator, p.targetInfo.refreshRate.Denominator);
            DISPLAYCONFIG_MODE_INFO mode;
            if (active && GetMode(p.sourceInfo.modeInfoIdx, DISPLAYCONFIG_MODE_INFO_TYPE_SOURCE, out mode))
            {
                DISPLAYCONFIG_SOURCE_MODE s = mode.sourceMode;
                // Pixel formats 1 to 4 are cast straight to ColorFormat; any other value becomes
                // Unknown.
                ColorFormat format = (s.pixelFormat >= 1 && s.pixelFormat <= 4) ? (ColorFormat)s.pixelFormat : ColorFormat.Unknown;
                info.SourceMode = new SourceModeInfo(s.width, s.height, format, new PointL(s.x, s.y));
            }
            if (active && GetMode(p.targetInfo.modeInfoIdx, DISPLAYCONFIG_MODE_INFO_TYPE_TARGET, out mode))
            {
                info.TargetMode = ConvTargetModeToGeneric(mode.targetMode);
                // Restores the ordering that ConvTargetModeToGeneric left as Unknown.
                info.TargetMode.ScanLineOrdering = ConvScalingOrderingToGeneric(mode.targetMode.scanLineOrdering);
            }
            // The target name is read for both active and inactive paths.
            info.TargetDevice = GetTargetName(p.targetInfo.adapterId, p.targetInfo.id);
            return info;
        }

        private static DISPLAYCONFIG_ROTATION ConvRotationToCCD(Rotation r)
        {
            switch (r)
            {
                case Rotation.Rotate90: return DISPLAYCONFIG_ROTATION.ROTATION90;
                case Rotation.Rotate180: return DISPLAYCONFIG_ROTATION.ROTATION180;
                case Rotation.Rotate270: return DISPLAYCONFIG_ROTATION.ROTATION270;
                // Any rotation other than the three listed, including an unset one, becomes
                // IDENTITY.
                default: return DISPLAYCONFIG_ROTATION.IDENTITY;
            }
        }

        private static DISPLAYCONFIG_SCALING ConvScalingToCCD(ScalingType s)
        {
            switch (s)
            {
                case ScalingType.Identity: return DISPLAYCONFIG_SCALING.IDENTITY;
                case ScalingType.Centered: return DISPLAYCONFIG_SCALING.CENTERED;
                case ScalingType.Stretched: return DISPLAYCONFIG_SCALING.STRETCHED;
                case ScalingType.AspectRatioCenterdMax: return DISPLAYCONFIG_SCALING.ASPECTRATIOCENTEREDMAX;
                case ScalingType.Custom: return DISPLAYCONFIG_SCALING.CUSTOM;
                default: return DISPLAYCONFIG_SCALING.PREFERRED;
            }
        }

        private static uint ConvTopologyToCCD(Topology t)
        {
            switch (t)
            {
                // These topology ids have the same bit values as the SDC topology flags, so
                // ApplyItem ORs them straight into its flags; Single becomes INTERNAL.
                case Topology.Single: return (uint)DISPLAYCONFIG_TOPOLOGY_ID.INTERNAL;
                case Topology.Clone: return (uint)DISPLAYCONFIG_TOPOLOGY_ID.CLONE;
                case Topology.Extend: return (uint)DISPLAYCONFIG_TOPOLOGY_ID.EXTEND;
                case Topology.External:
                case Topology.Single_External: return (uint)DISPLAYCONFIG_TOPOLOGY_ID.EXTERNAL;
                // Any other topology, such as Swap12, returns 0, which makes ApplyItem answer
                // NotSupport.
                default: return 0;
            }
        }

        /// <summary>
        /// Builds the path and mode arrays of the item from all the adapter's paths: each of the
        /// item's paths (adapter, target and source) is made active with its rotation, scaling
        /// and refresh rate, and with its source mode when the item holds source resolutions.
        /// False when a path is not one of the adapter's.
        /// </summary>
        private bool BuildConfig(DisplayItem item, List<DISPLAYCONFIG_PATH_INFO> paths, List<DISPLAYCONFIG_MODE_INFO> modes)
        {
            // Queries all paths, inactive ones included, because the item may switch on targets
            // that are off now.
            if (!QueryConfig(QDC_ALL_PATHS)) return false;
            // Maps a source id to its entry in modes, so clone paths that share a source also
            // share one mode; for two paths with SourceID 0, the first adds index 0 and the second
            // reuses it.
            Dictionary<uint, uint> sourceModes = new Dictionary<uint, uint>();
            foreach (DisplayPathInfo dp in item)
            {
                bool found = false;
                for (int i = 0; i < this.PathArraySize && !found; i++)
                {
                    DISPLAYCONFIG_PATH_INFO p = GetPath(i);
                    // A path matches on target id, source id and adapter name, not on the adapter
                    // LUID; the loop stops at the first match.
                    if (p.targetInfo.id != dp.TargetID || p.sourceInfo.id != dp.SourceID
                        || GetAdapterName(p.targetInfo.adapterId) != dp.AdapterDevicePath)
                    {
                        continue;
                    }
                    found = true;
                    // Replaces every other flag, so the copied path is marked only as active.
                    p.flags = DISPLAYCONFIG_PATH_ACTIVE;
                    // The target has no mode entry, so only the refresh rate, rotation and scaling
                    // set here describe it.
                    p.targetInfo.modeInfoIdx = DISPLAYCONFIG_PATH_MODE_IDX_INVALID;
                    p.targetInfo.rotation = ConvRotationToCCD(dp.Rotation);
                    p.targetInfo.scaling = ConvScalingToCCD(dp.Scaling);
                    p.targetInfo.refreshRate.Numerator = dp.RefreshRate.Numerator;
                    p.targetInfo.refreshRate.Denominator = dp.RefreshRate.Denominator;
                    // The source likewise has no mode entry unless a source resolution is supplied
                    // below.
                    p.sourceInfo.modeInfoIdx = DISPLAYCONFIG_PATH_MODE_IDX_INVALID;
                    if (item.IsSourceResolution && dp.SourceMode != null)
                    {
                        uint index;
                        if (!sourceModes.TryGetValue(dp.SourceID, out index))
                        {
                            DISPLAYCONFIG_MODE_INFO mode = new DISPLAYCONFIG_MODE_INFO();
                            mode.infoType = DISPLAYCONFIG_MODE_INFO_TYPE_SOURCE;
                            mode.id = dp.SourceID;
                            mode.adapterId = p.sourceInfo.adapterId;
                            mode.sourceMode.width = dp.SourceMode.Width;
                            mode.sourceMode.height = dp.SourceMode.Height;
                            // An Unknown pixel format is written as 4 rather than passed through.
                            mode.sourceMode.pixelFormat = dp.SourceMode.PixelFormat == ColorFormat.Unknown ? 4u : (uint)dp.SourceMode.PixelFormat;
                            mode.sourceMode.x = dp.SourceMode.Position.X;
                            mode.sourceMode.y = dp.SourceMode.Position.Y;
                            // index is the position the new mode will have once it is added.
                            index = (uint)modes.Count;
                            modes.Add(mode);
                            sourceModes.Add(dp.SourceID, index);
                        }
                        p.sourceInfo.modeInfoIdx = index;
                    }
                    paths.Add(p);
                }
                // One unmatched item path fails the whole build, and ApplyItem then returns Fail.
                if (!found) return false;
            }
            return true;
        }

        /// <summary>Hands the paths and modes to SetDisplayConfig with the flags.</summary>
        private int SetConfig(List<DISPLAYCONFIG_PATH_INFO> paths, List<DISPLAYCONFIG_MODE_INFO> modes, uint flags)
        {
            // These buffers also hold at least one element, but the pointer is handed on only when
            // the count is above zero.
            IntPtr pathArray = Marshal.AllocCoTaskMem(PathSize * Math.Max(paths.Count, 1));
            IntPtr modeArray = Marshal.AllocCoTaskMem(ModeSize * Math.Max(modes.Count, 1));
            try
            {
                for (int i = 0; i < paths.Count; i++)
                    Marshal.StructureToPtr(paths[i], new IntPtr(pathArray.ToInt64() + i * PathSize), false);
                for (int i = 0; i < modes.Count; i++)
                    Marshal.StructureToPtr(modes[i], new IntPtr(modeArray.ToInt64() + i * ModeSize), false);
                // An empty list is passed as a null pointer with count 0, which is the form used
                // for topology-only calls.
                return Function<SetDisplayConfigFunc>(this.fncSetDisplayConfig)((uint)paths.Count, paths.Count > 0 ? pathArray : IntPtr.Zero,
                    (uint)modes.Count, modes.Count > 0 ? modeArray : IntPtr.Zero, flags);
            }
            finally
            {
                // Both buffers are freed whether the call returns or throws.
                Marshal.FreeCoTaskMem(pathArray);
                Marshal.FreeCoTaskMem(modeArray);
            }
        }

        /// <summary>
        /// Applies (or, with SDC_VALIDATE, checks) the item: its own paths when it has them,
        /// otherwise its topology. NotSupport for an item with neither.
        /// </summary>
        private DisplayErrorCode ApplyItem(DisplayItem item, uint action)
        {
            List<DISPLAYCONFIG_PATH_INFO> paths = new List<DISPLAYCONFIG_PATH_INFO>();
            List<DISPLAYCONFIG_MODE_INFO> modes = new List<DISPLAYCONFIG_MODE_INFO>();
            uint flags;
            // An item with no paths is applied by topology alone, with empty lists.
            if (item.Count == 0)
            {
                flags = ConvTopologyToCCD(item.TopologyId);
                if (flags == 0) return DisplayErrorCode.NotSupport;
            }
            else
            {
                if (!BuildConfig(item, paths, modes)) return DisplayErrorCode.Fail;
                // SDC_ALLOW_CHANGES lets Windows adjust the supplied paths rather than reject
                // them.
                flags = SDC_USE_SUPPLIED_DISPLAY_CONFIG | SDC_ALLOW_CHANGES;
                // The database is written only when applying, never when validating.
                if (action == SDC_APPLY) flags |= SDC_SAVE_TO_DATABASE;
            }
            // The action is ORed in last; for example, a Clone topology with SDC_APPLY gives 0x2 |
            // 0x80 = 0x82. A result of 0 means success.
            return (SetConfig(paths, modes, flags | action) == 0) ? DisplayErrorCode.Success : DisplayErrorCode.Fail;
        }

        #endregion

        #region implemented the interface of IDisplayDriver

        protected internal override DisplayErrorCode CallSetCurrentDisplay(DisplayItem item, ref DisplayProcFlag flag)
        {
            if (this.isSupported == false) return DisplayErrorCode.NotSupport;
            // The flag argument is not used here.
            return ApplyItem(item, SDC_APPLY);
        }

        /// <summary>The active paths, with the topology the database reports (or the one they make).</summary>
        protected override DisplayErrorCode CallGetCurrentDisplay(ref DisplayItem item, ref DisplayProcFlag flag)
        {
            if (this.isSupported == false) return DisplayErrorCode.NotSupport;
            // This query also fills TopologyId.
            if (!QueryConfig(QDC_DATABASE_CURRENT)) return DisplayErrorCode.Fail;
            for (int i = 0; i < this.PathArraySize; i++)
            {
                DISPLAYCONFIG_PATH_INFO p = GetPath(i);
                // Active paths are appended to whatever the item already holds.
                if ((p.flags & DISPLAYCONFIG_PATH_ACTIVE) != 0) item.Add(ConvPathToGeneric(p));
            }
            item.TopologyId = ConvTopologyToGeneric((uint)this.TopologyId);
            // CalcTopology is used only when the stored topology converts to Unknown.
            if (item.TopologyId == Topology.Unknown) item.TopologyId = CalcTopology(item);
            // Converters run after the topology is set, on the item as filled.
            this.myconConversion.Convert(this.realGPUType, ref item);
            return DisplayErrorCode.Success;
        }

        /// <summary>Every target of the adapter once, by its active path where it has one.</summary>
        protected override DisplayErrorCode CallGetAllDisplayPaths(ref DisplayItem item)
        {
            if (this.isSupported == false) return DisplayErrorCode.NotSupport;
            if (!QueryConfig(QDC_ALL_PATHS)) return DisplayErrorCode.Fail;
            Dictionary<string, int> targets = new Dictionary<string, int>();
            for (int i = 0; i < this.PathArraySize; i++)
            {
                DISPLAYCONFIG_PATH_INFO p = GetPath(i);
                // The key combines the adapter LUID and the target id, so each target appears once
                // even when QDC_ALL_PATHS lists it for several sources; for example "0:5:4".
                string key = p.targetInfo.adapterId.HighPart + ":" + p.targetInfo.adapterId.LowPart + ":" + p.targetInfo.id;
                int index;
                if (!targets.TryGetValue(key, out index))
                {
                    // Stores the item position of the first path seen for this target.
                    targets.Add(key, item.Count);
                    item.Add(ConvPathToGeneric(p));
                }
                else if ((p.flags & DISPLAYCONFIG_PATH_ACTIVE) != 0)
                {
                    // A later active path replaces the stored one; when several are active, the
                    // last one wins.
                    item.SetAt(index, ConvPathToGeneric(p));
                }
            }
            this.myconConversion.Convert(this.realGPUType, ref item);
            return DisplayErrorCode.Success;
        }

        /// <summary>
        /// The keys of the shown items that the adapter can show now: an item's paths are
        /// validated with SetDisplayConfig; an item without paths (the switch) depends on its
        /// being shown alone, and one without paths and generator on its topology.
        /// </summary>
        protected override DisplayErrorCode CallGetAvailableDisplays(QueryMultiPath queryMultiPath, ref List<string> keys)
        {
            if (this.isSupported == false) return DisplayErrorCode.NotSupport;
            DisplayItem item;
            // queryMultiPath is called with 0, 1, 2, … until it returns null.
            for (int i = 0; (item = queryMultiPath(i)) != null; i++)
            {
                if (!item.IsShown) continue;
                // A Swap12 item with no paths counts as available without a check, and an item
                // with no paths but a non-empty Generator never does. Every other shown item is
                // only validated with SDC_VALIDATE, so nothing is applied.
                bool available = (item.Count == 0 && item.TopologyId == Topology.Swap12)
                    || ((item.Count > 0 || item.Generator == null || item.Generator.Length == 0)
                        && ApplyItem(item, SDC_VALIDATE) == DisplayErrorCode.Success);
                if (available) keys.Add(item.Key);
            }
            return DisplayErrorCode.Success;
        }

        protected override DisplayErrorCode CallGetPreferredMode(DisplayPathInfo path, ref TargetModeInfo mode)
        {
            if (this.isSupported == false) return DisplayErrorCode.NotSupport;
            if (!QueryConfig(QDC_ALL_PATHS)) return DisplayErrorCode.Fail;
            for (int i = 0; i < this.PathArraySize; i++)
            {
                DISPLAYCONFIG_PATH_INFO p = GetPath(i);
                // Matches on target id and adapter name only; the source is ignored, and the first
                // matching path is used.
                if (p.targetInfo.id != path.TargetID || GetAdapterName(p.targetInfo.adapterId) != path.AdapterDevicePath) continue;
                DISPLAYCONFIG_TARGET_PREFERRED_MODE preferred = new DISPLAYCONFIG_TARGET_PREFERRED_MODE();
                preferred.header = Header(DEVICE_INFO_GET_TARGET_PREFERRED_MODE, typeof(DISPLAYCONFIG_TARGET_PREFERRED_MODE), p.targetInfo.adapterId, p.targetInfo.id);
                // A failed device info call returns Fail at once, without trying later paths for
                // the same target.
                if (!GetDeviceInfo(ref preferred)) return DisplayErrorCode.Fail;
                mode = ConvTargetModeToGeneric(preferred.targetMode);
                return DisplayErrorCode.Success;
            }
            // No path of the adapter has this target.
            return DisplayErrorCode.Fail;
        }

        #endregion
    }
}
