/*
 * Holds a display-output code enum and two static command codes; the static constructor assigns
 * them before any static member is first used.
 */
namespace Solvimex.BIOS
{
    internal class CXType
    {
        static CXType()
        {
           SetDisplayModeStatus = 0;
            GetDisplayDeviceMode = 3;
        }

        public enum DisplayPowerState
        {
            LCD = 0x01,
            HDMI = 0x03,
            RGB = 0x02,
            DP = 0x04,
            GPU = 0x00
        };
        public static uint GetDisplayDeviceMode;
        public static uint SetDisplayModeStatus;
    }
}
