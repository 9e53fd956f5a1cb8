/*
 * Opens the BIOS interface device once, in the constructor, and keeps the handle for the object's
 * whole life. CallBIOS sends a register block through DeviceIoControl and uses the same buffer for
 * input and output, so the device's answer overwrites the caller's registers in place.
 * IsSupportHCI guards every call, and CloseDevice resets the handle so later calls fail instead of
 * using a closed handle.
 */
using System;
using System.Runtime.InteropServices;

namespace Solvimex.BIOS
{
    /// <summary>The BIOS interface device: opened with CreateFileW, called with DeviceIoControl.</summary>
    internal partial class TVald
    {
        private const string DeviceName = @"\\.\TVALD";
        private const uint IOCTL_GHCI = 0x00222004;
        private const uint GENERIC_READ_WRITE = 0xC0000000;
        private const uint OPEN_EXISTING = 3;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern unsafe void* CreateFileW(string name, uint access, uint share, IntPtr security, uint disposition, uint flags, IntPtr template);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern unsafe int DeviceIoControl(void* device, uint code, void* inBuffer, uint inSize, void* outBuffer, uint outSize, out uint returned, IntPtr overlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern unsafe int CloseHandle(void* handle);

        public unsafe TVald()
        {
            // Share mode 0 asks for exclusive access. If the open fails, CreateFileW returns the
            // invalid-handle value (-1) and does not throw, so IsSupportHCI reports no device.
            Handle = CreateFileW(DeviceName, GENERIC_READ_WRITE, 0, IntPtr.Zero, OPEN_EXISTING, 0, IntPtr.Zero);
        }

        ~TVald()
        {
            Dispose(false);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool IsSupportHCI()
        {
            // Two checks are needed: -1 is the failure value from CreateFileW, and null covers a
            // handle that was never set.
            return Handle != null && Handle != (void*)-1;
        }

        /// <summary>Hands the registers to the device; false when there is no device or the call fails.</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool CallBIOS(GHCI_INTERFACE* reg)
        {
            if (!IsSupportHCI()) return false;
            uint returned;
            uint size = (uint)sizeof(GHCI_INTERFACE);
            // reg is both the input and the output buffer, with the same size, so the device's
            // reply lands in the caller's struct. Only the nonzero result is checked, not the byte
            // count returned.
            return DeviceIoControl(Handle, IOCTL_GHCI, reg, size, reg, size, out returned, IntPtr.Zero) != 0;
        }

        /// <summary>Closes the device handle.</summary>
        private unsafe void CloseDevice()
        {
            if (IsSupportHCI())
            {
                CloseHandle(Handle);
            }
            // The handle is reset even when nothing was closed, so a second call finds
            // IsSupportHCI false and does not close it again.
            Handle = (void*)-1;
        }
    }
}
