/*
 * Holds only targeting data for workaround index 1: Intel GPUs on Win7, with no conversion method.
 */
using System;
using Solvimex.Display.DataType;
using Solvimex.Display.WorkAround;

namespace Solvimex.Display.Control.CCD
{
    internal class WA_0001_Misrecognize_dvi_as_hdmi : WorkAroundFramework
    {

        static GPUType targetGPU = GPUType.Intel;
        static OSType targetOS = OSType.Win7;
        const UInt32 indexwa = 1;


    }
}
