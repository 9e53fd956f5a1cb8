using System.Runtime.InteropServices;

namespace Solvimex.BIOS
{
    /// <summary>Register block handed to the BIOS interface device and back.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct GHCI_INTERFACE
    {
        public uint EAX;
        public uint EBX;
        public uint ECX;
        public uint EDX;
        public uint ESI;
        public uint EDI;
    }

    /// <summary>EC config 0x26.</summary>
    public enum DockerStatus : byte
    {
        DOCKKING = 1
    }

    public enum ECConfigType : uint
    {
        EC1_1 = 1
    }

    /// <summary>Port type nibble of the digital display port words.</summary>
    public enum DigitalDisplayPortType : uint
    {
        DisplayPort = 1,
        HDMI = 2,
        DVI = 3,
        DP_RGB = 4
    }
}
