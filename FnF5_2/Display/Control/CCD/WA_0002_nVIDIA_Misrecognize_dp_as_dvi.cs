/*
 * Holds only targeting data for workaround index 2: nVIDIA GPUs on Win7, with no conversion
 * method.
 */
using System;
using Solvimex.Display.DataType;
using Solvimex.Display.WorkAround;

namespace Solvimex.Display.Control.CCD
{
    internal class WA_0002_nVIDIA_Misrecognize_dp_as_dvi : WorkAroundFramework
    {

        static GPUType targetGPU = GPUType.nVIDIA;
        static OSType targetOS = OSType.Win7;
        const UInt32 indexwa = 2;


    }
}
