/*
 * Aliases one available external DisplayPort path as HD15 when the adapter's device and subsystem
 * IDs, taken from AdapterDevicePath, appear in a fixed list. After the IsTarget gate, each
 * candidate path string is matched against a pattern with two four-hex-digit groups. The groups
 * are packed into one uint and looked up in the list. The first match is aliased and the loop
 * stops, so at most one path changes. Any exception is caught and ignored, and item keeps whatever
 * was set before it.
 */
namespace Solvimex.Display.Control.CCD
{
    using System;
    using Solvimex.Display.DataType;
    using Solvimex.Display.WorkAround;

    internal class WA_0005_Convert_dport_as_vga_onAT : Solvimex.Display.WorkAround.WorkAroundFramework
    {
        public static void Converter(GPUType gputype, ref Solvimex.Display.DataType.DisplayItem item, uint capableflag, uint hotkeyflag)
        {
			if (!IsTarget(targetOS, targetGPU, indexwa, gputype)) {
				return;
			}
			System.Text.RegularExpressions.Regex	wkRegex;
			uint[]	wkArray;
			try {
				// The subsystem group captures the four hex digits just before the literal 1179,
				// so that suffix must follow them in the path.
				wkRegex     = new System.Text.RegularExpressions.Regex(@"PCI#VEN_8086&DEV_([0-9A-Fa-f]{4})&SUBSYS_([0-9A-Fa-f]{4})1179&");
				wkArray	= new uint[]{0x0A060006
									,0x0A160006
									,0x0A260006
									,0x0A0E0006
									,0x0A1E0006
									,0x01560008
									,0x01660008
									,0x01060018
									,0x01160018
									,0x01260018};
				uint[]	wkArrayPID	= wkArray;
				for(int ix = 0; ix < item.Count; ix++) {
					Solvimex.Display.DataType.DisplayPathInfo	wkx	= item[ix];
					if(!wkx.IsTargetAvailable) {
						continue;
					}
					if(wkx.OutputConnector != OutputTechnology.DISPLAYPORT_EXTERNAL) {
						continue;
					}
					System.Text.RegularExpressions.Match	wkMatch	= wkRegex.Match(wkx.AdapterDevicePath);
					if(!wkMatch.Success) {
						continue;
					}
					// Group 0 is the whole match, so a count above 2 means both capture groups are
					// present.
					if(wkMatch.Groups.Count	<= 2) {
						continue;
					}
					String	wkDEVICE	= wkMatch.Groups[1].Value;
					String	wkSUBSYS	= wkMatch.Groups[2].Value;
					if(wkDEVICE == null || String.IsNullOrEmpty(wkDEVICE)) {
						continue;
					}
					if(wkSUBSYS == null || String.IsNullOrEmpty(wkSUBSYS)) {
						continue;
					}
					// Device goes in the high 16 bits and subsystem in the low 16. Example: device
					// 0A16 and subsystem 0006 give 0x0A160006, which is in the list.
					uint	wkVAL	= (uint)(UInt32.Parse(wkDEVICE, System.Globalization.NumberStyles.HexNumber) << 0x10);
							wkVAL	|= UInt32.Parse(wkSUBSYS, System.Globalization.NumberStyles.HexNumber);
					bool	isTarget	= false;
					foreach(uint wkxx in wkArrayPID) {
						if(wkxx == wkVAL) {
							isTarget	= true;
							break;
						}
					}
					if(!isTarget) {
						continue;
					}
					item[ix].OutputConnectorAlias	= OutputTechnology.HD15;
					item[ix].IsUseOutputConnectorAlias	= true;
					// Only the first matching path is aliased.
					break;
				}
			}
			catch(Exception) {
			}
			return;
		}

		private static GPUType	targetGPU	= GPUType.Intel;
		private static OSType	targetOS	= OSType.Win7;
		private static uint	indexwa	= 5;
	}
}
