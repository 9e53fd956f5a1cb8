/*
 * Supplies static helpers for deciding whether a display workaround applies. IsTarget matches the
 * current OS and GPU flags against a workaround's targets. It then checks that no per-user
 * registry value has disabled that workaround for this OS and GPU combination. IsFlagged tests bit
 * masks, and IsSolvimexManufacture reports whether a specific ACPI device key exists under HKLM.
 */
using System;
using Microsoft.Win32;

namespace Solvimex.Display.WorkAround
{
    abstract partial class WorkAroundFramework
    {
        private const string Reg_ACPI_Inhouse = @"SYSTEM\CurrentControlSet\Enum\ACPI\TOS6208";

        #region private function...

        /// <summary>
        /// Packs the OS flags into the upper 16 bits and the GPU flags into the lower 16. For
        /// example, OS 0x2 and GPU 0x4 give 0x00020004.
        /// </summary>
        private static uint generateRegKey(OSType nowOS, GPUType nowGPU)
        {
            uint ret;

            ret = ((uint)nowOS << 16) | (uint)nowGPU;

            return ret;
        }

        /// <summary>
        /// A workaround is allowed unless a value exists whose name is the two numbers as 8-digit
        /// hex, such as "00020004:00000005". The value's data is ignored, and a missing key also
        /// means allowed.
        /// </summary>
        private static bool isWorkaroundAllowByReg(uint regKeyEnv, uint indexwa)
        {
            string regkey = null;
            RegistryKey user = null;
            bool ret = false;

            user = Registry.CurrentUser.OpenSubKey(Signature.DisplayConfigWorkaroundKey);
            ret = true;

            if (user != null)
            {
                regkey = string.Format("{0:X8}:{1:X8}", regKeyEnv, indexwa);

                if (user.GetValue(regkey) != null)
                {
                    ret = false;
                }
                user.Close();
            }

            return ret;
        }

        #endregion

        #region protected function...

        /// <summary>
        /// The current OS must have all its bits inside targetOS. Some GPU flag other than NONE
        /// must then be set in both targetGPU and nowGPU. The registry key is built from the whole
        /// nowGPU, not the single curgpu, so the same veto applies on every pass of the loop.
        /// </summary>
        protected static bool IsTarget(OSType targetOS, GPUType targetGPU, uint indexwa, GPUType nowGPU)
        {
            OSType currentOS;
            bool ret = false;

            currentOS = GetNowOS();

            if ((targetOS & currentOS) == currentOS)
            {
                foreach (GPUType curgpu in Enum.GetValues(typeof(GPUType)))
                {
                    if (curgpu == GPUType.NONE)
                    {
                        continue;
                    }

                    if (((targetGPU & curgpu) == curgpu)
                        && ((nowGPU & curgpu) == curgpu)
                        && isWorkaroundAllowByReg(generateRegKey(currentOS, nowGPU), indexwa))
                    {
                        ret = true;
                        break;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// True only when every bit of flag2 is set in flag1, so a flag2 of 0 is always true.
        /// </summary>
        protected static bool IsFlagged(uint flag1, uint flag2)
        {
            bool ret;

            if ((flag1 & flag2) == flag2)
            {
                ret = true;
            }
            else
            {
                ret = false;
            }

            return ret;
        }

        #endregion

        public static bool IsSolvimexManufacture()
        {
            RegistryKey acpi = null;
            bool ret = false;

            // Any exception while opening the key, such as a permission error, leaves the result
            // false.
            try
            {
                acpi = Registry.LocalMachine.OpenSubKey(Reg_ACPI_Inhouse);
                if (acpi != null)
                {
                    ret = true;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (acpi != null)
                {
                    acpi.Close();
                }
            }

            return ret;
        }
    }
}
