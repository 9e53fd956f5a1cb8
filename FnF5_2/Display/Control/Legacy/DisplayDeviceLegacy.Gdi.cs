/*
 * Legacy backend half that works through the GDI display settings of user32.dll. The constructor
 * resolves three exports and wraps them in delegates; when any export is missing it releases the
 * library and leaves every delegate null, so the delegate-using methods test isSupported first.
 * Reading walks the devices attached to the desktop and builds one path per device from its
 * current mode. Writing stages each path's mode in the registry without applying it, then commits
 * all of them with one final call. Changing the primary resolution applies a single mode to the
 * primary device at once.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Solvimex.Display.Control.Legacy
{
    using Solvimex.Display.DataType;

    /// <summary>
    /// The GDI display settings half: EnumDisplayDevicesW, EnumDisplaySettingsW and
    /// ChangeDisplaySettingsExW of user32.dll. Source n is the display device \\.\DISPLAYn+1.
    /// </summary>
    internal partial class DisplayDeviceLegacy
    {
        /// <summary>
        /// StateFlags bits, tested by AttachedDevices and CallSetPrimaryResolution.
        /// </summary>
        private const uint DISPLAY_DEVICE_ATTACHED_TO_DESKTOP = 0x1;
        private const uint DISPLAY_DEVICE_PRIMARY_DEVICE = 0x4;
        /// <summary>
        /// Passed as the mode number so that EnumDisplaySettingsW returns the mode in use instead
        /// of an entry from the mode list.
        /// </summary>
        private const uint ENUM_CURRENT_SETTINGS = 0xFFFFFFFF;
        /// <summary>
        /// dmFields bits that tell ChangeDisplaySettingsExW which DEVMODE members to read. Bits per
        /// pixel is never flagged, so the colour depth stays unchanged.
        /// </summary>
        private const uint DM_POSITION = 0x20;
        private const uint DM_PELSWIDTH = 0x80000;
        private const uint DM_PELSHEIGHT = 0x100000;
        private const uint DM_DISPLAYFREQUENCY = 0x400000;
        /// <summary>
        /// Used together in CallSetCurrentDisplay: the mode is written to the registry but not
        /// applied until the final call with a null device.
        /// </summary>
        private const uint CDS_UPDATEREGISTRY = 0x1;
        private const uint CDS_NORESET = 0x10000000;
        private const int DISP_CHANGE_SUCCESSFUL = 0;

        /// <summary>
        /// Must match the Win32 DISPLAY_DEVICEW layout field for field. cb is set to the marshalled
        /// size before enumeration.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DISPLAY_DEVICE
        {
            public uint cb;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string DeviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string DeviceString;
            public uint StateFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string DeviceID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string DeviceKey;
        }

        /// <summary>
        /// Must match the display form of the Win32 DEVMODEW in field order and size. NewDevMode
        /// fills in dmSize.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DEVMODE
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string dmDeviceName;
            public ushort dmSpecVersion;
            public ushort dmDriverVersion;
            public ushort dmSize;
            public ushort dmDriverExtra;
            public uint dmFields;
            public int dmPositionX;
            public int dmPositionY;
            public uint dmDisplayOrientation;
            public uint dmDisplayFixedOutput;
            public short dmColor;
            public short dmDuplex;
            public short dmYResolution;
            public short dmTTOption;
            public short dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string dmFormName;
            public ushort dmLogPixels;
            public uint dmBitsPerPel;
            public uint dmPelsWidth;
            public uint dmPelsHeight;
            public uint dmDisplayFlags;
            public uint dmDisplayFrequency;
            public uint dmICMMethod;
            public uint dmICMIntent;
            public uint dmMediaType;
            public uint dmDitherType;
            public uint dmReserved1;
            public uint dmReserved2;
            public uint dmPanningWidth;
            public uint dmPanningHeight;
        }

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        private delegate int EnumDisplayDevicesFunc(string device, uint index, ref DISPLAY_DEVICE displayDevice, uint flags);
        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        private delegate int EnumDisplaySettingsFunc(string device, uint mode, ref DEVMODE devMode);
        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        private delegate int ChangeDisplaySettingsExFunc(string device, ref DEVMODE devMode, IntPtr hwnd, uint flags, IntPtr param);
        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        private delegate int ApplyDisplaySettingsFunc(string device, IntPtr devMode, IntPtr hwnd, uint flags, IntPtr param);

        /// <summary>
        /// These four delegates stay null when the backend is unsupported.
        /// </summary>
        private EnumDisplayDevicesFunc EnumDisplayDevices;
        private EnumDisplaySettingsFunc EnumDisplaySettings;
        private ChangeDisplaySettingsExFunc ChangeDisplaySettingsEx;
        private ApplyDisplaySettingsFunc ApplyDisplaySettings;

        public unsafe DisplayDeviceLegacy()
        {
            gpuType = GPUType.Legacy;
            IntPtr lib = NativeMethods.LoadLibrary("user32.dll");
            // The user32 handle is kept as a pointer in hGDIApi even when it is zero.
            hGDIApi = (IntPtr*)lib.ToPointer();
            IntPtr devices = IntPtr.Zero, settings = IntPtr.Zero, change = IntPtr.Zero;
            if (lib != IntPtr.Zero)
            {
                devices = NativeMethods.GetProcAddress(lib, "EnumDisplayDevicesW");
                settings = NativeMethods.GetProcAddress(lib, "EnumDisplaySettingsW");
                change = NativeMethods.GetProcAddress(lib, "ChangeDisplaySettingsExW");
            }
            // Supported only when all three exports resolve. A failed load leaves all three at
            // IntPtr.Zero.
            isSupported = devices != IntPtr.Zero && settings != IntPtr.Zero && change != IntPtr.Zero;
            if (!isSupported)
            {
                ReleaseUnmanagedResources();
                return;
            }
            EnumDisplayDevices = (EnumDisplayDevicesFunc)Marshal.GetDelegateForFunctionPointer(devices, typeof(EnumDisplayDevicesFunc));
            EnumDisplaySettings = (EnumDisplaySettingsFunc)Marshal.GetDelegateForFunctionPointer(settings, typeof(EnumDisplaySettingsFunc));
            ChangeDisplaySettingsEx = (ChangeDisplaySettingsExFunc)Marshal.GetDelegateForFunctionPointer(change, typeof(ChangeDisplaySettingsExFunc));
            // One function pointer wrapped twice: once for per-device calls with a DEVMODE, once
            // for the commit call with a null DEVMODE.
            ApplyDisplaySettings = (ApplyDisplaySettingsFunc)Marshal.GetDelegateForFunctionPointer(change, typeof(ApplyDisplaySettingsFunc));
        }

        private static DEVMODE NewDevMode()
        {
            DEVMODE dm = new DEVMODE();
            // The API reads dmSize to know how large the structure is. dmDriverExtra stays 0, so
            // no driver data follows it.
            dm.dmSize = (ushort)Marshal.SizeOf(typeof(DEVMODE));
            return dm;
        }

        /// <summary>The display devices attached to the desktop, by index.</summary>
        private List<DISPLAY_DEVICE> AttachedDevices()
        {
            List<DISPLAY_DEVICE> list = new List<DISPLAY_DEVICE>();
            DISPLAY_DEVICE dd = new DISPLAY_DEVICE();
            dd.cb = (uint)Marshal.SizeOf(typeof(DISPLAY_DEVICE));
            // Enumeration stops at the first index for which the call returns 0. The same dd is
            // reused, and list.Add stores a copy of the struct. Devices not attached to the
            // desktop are skipped, so list positions need not match enumeration indices.
            for (uint i = 0; EnumDisplayDevices(null, i, ref dd, 0) != 0; i++)
            {
                if ((dd.StateFlags & DISPLAY_DEVICE_ATTACHED_TO_DESKTOP) != 0) list.Add(dd);
            }
            return list;
        }

        private static string SourceDeviceName(uint sourceId)
        {
            // Source 0 gives \\.\DISPLAY1 and source 2 gives \\.\DISPLAY3.
            return @"\\.\DISPLAY" + (sourceId + 1);
        }

        /// <summary>The attached devices with their current settings.</summary>
        protected override DisplayErrorCode CallGetCurrentDisplay(ref DisplayItem item, ref DisplayProcFlag flag)
        {
            if (!isSupported) return DisplayErrorCode.NotSupport;
            foreach (DISPLAY_DEVICE dd in AttachedDevices())
            {
                DEVMODE dm = NewDevMode();
                // One device whose settings cannot be read aborts the whole query with Fail. Paths
                // already added stay in item.
                if (EnumDisplaySettings(dd.DeviceName, ENUM_CURRENT_SETTINGS, ref dm) == 0) return DisplayErrorCode.Fail;
                DisplayPathInfo info = new DisplayPathInfo();
                // Inverts SourceDeviceName: the prefix \\.\DISPLAY is 11 characters, so
                // \\.\DISPLAY3 yields "3" and source 2. A name not of that form makes uint.Parse
                // throw.
                uint source = uint.Parse(dd.DeviceName.Substring(SourceDeviceName(0).Length - 1)) - 1;
                info.SourceID = source;
                // GDI has no separate target number, so the source number is reused as the target.
                info.TargetID = source;
                info.IsTargetAvailable = true;
                info.AdapterDevicePath = dd.DeviceName;
                info.OutputConnector = OutputTechnology.Unknown;
                // The refresh rate is stored as whole hertz over 1.
                info.RefreshRate = new Rational(dm.dmDisplayFrequency, 1);
                info.SourceMode = new SourceModeInfo(dm.dmPelsWidth, dm.dmPelsHeight, BitsToFormat(dm.dmBitsPerPel), new PointL(dm.dmPositionX, dm.dmPositionY));
                item.Add(info);
            }
            // The topology is computed from all the paths gathered above.
            item.TopologyId = CalcTopology(item);
            return DisplayErrorCode.Success;
        }

        /// <summary>
        /// Any depth not listed, such as 15 or 4, maps to Unknown.
        /// </summary>
        private static ColorFormat BitsToFormat(uint bits)
        {
            switch (bits)
            {
                case 8: return ColorFormat._8bpp;
                case 16: return ColorFormat._16bpp;
                case 24: return ColorFormat._24bpp;
                case 32: return ColorFormat._32bpp;
                default: return ColorFormat.Unknown;
            }
        }

        /// <summary>
        /// Sets the source resolutions and positions of the item's paths, then applies them
        /// together. The legacy settings cannot change the layout itself: an item without source
        /// resolutions is not for it.
        /// </summary>
        protected internal override DisplayErrorCode CallSetCurrentDisplay(DisplayItem item, ref DisplayProcFlag flag)
        {
            // An empty item, or one without source resolutions, gets NotSupport rather than Fail,
            // because this backend can only set modes.
            if (!isSupported || !item.IsSourceResolution || item.Count == 0) return DisplayErrorCode.NotSupport;
            foreach (DisplayPathInfo path in item)
            {
                // The first path that fails returns Fail at once. Modes of earlier paths remain
                // written to the registry but are not applied.
                if (SetMode(SourceDeviceName(path.SourceID), path, CDS_UPDATEREGISTRY | CDS_NORESET) != DISP_CHANGE_SUCCESSFUL)
                {
                    return DisplayErrorCode.Fail;
                }
            }
            // A null device with a null DEVMODE applies the registry settings staged above for all
            // devices in one step.
            return (ApplyDisplaySettings(null, IntPtr.Zero, IntPtr.Zero, 0, IntPtr.Zero) == DISP_CHANGE_SUCCESSFUL) ? DisplayErrorCode.Success : DisplayErrorCode.Fail;
        }

        private int SetMode(string device, DisplayPathInfo path, uint flags)
        {
            DEVMODE dm = NewDevMode();
            dm.dmDeviceName = device;
            dm.dmFields = DM_PELSWIDTH | DM_PELSHEIGHT | DM_POSITION;
            dm.dmPelsWidth = path.SourceMode.Width;
            dm.dmPelsHeight = path.SourceMode.Height;
            dm.dmPositionX = path.SourceMode.Position.X;
            dm.dmPositionY = path.SourceMode.Position.Y;
            // A zero denominator means no rate was given, so the frequency field is left unflagged
            // and the current rate stays.
            if (path.RefreshRate.Denominator != 0)
            {
                dm.dmFields |= DM_DISPLAYFREQUENCY;
                dm.dmDisplayFrequency = path.RefreshRate.RefreshRateRounded;
            }
            // Returns the raw DISP_CHANGE code, which callers compare with DISP_CHANGE_SUCCESSFUL.
            return ChangeDisplaySettingsEx(device, ref dm, IntPtr.Zero, flags, IntPtr.Zero);
        }

        /// <summary>Gives the primary display the size (and refresh rate) of the item's first path.</summary>
        protected override DisplayErrorCode CallSetPrimaryResolution(DisplayItem item)
        {
            if (!isSupported || item.Count == 0) return DisplayErrorCode.NotSupport;
            foreach (DISPLAY_DEVICE dd in AttachedDevices())
            {
                if ((dd.StateFlags & DISPLAY_DEVICE_PRIMARY_DEVICE) == 0) continue;
                // The first path is cloned and moved to 0,0, the desktop origin where the primary
                // display sits.
                DisplayPathInfo path = item[0].Clone();
                path.SourceMode.Position = new PointL(0, 0);
                // Without CDS_NORESET the change applies immediately. Only the first device
                // flagged primary is changed.
                return (SetMode(dd.DeviceName, path, CDS_UPDATEREGISTRY) == DISP_CHANGE_SUCCESSFUL) ? DisplayErrorCode.Success : DisplayErrorCode.Fail;
            }
            // Reached when no attached device carries the primary flag.
            return DisplayErrorCode.Fail;
        }

        /// <summary>Gamma ramps are not among the legacy display settings.</summary>
        protected override DisplayErrorCode CallSetGammaRamp(DisplayPathInfo path)
        {
            return DisplayErrorCode.NotSupport;
        }
    }
}
