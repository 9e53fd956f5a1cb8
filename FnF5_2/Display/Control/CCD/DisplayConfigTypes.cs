/*
 * Declares managed copies of the Windows display configuration structures and enums, which Marshal
 * copies to and from the API's buffers. Field order, field types, explicit offsets and sizes must
 * match Windows' layouts exactly. The CCD class walks arrays with a stride of Marshal.SizeOf, so a
 * wrong size would shift every element after the first.
 */
using System;
using System.Runtime.InteropServices;

namespace Solvimex.Display.Control.CCD
{
    // The types of Windows' display configuration API (QueryDisplayConfig, SetDisplayConfig,
    // GetDisplayConfigBufferSizes, DisplayConfigGetDeviceInfo), with Windows' layouts.

    enum DISPLAYCONFIG_TOPOLOGY_ID : uint
    {
        INTERNAL = 0x1,
        CLONE = 0x2,
        EXTEND = 0x4,
        EXTERNAL = 0x8,
        /// <summary>
        /// Keeps the enum 32 bits wide. The CCD constructor also uses this value for a topology
        /// that has not been read yet.
        /// </summary>
        FORCE_UINT32 = 0xFFFFFFFF
    }

    enum DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY : uint
    {
        OTHER = 0xFFFFFFFF,
        HD15 = 0,
        SVIDEO = 1,
        COMPOSITE_VIDEO = 2,
        COMPONENT_VIDEO = 3,
        DVI = 4,
        HDMI = 5,
        LVDS = 6,
        D_JPN = 8,
        SDI = 9,
        DISPLAYPORT_EXTERNAL = 10,
        DISPLAYPORT_EMBEDDED = 11,
        UDI_EXTERNAL = 12,
        UDI_EMBEDDED = 13,
        SDTVDONGLE = 14,
        MIRACAST = 15,
        /// <summary>
        /// INTERNAL is the high bit and OTHER is all bits set; the other values run from 0 to 15
        /// with no 7.
        /// </summary>
        INTERNAL = 0x80000000
    }

    enum DISPLAYCONFIG_SCALING : uint
    {
        IDENTITY = 1,
        CENTERED = 2,
        STRETCHED = 3,
        ASPECTRATIOCENTEREDMAX = 4,
        CUSTOM = 5,
        /// <summary>
        /// ConvScalingToCCD sends any scaling it does not match to PREFERRED (128).
        /// </summary>
        PREFERRED = 128
    }

    enum DISPLAYCONFIG_SCANLINE_ORDERING : uint
    {
        UNSPECIFIED = 0,
        PROGRESSIVE = 1,
        INTERLACED_UPPER_FIELD_FIRST = 2,
        INTERLACED_LOWER_FIELD_FIRST = 3
    }

    enum DISPLAYCONFIG_ROTATION : uint
    {
        IDENTITY = 1,
        ROTATION90 = 2,
        ROTATION180 = 3,
        ROTATION270 = 4
    }

    [StructLayout(LayoutKind.Sequential)]
    struct LUID
    {
        public uint LowPart;
        /// <summary>
        /// HighPart is signed, as in Windows' LUID; CallGetAllDisplayPaths builds its target keys
        /// from both parts.
        /// </summary>
        public int HighPart;
    }

    [StructLayout(LayoutKind.Sequential)]
    struct DISPLAYCONFIG_RATIONAL
    {
        public uint Numerator;
        public uint Denominator;
    }

    [StructLayout(LayoutKind.Sequential)]
    struct DISPLAYCONFIG_2DREGION
    {
        public uint cx;
        public uint cy;
    }

    [StructLayout(LayoutKind.Sequential)]
    struct DISPLAYCONFIG_PATH_SOURCE_INFO
    {
        public LUID adapterId;
        public uint id;
        public uint modeInfoIdx;
        public uint statusFlags;
    }

    [StructLayout(LayoutKind.Sequential)]
    struct DISPLAYCONFIG_PATH_TARGET_INFO
    {
        public LUID adapterId;
        public uint id;
        public uint modeInfoIdx;
        public DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY outputTechnology;
        public DISPLAYCONFIG_ROTATION rotation;
        public DISPLAYCONFIG_SCALING scaling;
        public DISPLAYCONFIG_RATIONAL refreshRate;
        public DISPLAYCONFIG_SCANLINE_ORDERING scanLineOrdering;
        /// <summary>
        /// A 32-bit Windows BOOL; ConvPathToGeneric treats any nonzero value as available.
        /// </summary>
        public int targetAvailable;
        public uint statusFlags;
    }

    [StructLayout(LayoutKind.Sequential)]
    struct DISPLAYCONFIG_PATH_INFO
    {
        public DISPLAYCONFIG_PATH_SOURCE_INFO sourceInfo;
        public DISPLAYCONFIG_PATH_TARGET_INFO targetInfo;
        /// <summary>
        /// With 20 bytes of source info, 48 of target info and 4 of flags, PathSize comes to 72.
        /// </summary>
        public uint flags;
    }

    [StructLayout(LayoutKind.Sequential)]
    struct DISPLAYCONFIG_VIDEO_SIGNAL_INFO
    {
        /// <summary>
        /// The 64-bit pixelRate gives this struct 8-byte alignment. Its 48 bytes are 8 for
        /// pixelRate, 8 for each of the four pairs, and 4 each for the last two fields.
        /// </summary>
        public ulong pixelRate;
        public DISPLAYCONFIG_RATIONAL hSyncFreq;
        public DISPLAYCONFIG_RATIONAL vSyncFreq;
        public DISPLAYCONFIG_2DREGION activeSize;
        public DISPLAYCONFIG_2DREGION totalSize;
        public uint videoStandard;
        public DISPLAYCONFIG_SCANLINE_ORDERING scanLineOrdering;
    }

    [StructLayout(LayoutKind.Sequential)]
    struct DISPLAYCONFIG_SOURCE_MODE
    {
        public uint width;
        public uint height;
        public uint pixelFormat;
        public int x;
        public int y;
    }

    /// <summary>infoType 1 is a source mode, 2 a target mode.</summary>
    [StructLayout(LayoutKind.Explicit, Size = 64)]
    struct DISPLAYCONFIG_MODE_INFO
    {
        /// <summary>
        /// The header takes 16 bytes (4 for infoType, 4 for id, 8 for the LUID); with the 48-byte
        /// union that makes the fixed Size of 64.
        /// </summary>
        [FieldOffset(0)] public uint infoType;
        [FieldOffset(4)] public uint id;
        [FieldOffset(8)] public LUID adapterId;
        [FieldOffset(16)] public DISPLAYCONFIG_VIDEO_SIGNAL_INFO targetMode;
        /// <summary>
        /// targetMode and sourceMode overlap at offset 16 as a union. Only the one named by
        /// infoType holds meaningful data, which is why GetMode checks infoType before callers read
        /// either.
        /// </summary>
        [FieldOffset(16)] public DISPLAYCONFIG_SOURCE_MODE sourceMode;
    }

    [StructLayout(LayoutKind.Sequential)]
    struct DISPLAYCONFIG_DEVICE_INFO_HEADER
    {
        public uint type;
        /// <summary>
        /// Must be the whole packet's marshalled size, not the header's; Header fills it with
        /// Marshal.SizeOf of the packet type.
        /// </summary>
        public uint size;
        public LUID adapterId;
        public uint id;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    struct DISPLAYCONFIG_TARGET_DEVICE_NAME
    {
        public DISPLAYCONFIG_DEVICE_INFO_HEADER header;
        public uint flags;
        public DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY outputTechnology;
        public ushort edidManufactureId;
        public ushort edidProductCodeId;
        public uint connectorInstance;
        /// <summary>
        /// With the Unicode charset, ByValTStr embeds fixed buffers of 64 and 128 UTF-16
        /// characters; a longer name does not fit, and the returned string stops at the first null.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string monitorFriendlyDeviceName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string monitorDevicePath;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    struct DISPLAYCONFIG_ADAPTER_NAME
    {
        public DISPLAYCONFIG_DEVICE_INFO_HEADER header;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string adapterDevicePath;
    }

    [StructLayout(LayoutKind.Explicit, Size = 80)]
    struct DISPLAYCONFIG_TARGET_PREFERRED_MODE
    {
        /// <summary>
        /// The header is 20 bytes (4+4+8+4), so width sits at 20 and height at 24. Bytes 28 to 31
        /// are padding that puts the 8-byte pixelRate of targetMode at 32, and 32+48 gives the
        /// fixed Size of 80.
        /// </summary>
        [FieldOffset(0)] public DISPLAYCONFIG_DEVICE_INFO_HEADER header;
        [FieldOffset(20)] public uint width;
        [FieldOffset(24)] public uint height;
        [FieldOffset(32)] public DISPLAYCONFIG_VIDEO_SIGNAL_INFO targetMode;
    }
}
