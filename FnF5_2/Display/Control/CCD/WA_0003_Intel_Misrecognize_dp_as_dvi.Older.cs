/*
 * Holds only targeting data for workaround index 3: Intel GPUs on Win7, with no conversion method.
 */
using System;
using Solvimex.Display.Type;
using Solvimex.Display.WorkAround;

namespace Solvimex.Display.Control.CCD
{
    internal class WA_0003_Intel_Misrecognize_dp_as_dvi : WorkAroundFramework
    {

        static GPUType targetGPU = GPUType.Intel;
        static OSType targetOS = OSType.Win7;
        const UInt32 indexwa = 3;


    }
}
