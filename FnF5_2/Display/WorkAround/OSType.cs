/*
 * Names the Windows versions the workarounds tell apart, and maps the running system onto one of
 * them from its major and minor version.
 */
using System;

namespace Solvimex.Display.WorkAround
{
    /// <summary>
    /// As flags, several versions can be combined in one value.
    /// </summary>
    [Flags]
    public enum OSType
    {
        Undefine = 0,
        XP = 0x1,
        Vista = 0x2,
        Win7 = 0x4
    }

    abstract partial class WorkAroundFramework
    {
        /// <summary>The running Windows version; Undefine on any other platform.</summary>
        public static OSType GetNowOS()
        {
            OperatingSystem os = Environment.OSVersion;
            if (os.Platform != PlatformID.Win32NT) return OSType.Undefine;
            if (os.Version.Major < 6) return OSType.XP;
            if (os.Version.Major == 6 && os.Version.Minor == 0) return OSType.Vista;
            // Any NT version from 6.1 up, 10.0 included, reports Win7.
            return OSType.Win7;
        }
    }
}
