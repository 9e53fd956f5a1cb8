using System;

namespace Solvimex.Display
{
    /// <summary>
    /// Connector of a display path. The values follow the display configuration API's output
    /// technologies; the aliases are the other names the callers use for the same connector.
    /// </summary>
    public enum OutputTechnology
    {
        Invalid = -214748364,
        Unknown = -2,
        OTHER = -1,
        HD15 = 0,
        SVIDEO = 1,
        COMPOSITE_VIDEO = 2,
        COMPOSITE = COMPOSITE_VIDEO,
        COMPONENT_VIDEO = 3,
        COMPONENT_TV = COMPONENT_VIDEO,
        DVI = 4,
        HDMI = 5,
        LVDS = 6,
        D_JPN = 8,
        SDI = 9,
        DISPLAYPORT_EXTERNAL = 10,
        DisplayPort = DISPLAYPORT_EXTERNAL,
        DISPLAYPORT_EMBEDDED = 11,
        UDI_EXTERNAL = 12,
        UDI_EMBEDDED = 13,
        SDTVDONGLE = 14,
        MIRACAST = 15,
        Miracast = MIRACAST,
        INTERNAL = int.MinValue
    }

    /// <summary>Layout of the displays; stored as int.</summary>
    public enum Topology
    {
        Unknown = 0,
        NoChange,
        Single,
        External,
        Single_External,
        Clone,
        Extend,
        Swap12,
        Twin,
        Zoom,
        Configuration,
        AddFavorite,
        ImgSync_CloneScale,
        ImgSync_CloneNoScale
    }

    public enum TransactionMode
    {
        None = 0,
        Start,
        Stop,
        Modified
    }

    [Flags]
    public enum DisplaySaveFlag
    {
        SaveResolution = 1,
        IdentifyMonitor = 2,
        AddToFavorite = 4
    }

    public enum DisplayErrorCode
    {
        Success = 0,
        OK = Success,
        Fail,
        NotSupport,
        RequireNext
    }

    [Flags]
    public enum GPUType : ushort
    {
        NONE = 0,
        Unknown = 0x0001,
        Generic = 0x0002,
        Intel = 0x0004,
        nVIDIA = 0x0008,
        nVIDIALegacy = 0x0010,
        AMD = 0x0020,
        Legacy = 0x0040
    }

    [Flags]
    public enum DisplayProcFlag
    {
        None = 0,
        ModeOnly = 1
    }

    public enum PowerState
    {
        None = 0
    }

    [Flags]
    public enum PowerControlFunction
    {
        None = 0,
        MonitorPower = 1
    }

    /// <summary>Gives the display item of the index-th multi-path combination, or null past the last.</summary>
    public delegate Solvimex.Display.DataType.DisplayItem QueryMultiPath(int index);
}
