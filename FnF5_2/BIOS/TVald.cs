/*
 * Partial disposable class owning an unmanaged handle. The public Dispose calls Dispose(true),
 * which closes the device and sets the handle to -1, then suppresses finalization.
 */
using System;
using System.Runtime.InteropServices;

namespace Solvimex.BIOS
{
    internal partial class TVald : IDisposable
    {
        private unsafe void* Handle;
        /*
         * Function for Checking AX
         * @param AX
         * @return bool
         */
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool CheckAXStatus(uint ax)
        {
            // Masks bits 8 to 15 of AX: 0x0034 passes, 0x0134 fails.
            if ((ax & 0xff00) == 0x00)
            {
                return true;
            }
            return false;
        }

        private unsafe void Destroy()
        {
            
            CloseDevice();
            
            // Handle becomes -1 only after CloseDevice has run.
            Handle = (void*)-1;
        }

        /*
         * Function for Disposing
         * @param bool
         * @return none
         */
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
         
            if (disposing)
            {
               Destroy();
            }
            else
            {
                // With disposing false only the device is closed; the handle field keeps its
                // value.
                CloseDevice();
            }
        }

        /*
         * Function for Clean-up operations
         * @param none
         * @return none
         */
        public void Dispose()
        {
             Dispose(true);
             GC.SuppressFinalize(this);          
        }

    }
}
