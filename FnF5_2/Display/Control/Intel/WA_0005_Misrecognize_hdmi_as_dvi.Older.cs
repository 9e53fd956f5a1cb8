/*
 * Holds only targeting data for workaround index 5: Intel GPUs on Win7, Vista or XP combined, with
 * no conversion method.
 */
using System;
using Solvimex.Display.Type;
using Solvimex.Display.WorkAround;

namespace Solvimex.Display.Control.Intel
{
    internal class WA_0005_Misrecognize_hdmi_as_dvi : WorkAroundFramework
    {
        static GPUType targetGPU = GPUType.Intel;
        static OSType targetOS = OSType.Win7 | OSType.Vista | OSType.XP;
        const UInt32 indexwa = 5;


    }
}
