using System;
using System.Runtime.InteropServices;
using System.Text;
using Solvimex.Display.DataType;

namespace Solvimex.Display.Control
{
    abstract partial class DisplayDevice
    {
        /// <summary>
        /// Runs before a new layout is applied, for the HDMI-CEC devices of the layout. None of
        /// the backends here drives CEC, so nothing is sent.
        /// </summary>
        protected virtual void CEC_Proc(DisplayItem item)
        {
        }

        /// <summary>
        /// Reads the monitor identity of an EDID base block: manufacturer and product code, and
        /// the name from the monitor name descriptor (tag 0xFC). False when the block is not an
        /// EDID block; tdn is then left untouched.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool ParseEDID(byte[] edid, ref TargetDeviceName tdn)
        {
            TargetModeInfo header = null;
            if (!GetPreferedModeFromEDID(edid, ref header)) return false;
            if (tdn == null) tdn = new TargetDeviceName();
            tdn.EdidManufactureId = (uint)(edid[8] << 8 | edid[9]);
            tdn.EdidProductCodeId = (uint)(edid[11] << 8 | edid[10]);
            for (int pos = 54; pos <= 108; pos += 18)
            {
                if (edid[pos] == 0 && edid[pos + 1] == 0 && edid[pos + 3] == 0xFC)
                {
                    StringBuilder name = new StringBuilder();
                    for (int i = pos + 5; i < pos + 18 && edid[i] != 0x0A; i++) name.Append((char)edid[i]);
                    tdn.MonitorFriendlyDeviceName = name.ToString().TrimEnd();
                }
            }
            return true;
        }

        /// <summary>
        /// Hands the layout to the backends after this one: a backend with no way of its own to
        /// apply it ends here. NotSupport when this is the last of the chain.
        /// </summary>
        protected DisplayErrorCode SetCurrentDisplay(DisplayItem item, ref DisplayProcFlag flag)
        {
            if (nextInstance == null) return DisplayErrorCode.NotSupport;
            return nextInstance.ChainSetCurrentDisplay(item, ref flag);
        }

        /// <summary>Applies the layout with the source resolutions it holds.</summary>
        protected DisplayErrorCode SetDisplayAll(DisplayItem item, ref DisplayProcFlag flag)
        {
            return SetCurrentDisplay(item, ref flag);
        }

        /// <summary>Applies the layout only: the source resolutions are left to the device.</summary>
        protected DisplayErrorCode SetDisplayDeviceOnly(DisplayItem item, ref DisplayProcFlag flag)
        {
            DisplayItem layout = new DisplayItem(item);
            layout.IsSourceResolution = false;
            return SetCurrentDisplay(layout, ref flag);
        }
    }

    /// <summary>Loading of the display libraries.</summary>
    internal static class NativeMethods
    {
        [DllImport("kernel32.dll", EntryPoint = "LoadLibraryW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr LoadLibraryW(string name);

        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr GetProcAddress(IntPtr module, string name);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int FreeLibrary(IntPtr module);

        /// <summary>The module handle, or IntPtr.Zero where the library (or the loader) is not there.</summary>
        public static IntPtr LoadLibrary(string name)
        {
            try
            {
                return LoadLibraryW(name);
            }
            catch (DllNotFoundException)
            {
                return IntPtr.Zero;
            }
        }
    }
}
