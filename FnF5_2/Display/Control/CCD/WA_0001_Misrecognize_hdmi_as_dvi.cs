/*
 * Holds only targeting data for workaround index 1, combining the Intel and nVIDIA GPU flags on
 * Win7, with no conversion method.
 */
using System;
using Solvimex.Display.DataType;

namespace Solvimex.Display.Control.CCD
{
    using Solvimex.Display.WorkAround;
    using System.Security;

    internal class WA_0001_Misrecognize_hdmi_as_dvi : WorkAroundFramework
    {

        static GPUType targetGPU = GPUType.Intel | GPUType.nVIDIA;
        static OSType targetOS = OSType.Win7;
        const UInt32 indexwa = 1;



    }
}
