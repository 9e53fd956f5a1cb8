/*
 * Enumerations used by the display types. The first four number their members upward from zero, so
 * a field left at its default holds the first member. HotKey is a flags set in which each member
 * is a single bit, combined with bitwise OR.
 */
using System;

namespace Solvimex.Display.DataType
{
    public enum Rotation
    {
        Idintify = 0,
        Rotate0,
        Rotate90,
        Rotate180,
        Rotate270
    }

    public enum ScalingType
    {
        Unknown = 0,
        Identity,
        Centered,
        Stretched,
        AspectRatioCenterdMax,
        Custom,
        Preferred
    }

    public enum ScanlineOrdering
    {
        Unknown = 0,
        Progressive,
        Interlaced_UpperFieldFirst,
        Interlaced_LowerFieldFirst
    }

    public enum ColorFormat
    {
        Unknown = 0,
        _8bpp,
        _16bpp,
        _24bpp,
        _32bpp
    }

    /// <summary>Hotkey bits of the BIOS display hotkey flag.</summary>
    [Flags]
    public enum HotKey : uint
    {
        /// <summary>
        /// Members start at bit 3, and bits 0 to 2 have no name here.
        /// </summary>
        DVIMode = 8,
        HDMIxDPChange = 16,
        DVIxDpChange = 32,
        DPxHDMIChange = 64,
        DPxDVIChange = 128
    }
}
